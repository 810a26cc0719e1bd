/*
 * Base for a single window. Awake wraps its own transform in a Window and wires the child
 * Button_OK to release the event layer, play a confirm sound and close. Start shows the window and
 * applies an event-layer mask. close destroys the GameObject after the hide tween ends.
 */
using UnityEngine;

/// <summary>
/// Subjective系ウインドウ・シンプルの抽象クラス
/// </summary>
public abstract class WindowSingular : SubjectiveSpawn, IWindowContainer
{
	protected int eventLayerStackId;
	protected Window main;	// ウインドウの参照
	
	public WindowSingular()
		: base()
	{
		this.eventLayerStackId = -1;
		this.main = null;
	}


	protected void setWindow()
	{
		this.main = new Window(this, this.transform);
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	protected virtual void Awake()
	{
		setWindow();
		
		// ウインドウを閉じる用のボタンにイベントを設定
		UIButton okbtn = this.transform.Find("Button_OK").GetComponent<UIButton>();
		okbtn.onClick.Add(new EventDelegate(
			delegate()
			{
				// Releases the mask id taken in Start before closing.
				GuiCameraLayerMaskManager.DrawOut(this.eventLayerStackId);
				SoundManager.Instance.PlaySE_YES();
				close();
			}
		));
	}


	/// <summary>
	/// 生成時処理
	/// </summary>
	protected virtual void Start()
	{
		this.main.Show();
		this.eventLayerStackId = GuiCameraLayerMaskManager.SetEventLayerMask(this.gameObject);
	}
	

	/// <summary>
	/// クローズ処理
	/// 各継承クラスはクローズ後に何らかの処理を行いたいときだけ，WindowHideEvent内部に処理を書くこと．
	/// </summary>
	protected void close()
	{
		// Subclasses can add their own WindowHideEvent handlers to act after closing; this one
		// destroys the object.
		this.main.WindowHideEvent += delegate(Window window)
		{
			Destroy(this.gameObject);
		};
		this.main.Hide();
	}
}
