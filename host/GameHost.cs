using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Plays Unity's part: starts the server stand-in (unless GAME_SERVER is set), registers the
/// scenes, loads Title and runs frames at 60 per second of game time; taps and the screen dump
/// go through here. Used by Program (stdin) and by the tests.
/// </summary>
public class GameHost : IDisposable
{
	public GameServer.Server Server { get; private set; }

	/// <summary>
	/// keepServerState: the server stand-in keeps its users in a file beside the PlayerPrefs file,
	/// so that the account saved on this "phone" is still known at the next start.
	/// </summary>
	/// prepare: runs on the server stand-in before the first scene (e.g. a test sets the new user's state).
	public GameHost(string playerPrefsFile = null, bool keepServerState = false, Action<GameServer.Server> prepare = null)
	{
		EngineHost.Reset();
		if (playerPrefsFile != null) EngineHost.PlayerPrefsFile = playerPrefsFile;
		EngineHost.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
		if (string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("GAME_SERVER")))
		{
			string stateFile = keepServerState ? Path.Combine(Path.GetDirectoryName(Path.GetFullPath(EngineHost.PlayerPrefsFile)), "server-state.json") : null;
			Server = GameServer.Server.Start(null, 0, stateFile);
			EngineHost.GameServer = Server.Url;
			if (prepare != null) prepare(Server);
		}
		Scenes.Register();
		EngineHost.LoadFirstScene("Title");
	}

	public void Wait(float seconds)
	{
		EngineHost.Run(seconds);
	}

	/// <summary>
	/// Taps the active object with that name or path. NGUI objects get OnPress and OnClick from
	/// the UI camera; objects with only a collider are tapped through the camera ray.
	/// PATH#N taps the N-th (from 1) of the active objects of that path, as listed by Screen()
	/// (items of a list share one name).
	/// </summary>
	public void Tap(string nameOrPath)
	{
		GameObject go = Find(nameOrPath);
		if (go == null) throw new ArgumentException("no active object " + nameOrPath);
		// 見るだけ（GetComponent はプレースホルダに部品を足してしまう）
		bool ngui = go.GetComponents<UIWidget>().Length > 0 || go.GetComponents<UIButton>().Length > 0 || go.GetComponents<UIEventListener>().Length > 0;
		if (!ngui && (go.GetComponents<Collider>().Length > 0 || go.GetComponents<Collider2D>().Length > 0))
		{
			Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
			EngineHost.Tap(new Vector2(p.x, p.y));
			return;
		}
		// NGUI の当たりはコライダ: 切ってあれば (閉じた地図のピン) 当たらない
		Collider[] colliders = go.GetComponents<Collider>();
		if (colliders.Length > 0 && !colliders.Any(c => c.enabled))
		{
			Debug.Log("tap ignored: the collider of " + nameOrPath + " is off");
			return;
		}
		if (!GuiCameraLayerMaskManager.Accepts(go))
		{
			Debug.Log("tap ignored: input is held by " + GuiCameraLayerMaskManager.Next);
			return;
		}
		Camera cam = NGUITools.FindCameraForLayer(go.layer);
		Vector3 at = cam != null ? cam.WorldToScreenPoint(go.transform.position) : Vector3.zero;
		UICamera.Tap(go, new Vector2(at.x, at.y));
		EngineHost.Frame();
	}

	/// <summary>
	/// Types text into the active input field with that name or path: sets UIInput.value, which
	/// fires its onChange as NGUI's input does when the player submits the text.
	/// </summary>
	public void Type(string nameOrPath, string text)
	{
		GameObject go = Find(nameOrPath);
		if (go == null || go.GetComponents<UIInput>().Length == 0) throw new ArgumentException("no active input field " + nameOrPath);
		if (!GuiCameraLayerMaskManager.Accepts(go))
		{
			Debug.Log("type ignored: input is held by " + GuiCameraLayerMaskManager.Next);
			return;
		}
		go.GetComponent<UIInput>().value = text;
		EngineHost.Frame();
	}

	/// <summary>
	/// The active object with that name or path; PATH#N/REST: REST below the N-th (from 1) of the
	/// objects of PATH in Screen()'s order.
	/// </summary>
	public static GameObject Find(string nameOrPath)
	{
		int hash = nameOrPath.IndexOf('#');
		if (hash < 0) return GameObject.Find(nameOrPath);
		int slash = nameOrPath.IndexOf('/', hash);
		int n = int.Parse(slash < 0 ? nameOrPath.Substring(hash + 1) : nameOrPath.Substring(hash + 1, slash - hash - 1));
		string[] names = nameOrPath.Substring(0, hash).Split('/');
		foreach (GameObject go in EngineHost.AllObjects.Where(g => g.activeInHierarchy && g.name == names[names.Length - 1]).OrderBy(ScreenOrder))
		{
			Transform t = go.transform;
			int i = names.Length - 2;
			for (; i >= 0 && t.parent != null && t.parent.name == names[i]; i--) t = t.parent;
			if (i >= 0 || --n > 0) continue;
			// 下の道は見るだけ（Transform.Find は無い子を作ってしまう）
			t = go.transform;
			foreach (string name in slash < 0 ? new string[0] : nameOrPath.Substring(slash + 1).Split('/'))
			{
				t = Enumerable.Range(0, t.childCount).Select(t.GetChild).FirstOrDefault(c => c.name == name && c.gameObject.activeSelf);
				if (t == null) return null;
			}
			return t.gameObject;
		}
		return null;
	}

	// Screen() の並び（根から子の順）
	static string ScreenOrder(GameObject go)
	{
		string key = "";
		for (Transform t = go.transform; t != null; t = t.parent) key = t.GetSiblingIndex().ToString("D6") + "/" + key;
		return key;
	}

	public void TapAt(float x, float y)
	{
		EngineHost.Tap(new Vector2(x, y));
	}

	/// <summary>
	/// The stand-in's renderer: the active objects with their label texts and sprite names.
	/// </summary>
	public string Screen()
	{
		StringBuilder sb = new StringBuilder();
		foreach (GameObject go in EngineHost.AllObjects)
		{
			if (go.transform.parent == null) Print(sb, go.transform, 0);
		}
		return sb.ToString();
	}

	static void Print(StringBuilder sb, Transform t, int depth)
	{
		GameObject go = t.gameObject;
		if (!go.activeSelf) return;
		sb.Append(' ', depth * 2).Append(go.name);
		UILabel label = go.GetComponents<UILabel>().FirstOrDefault();
		if (label != null && !string.IsNullOrEmpty(label.text)) sb.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
		UISprite sprite = go.GetComponents<UISprite>().FirstOrDefault();
		if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName)) sb.Append(" [").Append(sprite.spriteName).Append(']');
		UI2DSprite sprite2D = go.GetComponents<UI2DSprite>().FirstOrDefault();
		if (sprite2D != null && sprite2D.sprite2D != null) sb.Append(" [").Append(sprite2D.sprite2D.name).Append(']');
		// ステージの盤面・HUD はスプライトと TextMesh で描かれる
		SpriteRenderer spriteRenderer = go.GetComponents<SpriteRenderer>().FirstOrDefault();
		if (spriteRenderer != null && spriteRenderer.sprite != null) sb.Append(" [").Append(spriteRenderer.sprite.name).Append(']');
		TextMesh textMesh = go.GetComponents<TextMesh>().FirstOrDefault();
		if (textMesh != null && !string.IsNullOrEmpty(textMesh.text)) sb.Append(" \"").Append(textMesh.text).Append('"');
		// コライダを切った物は押せない (灰色のボタン，閉じた地図のピン)
		Collider[] colliders = go.GetComponents<Collider>();
		if (colliders.Length > 0 && !colliders.Any(c => c.enabled)) sb.Append(" (off)");
		sb.Append('\n');
		for (int i = 0; i < t.childCount; i++) Print(sb, t.GetChild(i), depth + 1);
	}

	public void Dispose()
	{
		EngineHost.Quit();
		EngineHost.Reset();
		if (Server != null) Server.Stop();
	}
}
