using UnityEngine;

/// <summary>
/// お知らせ等を表示する端末のウェブビュー（UIRootCommon/Camera/Anchor/WebViewManager）
/// </summary>
public class WebViewController : MonoBehaviour
{
	private string url;

	public bool IsEnable()
	{
		return true;
	}

	public void CloseWebView()
	{
		this.url = null;
	}
}
