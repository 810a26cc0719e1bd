using UnityEngine;

/// <summary>
/// The stage-choosing scenes: StageSelect (the region's stage map), EventStageSelect (the event's
/// map) and RegionSelect (the national map), with the prefab parts they spawn: the map pin, a
/// friend's avatar, the stage popups, the gate and the event window (their closed parts).
/// A pin is tapped on its collider: `tap Stages/N/Sprite_Pin` (N = the pin's number on the map,
/// stage ID + 1 on a region map); a locked pin has its collider off and takes no tap.
/// </summary>
public static partial class Scenes
{
	static partial void RegisterStageSelect()
	{
		EngineHost.RegisterScene("StageSelect", StageSelect);
		EngineHost.RegisterScene("EventStageSelect", EventStageSelect);
		EngineHost.RegisterScene("RegionSelect", RegionSelect);

		// ピン: 星 3 つ (クリアするまで消えている)，番号，押すところ Sprite_Pin (コライダはピンが自分で付ける)
		EngineHost.RegisterPrefabInactive("Prefabs/StageSelect/PIN_0000", "Stars/1", "Stars/2", "Stars/3");
		// マップの友達: Whereabouts.Lay が子を数え上げる
		Transform friend = Resources.Load<GameObject>("Prefabs/StageSelect/Friend").transform;
		friend.Find("Sprite_AvatarBase");
		friend.Find("Sprite2D_Avatar");
		friend.Find("Label_Name");
		// エリアを星 3 つで埋めた時のきらめき
		EngineHost.RegisterPrefab("UITweens/AreaCompStar", typeof(TweenColor));
		EngineHost.RegisterSpriteSheet("Sprites/Stage/UI/test_result/Cult_resultUIsmall", "stg_star_on_lightS");
		EngineHost.RegisterPrefab("Prefabs/UI/CamMask", typeof(CamMask), typeof(UIPanel));

		// ポップアップとウインドウで最初は閉じている部分
		EngineHost.RegisterPrefabInactive("Prefabs/UI/StageInfo", "Main");
		EngineHost.RegisterPrefabInactive("Prefabs/UI/EventStageInfo", "Main");
		EngineHost.RegisterPrefabInactive("Prefabs/UI/EventWindow", "Main");
		EngineHost.RegisterPrefabInactive("Prefabs/UI/Gate", "Main", "Invite", "Pay", "PayConfirm", "PayFailure", "Breakthrough");
		EngineHost.RegisterPrefabInactive("Prefabs/UI/HeadQuarterMini", "Main", "Shortage", "Success");
	}

	// 地図の UIRoot: 正射影 (大きさ 1) のカメラ，レイヤ Map．MapCam が SCN_StageMap (と雲) を動かす
	static void MapRoot(System.Type map)
	{
		GameObject root = Add("UIRoot (Map)", null, typeof(UIRoot));
		root.GetComponent<UIRoot>().manualHeight = 1136;
		GameObject cam = Add("Camera", root.transform, typeof(Camera), typeof(UICamera));
		cam.layer = LayerMask.NameToLayer("Map");
		Camera camera = cam.GetComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 1f;
		camera.cullingMask = 1 << cam.layer;
		Transform stageMap = Add("SCN_StageMap", cam.transform, map).transform;
		Add("Map", stageMap, typeof(UITexture));
		Add("Stages", stageMap);
		Add("Cloud", Add("SCN_StageCloud", cam.transform).transform, typeof(MeshRenderer));
		// 地図はピンの並ぶ範囲 (x ±200, y ±2000) の中で動く
		MapCam mapCam = cam.AddComponent<MapCam>();
		mapCam.camlimitBottomleft = new Vector2(-200, -2000);
		mapCam.camlimitTopright = new Vector2(200, 2000);
	}

	// ポーズ: ボタンで開くメニュー (BGM，SE，やめる)
	static void MapPauseMenu(Transform ui)
	{
		Transform pause = Add("PauseMenu", ui).transform;
		UIButton button = Add("button01", pause, typeof(UI2DSprite), typeof(UIButton)).GetComponent<UIButton>();
		Transform menu = Inactive("menubase", pause).transform;
		string[] buttons = { "ButtonBGM", "ButtonSE", "ButtonExplode", "ButtonExit" };
		foreach (string b in buttons)
		{
			Add(b, menu, typeof(UIButton));
		}
		Inactive("black", pause);
		Inactive("SCN_AreYouJibaku", pause);
		Inactive("SCN_Giveup", pause);
		PauseMenu pm = pause.gameObject.AddComponent<PauseMenu>();
		pm.explosionButtonEnabled = false;
		button.onClick.Add(new EventDelegate(pm, "MainButton"));
		menu.Find("ButtonExit").GetComponent<UIButton>().onClick.Add(new EventDelegate(pm, "Giveup"));
	}

	static void StageSelect()
	{
		MapRoot(typeof(StageMap));
		Transform ui = UIRootCamera("UI Root (2D)", null);
		StatusBar(ui);
		MapPauseMenu(ui);
		Add("RegionSelectButton", ui, typeof(UISprite), typeof(UIButton), typeof(RegionSelectButton));
		Add("NationalMapSentinel", ui, typeof(NationalMapSentinel));
		Add("Particles", Add("RouletteAkasaTrigger", ui, typeof(UIButton), typeof(TweenScale), typeof(RouletteAkasaTrigger)).transform);
		// イベントの入口 (開催中だけ出る．閉じている時はメッセージ)
		Transform entry = Add("Event", ui).transform;
		Inactive("Message", entry);
		Add("EventStageEntryPoint", entry, typeof(UIButton)).AddComponent<EventStageEntryPoint>().EventID = 1;
		Add("MapTutorial", null, typeof(MapTutorial));
		Add("Camera", null, typeof(Camera)).layer = LayerMask.NameToLayer("GuiOnTop");
	}

	static void EventStageSelect()
	{
		MapRoot(typeof(EventStageMap));
		Transform ui = UIRootCamera("UI Root (2D)", null);
		StatusBar(ui);
		MapPauseMenu(ui);
		Transform ev = Add("EventStatic", ui, typeof(EventStatic)).transform;
		Add("Button_Main", ev, typeof(UISprite), typeof(UIButton));
		Add("Button_Esc", ev, typeof(UIButton));
		// イベント 1 の公式サイト
		Transform site = Add("OfficialSite", ui).transform;
		Add("Message", site);
		Add("E001_AfterFiveHomePage", site, typeof(UIButton), typeof(E001_AfterFiveHomePage));
		Add("Camera", null, typeof(Camera)).layer = LayerMask.NameToLayer("GuiOnTop");
	}

	// 全国地図: 地域ごとに (ファイル名の) 子．関西はまだ開いていない地域
	static void RegionSelect()
	{
		Transform ui = UIRootCamera("UI Root (2D)", null);
		Transform regions = Add("Regions", Add("SatelliteMap", ui, typeof(SatelliteMap)).transform).transform;
		string[] names = { "Chubu", "Kanto", "Kansai" };
		foreach (string name in names)
		{
			Transform region = Add(name, regions).transform;
			Add("Button_On", region, typeof(UISprite), typeof(UIButton));
			Add("Button_Off", region, typeof(UISprite), typeof(UIButton));
			Transform info = Add("RegionInfo", region).transform;
			Add("Sprite_New", info, typeof(UISprite));
			foreach (string line in new string[] { "Clear", "Star" })
			{
				Transform t = Add(line, info).transform;
				Add("Label_Num", t, typeof(UILabel));
				Add("Label_Total", t, typeof(UILabel));
			}
		}
		StatusBar(ui);
		Add("Camera", null, typeof(Camera)).layer = LayerMask.NameToLayer("GuiOnTop");
	}
}
