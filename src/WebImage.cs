/*
 * A component that downloads images over WWW and shows them on a UITexture, or in a Carousel by
 * index when one is set. SBegin attaches a new instance to a GameObject and calls Begin, which
 * starts one coroutine per URL. Each coroutine keeps its WWW in connections while in flight and
 * counts completions. Stop and OnDestroy dispose requests still pending and remove the component.
 * Setting Carousel right after SBegin takes effect, because each coroutine yields on its download
 * before choosing a target.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;

public class WebImage : MonoBehaviour
{
	// 接続中のWWW
	private WWW[] connections;
	// 総接続数
	private int num;
	// DL完了数
	private int cnt;
	// DLした画像の表示先
	private UITexture txt;
	// カルーセル
	private Carousel carousel;

	
	/// <summary>
	/// Starting values only; live instances come from AddComponent in SBegin.
	/// </summary>
	private WebImage()
	{
		this.connections = new WWW[0];
		this.num = 0;
		this.cnt = 0;
		this.txt = null;
		this.carousel = null;
	}


	public Carousel Carousel
	{
		get { return this.carousel; }
		set { this.carousel = value; }
	}


	/// <summary>
	/// インスタンス生成→DLを開始
	/// </summary>
	public static WebImage SBegin(UITexture texture, params string[] urls)
	{
		// Hosts the downloader on the texture's own GameObject.
		return WebImage.SBegin(texture, texture.gameObject, urls);
	}

	public static WebImage SBegin(UITexture texture, GameObject go, params string[] urls)
	{
		WebImage instance = go.AddComponent<WebImage>();
		instance.Begin(texture, urls);

		return instance;
	}
	
	/// <summary>
	/// 画像の読み込みを開始
	/// </summary>
	/// <param name="texture">読みだした画像を表示するテクスチャ</param>
	/// <param name="urls">画像のURL</param>
	public void Begin(UITexture texture, params string[] urls)
	{
		this.txt = texture;
		this.num = urls.Length;
		this.connections = new WWW[this.num];

		for (int i = 0; i < urls.Length; i++)
		{
			// The index gives each request its own connections slot and its position in the
			// carousel.
			StartCoroutine(this.fetchImage(urls[i], i));
		}
	}

	/// <summary>
	/// 画像ファイルをダウンロード，表示
	/// </summary>
	IEnumerator fetchImage(string url, int idx)
	{
		// キャッシュ対策としてパラメーター付きURLを生成する．
		StringBuilder sb = new StringBuilder();
		// The query is built from unpadded month, day, minute and second: 12 March at 10:05:07
		// gives "?t=31257".
		DateTime dt = DateTime.Now;
		sb.Append("?t=");
		sb.Append(dt.Month);
		sb.Append(dt.Day);
		sb.Append(dt.Minute);
		sb.Append(dt.Second);

		WWW www = new WWW(url + sb.ToString());
		this.connections[idx] = www;
		yield return www;
		this.cnt++;
		// Clearing the finished slot keeps OnDestroy from disposing a completed request.
		this.connections[idx] = null;
		if (this.cnt >= this.num)
		{
			// After the last completion the whole array is dropped, and OnDestroy skips disposal.
			this.connections = null;
		}

		// エラーがあった場合は表示せずに終了
		if (!string.IsNullOrEmpty(www.error))
		{
			if (this.cnt >= this.num)
			{
				// The component is stopped and destroyed only when the failing request is the last
				// to finish; earlier failures just end their own coroutine.
				Stop();
			}
			yield break;
		}

		// テクスチャを生成
		Texture2D t2d = new Texture2D(2, 2, TextureFormat.RGBA4444, false);
		// The 2x2 texture is a placeholder that LoadImageIntoTexture resizes to the downloaded
		// image.
		www.LoadImageIntoTexture(t2d);

		if (this.carousel != null)
		{	// カルーセルが設定されている場合は、カルーセルへ画像をセット
			this.carousel.SetImage(t2d, idx);
		}
		else
		{
			// Without a carousel, each finished image replaces the previous one, so with several
			// URLs the last to finish is shown.
			this.txt.mainTexture = t2d;
			this.txt.MakePixelPerfect();
		}
	}


	/// <summary>
	/// DLを中止
	/// </summary>
	public void Stop()
	{
		if (this.carousel != null)
		{	// カルーセルが設定されている場合は、カルーセルの状態も更新する
			this.carousel.Stop();
		}
		// Removes only this component; OnDestroy then disposes pending requests.
		Destroy(this);
	}


	void OnDestroy()
	{
		if (connections != null)
		{
			foreach (WWW www in this.connections)
			{
				if (www == null)
				{
					continue;
				}
				www.Dispose();
			}
			this.connections = null;
		}
	}
}
