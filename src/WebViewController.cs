/*
 * Tracks which information page is open. Each OpenWebView_ method builds an address from the fixed
 * site root plus a page name, stores it in Url and logs it. CloseWebView sets Url back to null,
 * and IsEnable returns true in every case.
 */
using UnityEngine;

/// <summary>
/// お知らせ等を表示する端末のウェブビュー（UIRootCommon/Camera/Anchor/WebViewManager）
/// 表示中のページは Url に残る．
/// </summary>
public class WebViewController : MonoBehaviour
{
	private const string SITE = "https://member.gamesite.example/";

	public string Url { get; private set; }

	public bool IsEnable()
	{
		return true;
	}

	public void CloseWebView()
	{
		this.Url = null;
	}

	public void OpenWebView_Information() { open("information"); }		// お知らせ
	public void OpenWebView_PrivacyPolicy() { open("privacy"); }		// プライバシーポリシー
	public void OpenWebView_Tokutei() { open("tokutei"); }				// 特定商取引法に基づく表記
	public void OpenWebView_ShikinKessai() { open("shikinkessai"); }	// 資金決済法に基づく表示
	public void OpenWebView_Hikitsugi() { open("hikitsugi"); }			// 引き継ぎの説明

	private void open(string page)
	{
		this.Url = SITE + page;
		Debug.Log("web view: " + this.Url);
	}
}
