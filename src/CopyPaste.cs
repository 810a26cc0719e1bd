using UnityEngine;

/// <summary>
/// ボタンに付けて，label の文字列を端末のクリップボードへ写す（doCopy）か，
/// クリップボードの文字列を label へ貼る．
/// </summary>
public class CopyPaste : MonoBehaviour
{
	public bool doCopy;
	public UILabel label;

	public void Copy()
	{
		Clipboard.SetText(this.label.text);
	}

	public void Paste()
	{
		this.label.text = Clipboard.GetText();
	}
}
