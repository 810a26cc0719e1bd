// Stand-in only (not Unity API): the host's and tests' handle on the engine: scenes, prefabs, frames, input, settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly List<string> log = new List<string>();
		static float fixedAccum;

		// 全オブジェクト (DontDestroyOnLoad も) を壊し, 時計・入力・通信・キャッシュを初期化する. 登録したシーン/プレハブ/シートは残す
		public static void Reset()
		{
			Engine.ClearAll();
			Coroutines.Clear();
			Time.Reset();
			fixedAccum = 0;
			Application.loadedLevelName = "";
			Application.loadedLevel = -1;
			Input.Reset();
			WWW.ClearPending();
			Resources.ClearCache();
			Physics.Reset();
			PlayerPrefs.Forget();
			LastOpenedUrl = null;
			Handheld.lastMovie = null;
			AndroidCalls.Clear();
			log.Clear();
		}

		public static void RegisterScene(string name, Action build)
		{
			if (!Engine.scenes.ContainsKey(name)) Engine.sceneOrder.Add(name);
			Engine.scenes[name] = build;
		}
		public static void RegisterPrefab(string path, params Type[] components) => Resources.prefabs[path] = components;
		// プレハブの中で非アクティブにしておく子 (パス)
		public static void RegisterPrefabInactive(string path, params string[] childPaths) => Resources.inactiveChildren[path] = childPaths;
		public static void RegisterSpriteSheet(string path, params string[] spriteNames) => Resources.sheets[path] = spriteNames;

		// 1 フレーム: 通信の完了, Start, FixedUpdate, Update, コルーチン, LateUpdate, 物理, フレーム末, Destroy, LoadLevel
		public static void Frame(float deltaTime = 1f / 60f)
		{
			if (Engine.inFrame) throw new InvalidOperationException("EngineHost.Frame called inside a frame");
			Engine.inFrame = true;
			try
			{
				WWW.FinishPending();
				Time.Advance(deltaTime);
				Input.BeginFrame();
				Physics.MouseEvents();
				for (int pass = 0; pass < 10; pass++)
				{
					var toStart = Behaviours().Where(b => !b.started && b.enableSent && b.enabledValue).ToArray();
					if (toStart.Length == 0) break;
					foreach (var b in toStart)
					{
						if (b.started || !Ready(b)) continue;
						b.started = true;
						if (Engine.Message(b, "Start") is IEnumerator e && b.go.Live) b.StartCoroutine(e);
					}
				}
				fixedAccum += Time.deltaTime;
				if (fixedAccum >= Time.fixedDeltaTime)
				{
					float dt = Time.deltaTime;
					Time.deltaTime = Time.fixedDeltaTime;
					for (; fixedAccum >= Time.fixedDeltaTime; fixedAccum -= Time.fixedDeltaTime)
					{
						Time.fixedTime += Time.fixedDeltaTime;
						Each("FixedUpdate");
						Coroutines.Resume(Wait.Fixed);
					}
					Time.deltaTime = dt;
				}
				Each("Update");
				Coroutines.RunInvokes();
				Coroutines.Resume(Wait.Frame, Wait.Seconds, Wait.Www, Wait.Routine);
				Each("LateUpdate");
				Physics.Step(Time.deltaTime);
				Coroutines.Resume(Wait.EndOfFrame);
				Engine.FlushDestroys();
			}
			finally { Engine.inFrame = false; }
			Engine.ApplyPendingLevel();
		}

		static IEnumerable<MonoBehaviour> Behaviours() =>
			Engine.objects.ToArray().Where(g => g.Live).SelectMany(g => g.comps.OfType<MonoBehaviour>().ToArray());
		static bool Ready(MonoBehaviour b) => !b.destroyed && b.enabledValue && b.enableSent && b.go.Live;
		static void Each(string message)
		{
			foreach (var b in Behaviours().ToArray())
				if (b.started && Ready(b)) Engine.Message(b, message);
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds * 60f - 1e-4f);
			for (int i = 0; i < frames; i++) Frame();
		}

		public static void LoadFirstScene(string name)
		{
			Engine.DoLoad(name);
			Engine.ApplyPendingLevel();
		}

		public static IEnumerable<GameObject> AllObjects => Engine.objects.Where(g => !g.destroyed && g.inScene).ToArray();

		static string resources;
		public static string ResourcesFolder
		{
			get
			{
				if (resources != null) return resources;
				// 既定: 作業ディレクトリから上へ src/Resources を探す
				for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) return resources = Path.Combine(d.FullName, "src", "Resources");
				return null;
			}
			set => resources = value;
		}

		static string prefsFile;
		public static string PlayerPrefsFile
		{
			get => prefsFile ??= Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") is string e && e.Length > 0 ? e
				: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "game-host", "playerprefs.json");
			set => prefsFile = value;
		}

		static string server;
		public static string GameServer { get => server ??= Environment.GetEnvironmentVariable("GAME_SERVER"); set => server = value; }

		public static void SetMouse(Vector3 position, bool down)
		{
			Input.nextPos = position;
			Input.nextDown = down;
		}

		// 押して 1 フレーム, 離して 1 フレーム
		public static void Tap(Vector2 screenPosition)
		{
			SetMouse(screenPosition, true);
			Frame();
			SetMouse(screenPosition, false);
			Frame();
		}

		public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);

		public static void Quit()
		{
			Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		static void Broadcast(string message, object arg)
		{
			foreach (var g in Engine.objects.ToArray().Where(g => g.Live))
				foreach (var c in g.comps.ToArray())
					if (!c.destroyed && c is MonoBehaviour) Engine.Message(c, message, arg);
		}

		public static string LastOpenedUrl { get; internal set; }
		public static List<string> Log => log;
		public static List<string> AndroidCalls { get; } = new List<string>();
	}
}
