/*
 * A small dialog whose Close and OK buttons both close it through the parent Bingo view. Show must
 * be called first, since it stores the view that Close uses.
 */
using UnityEngine;

public class BingoWaitView : MonoBehaviour
{
	private Bingo bingoView;

	private void Awake()
	{
		UIButton close = transform.Find("Button_Close").GetComponent<UIButton>();
		close.onClick.Add(new EventDelegate(Close));

		UIButton ok = transform.Find("Button_Ok").GetComponent<UIButton>();
		ok.onClick.Add(new EventDelegate(Close));
	}

	public void Show(Bingo bingoView)
	{
		this.bingoView = bingoView;
		this.bingoView.ShowChild(name);
	}

	public void Close()
	{
		bingoView.CloseChild(name);
	}
}
