/*
 * Builds an error dialog from a prefab under the common popup anchor and fills its title and
 * message from the result code. It shows the buttons for the chosen type and blocks other input
 * through the layer mask stack. Callers poll IsClose and then read SelectResult. A click pops the
 * mask, destroys the dialog and records which button closed it. With ButtonNone no button is
 * shown, so nothing in this class closes that dialog.
 */
using UnityEngine;

/// <summary>
/// 通信エラー等のダイアログ．Open で Common のポップアップ位置に表示し，
/// ボタンが押されたら IsClose / SelectResult で結果を返す．
/// </summary>
public class ErrorDialogBox
{
	private const string PREFAB_PATH = "Prefabs/UI/ErrorDialogBox";
	private const string POPUP_PATH = "UIRootCommon/Camera/Anchor/Popup";

	public enum Type
	{
		OK,
		YesNo,
		ButtonNone,
	}

	public enum Select
	{
		None,
		ButtonYes,
		ButtonNo,
	}

	private static ErrorMessage messages = new ErrorMessage();

	private GameObject dialog;
	private int eventLayerStackId;

	public bool IsClose { get; private set; }
	public Select SelectResult { get; private set; }

	public void Open(GameAPIResult.ResultCode resultCode, Type type)
	{
		// Resetting both flags lets the same instance be opened again after an earlier close.
		this.IsClose = false;
		this.SelectResult = Select.None;

		this.dialog = Object.Instantiate(Resources.Load<GameObject>(PREFAB_PATH)) as GameObject;
		Transform t = this.dialog.transform;
		t.parent = Common.instance.transform.Find(POPUP_PATH);
		t.localPosition = Vector3.zero;
		t.localScale = Vector3.one;

		ErrorMessage.MessageData data = messages.GetMessageData(resultCode);
		t.Find("Label_Title").GetComponent<UILabel>().text = data != null ? data.title : string.Empty;
		// With no message entry, the title is left blank and the code's enum name is shown as the
		// message.
		t.Find("Label_Message").GetComponent<UILabel>().text = data != null ? data.message : resultCode.ToString();

		// OK closes with Select.None, so only the Yes and No buttons give a distinct result.
		setButton(t.Find("Button_OK"), type == Type.OK, Select.None);
		setButton(t.Find("Button_Yes"), type == Type.YesNo, Select.ButtonYes);
		setButton(t.Find("Button_No"), type == Type.YesNo, Select.ButtonNo);

		// The returned stack id is kept so that close pops exactly this dialog's mask.
		this.eventLayerStackId = GuiCameraLayerMaskManager.SetEventLayerMask(this.dialog);
	}

	private void setButton(Transform button, bool use, Select select)
	{
		button.gameObject.SetActive(use);
		// Unused buttons are hidden and get no handler.
		if (!use) return;
		button.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => close(select)));
	}

	private void close(Select select)
	{
		// The mask is popped before the dialog is destroyed, and IsClose is set last, so a poller
		// that sees it finds SelectResult already filled.
		GuiCameraLayerMaskManager.DrawOut(this.eventLayerStackId);
		SoundManager.Instance.PlaySE_YES();
		Object.Destroy(this.dialog);
		this.SelectResult = select;
		this.IsClose = true;
	}
}
