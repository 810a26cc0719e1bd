using UnityEngine;

/// <summary>
/// What Unity's scene and asset files would hold, and no more: the scene list (the named objects
/// with their scripts, tags and the inspector arrays the code indexes), the prefab list and the
/// sprite-sheet list. Children that the code only looks up come from the engine stand-in's
/// placeholder rule.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		EngineHost.RegisterScene("Common", Common);
		EngineHost.RegisterScene("Title", Title);

		// UI トゥイーンのプレハブ（Window の出入り）
		EngineHost.RegisterPrefab("UITweens/window_framein_anim", typeof(TweenScale));
		EngineHost.RegisterPrefab("UITweens/window_frameout_anim", typeof(TweenScale));
		EngineHost.RegisterPrefab("Prefabs/UI/Shadow", typeof(Shadow), typeof(UIPanel));
		// ウインドウのプレハブで最初は閉じている部分
		EngineHost.RegisterPrefabInactive("Prefabs/UI/DeviceChange", "Input", "Confirm", "Success");
	}

	static GameObject Add(string name, Transform parent, params System.Type[] components)
	{
		GameObject go = new GameObject(name, components);
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	static GameObject Inactive(string path, Transform root, params System.Type[] components)
	{
		Transform parent = root;
		string[] names = path.Split('/');
		for (int i = 0; i < names.Length - 1; i++)
		{
			Transform child = parent.Find(names[i]);
			parent = child;
		}
		GameObject go = Add(names[names.Length - 1], parent, components);
		go.SetActive(false);
		return go;
	}

	static AudioClip[] Clips(string folder, int count)
	{
		AudioClip[] clips = new AudioClip[count];
		for (int i = 0; i < count; i++) clips[i] = Resources.Load<AudioClip>(folder + i);
		return clips;
	}

	// UIRoot + UICamera（レイヤ GUI）
	static Transform UIRoot(string rootName, Transform parent)
	{
		GameObject root = Add(rootName, parent, typeof(UIRoot));
		root.GetComponent<UIRoot>().manualHeight = 1136;
		GameObject cam = Add("Camera", root.transform, typeof(Camera), typeof(UICamera));
		cam.layer = LayerMask.NameToLayer("GUI");
		return cam.transform;
	}

	static void Common()
	{
		GameObject common = Add("Common", null, typeof(Common), typeof(GameAPI), typeof(SceneChanger));
		Transform cam = UIRoot("UIRootCommon", common.transform);
		Inactive("Anchor/Panel/LoadingScreen", cam, typeof(LoadingScreen));
		Add("WebViewManager", cam.Find("Anchor"), typeof(WebViewController));
		Inactive("Anchor/Modal/Maintenance", cam);
		Inactive("Anchor/Modal/AppUpdate", cam);
		Inactive("Anchor/Modal/AppUpdating", cam);

		Add("FPS", null, typeof(FPS), typeof(UILabel));

		GameObject sound = Add("SoundManager", null);
		sound.tag = "SoundManager";
		SoundManager sm = sound.AddComponent<SoundManager>();
		sm.BGMCLIP = Clips("Sounds/BGM/", 7);
		sm.SECLIP = Clips("Sounds/SE/", 60);
		sm.VoiceCLIP = Clips("Sounds/Voice/", 64);
	}

	static void Title()
	{
		GameObject title = Add("Title", null, typeof(Title));
		GameObject start = Add("GameStartButton", null, typeof(UIButton));
		start.GetComponent<UIButton>().onClick.Add(new EventDelegate(title.GetComponent<Title>(), "OnGameStart"));
		Add("Background", start.transform);
		Add("DeviceChangeButton", null, typeof(UIButton));
		Add("cow", null);
		Add("UICamera", null, typeof(Camera));
		Add("Version", null, typeof(UILabel));
		UIRoot("UI Root (2D)", null);
	}
}
