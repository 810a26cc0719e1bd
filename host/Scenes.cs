using UnityEngine;

/// <summary>
/// What Unity's scene and asset files would hold, and no more: the scene list (the named objects
/// with their scripts, tags and the inspector arrays the code indexes), the prefab list and the
/// sprite-sheet list. Children that the code only looks up come from the engine stand-in's
/// placeholder rule.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// GameHost calls this before LoadFirstScene, so every prefab edit made here comes before the
	/// first scene is built.
	/// </summary>
	public static void Register()
	{
		EngineHost.RegisterScene("Common", Common);
		EngineHost.RegisterScene("Title", Title);
		EngineHost.RegisterScene("Game", Game);

		// UI トゥイーンのプレハブ（Window の出入り）
		EngineHost.RegisterPrefab("UITweens/window_framein_anim", typeof(TweenScale));
		EngineHost.RegisterPrefab("UITweens/window_frameout_anim", typeof(TweenScale));
		EngineHost.RegisterPrefab("Prefabs/UI/Shadow", typeof(Shadow), typeof(UIPanel));
		// ウインドウのプレハブで最初は閉じている部分
		EngineHost.RegisterPrefabInactive("Prefabs/UI/DeviceChange", "Input", "Confirm", "Success");

		// The prefab edits inside StagePrefabs depend on each Prefab or RegisterPrefabInactive
		// call coming before the matching Resources.Load.
		StagePrefabs();
		StageSpriteSheets();

		// 他のシーン（各ファイル）
		RegisterMyPage();
		RegisterStageSelect();
		RegisterGacha();
	}

	/// <summary>
	/// Declarations only; RegisterMyPage and RegisterGacha have their bodies in their own scene
	/// files of this partial class.
	/// </summary>
	static partial void RegisterMyPage();
	static partial void RegisterStageSelect();
	static partial void RegisterGacha();

	/// <summary>
	/// A null parent leaves the object at the scene root. The components go to the GameObject
	/// constructor, so each one is attached when the object is created.
	/// </summary>
	static GameObject Add(string name, Transform parent, params System.Type[] components)
	{
		GameObject go = new GameObject(name, components);
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	// x, y に置いて size 四方の当たりを付ける
	static void Hit(Transform t, float x, float y, float size)
	{
		// Sets the local position, so Hit is called after the object has its parent. size is used
		// for both width and height, with a depth of 1.
		t.localPosition = new Vector3(x, y);
		t.GetComponent<BoxCollider>().size = new Vector3(size, size, 1);
	}

	/// <summary>
	/// Walks every segment but the last with Find, then creates only the last one, inactive. For
	/// example, "Anchor/Modal/Maintenance" under cam looks up Anchor, then Modal, and creates
	/// Maintenance.
	/// </summary>
	static GameObject Inactive(string path, Transform root, params System.Type[] components)
	{
		Transform parent = root;
		string[] names = path.Split('/');
		for (int i = 0; i < names.Length - 1; i++)
		{
			parent = parent.Find(names[i]);
		}
		GameObject go = Add(names[names.Length - 1], parent, components);
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Loads folder followed by the index, with no separator added, so callers end the folder with
	/// a slash. Clips("Sounds/SE/", 60) loads Sounds/SE/0 to Sounds/SE/59.
	/// </summary>
	static AudioClip[] Clips(string folder, int count)
	{
		AudioClip[] clips = new AudioClip[count];
		for (int i = 0; i < count; i++) clips[i] = Resources.Load<AudioClip>(folder + i);
		return clips;
	}

	// UIRoot + UICamera（レイヤ GUI）
	static Transform UIRootCamera(string rootName, Transform parent)
	{
		GameObject root = Add(rootName, parent, typeof(UIRoot));
		// manualHeight fixes NGUI's virtual screen height at 1136 points, whatever the real screen
		// height.
		root.GetComponent<UIRoot>().manualHeight = 1136;
		GameObject cam = Add("Camera", root.transform, typeof(Camera), typeof(UICamera));
		cam.layer = LayerMask.NameToLayer("GUI");
		// UI のカメラは自分のレイヤだけを写す (FindCameraForLayer が地図のカメラを取り違えない)
		Camera camera = cam.GetComponent<Camera>();
		// Each layer is one bit of the mask; for example, if GUI were layer 8 the mask would be 1
		// << 8 = 256.
		camera.cullingMask = 1 << cam.layer;
		// NGUI の写し方: 正射影で UI の 1 単位が画面の 1 点 (640×1136)，手前も写す
		camera.orthographic = true;
		// orthographicSize is half the view height: 1136 / 2 = 568, so the view is 1136 units
		// tall, one unit per point.
		camera.orthographicSize = 568;
		camera.nearClipPlane = -10;
		// Returns the camera, not the root, so callers place their UI under the camera.
		return cam.transform;
	}

	static void Common()
	{
		GameObject common = Add("Common", null, typeof(Common), typeof(GameAPI), typeof(SceneChanger));
		// This UI root is a child of the Common object; the scene builders place their roots at
		// the scene root instead.
		Transform cam = UIRootCamera("UIRootCommon", common.transform);
		Inactive("Anchor/Panel/LoadingScreen", cam, typeof(LoadingScreen));
		// WebViewManager goes under the same Anchor that the loading-screen path passes through.
		Add("WebViewManager", cam.Find("Anchor"), typeof(WebViewController));
		// メンテナンス：公式サイトへ ／ アップデート：ストアへ
		Common commonScript = common.GetComponent<Common>();
		Transform maintenance = Inactive("Anchor/Modal/Maintenance", cam).transform;
		// Both modal buttons call, by method name, the single Common script taken above.
		Add("Button_OfficialSite", maintenance, typeof(UIButton)).GetComponent<UIButton>().onClick.Add(new EventDelegate(commonScript, "ToOfficialSite"));
		Transform appUpdate = Inactive("Anchor/Modal/AppUpdate", cam).transform;
		Add("Button_Download", appUpdate, typeof(UIButton)).GetComponent<UIButton>().onClick.Add(new EventDelegate(commonScript, "ToDL"));
		// AppUpdating is only an inactive modal with no button.
		Inactive("Anchor/Modal/AppUpdating", cam);

		Add("FPS", null, typeof(FPS), typeof(UILabel));

		GameObject sound = Add("SoundManager", null);
		sound.tag = "SoundManager";
		SoundManager sm = sound.AddComponent<SoundManager>();
		// The counts fix the array lengths: 7 BGM, 60 SE and 64 voice clips, each indexed from 0.
		sm.BGMCLIP = Clips("Sounds/BGM/", 7);
		sm.SECLIP = Clips("Sounds/SE/", 60);
		sm.VoiceCLIP = Clips("Sounds/Voice/", 64);
	}

	static void Title()
	{
		GameObject title = Add("Title", null, typeof(Title));
		GameObject start = Add("GameStartButton", null, typeof(UIButton));
		// The start button calls Title.OnGameStart by name.
		start.GetComponent<UIButton>().onClick.Add(new EventDelegate(title.GetComponent<Title>(), "OnGameStart"));
		Add("Background", start.transform);
		Add("DeviceChangeButton", null, typeof(UIButton));
		Add("cow", null);
		Add("UICamera", null, typeof(Camera));
		Add("Version", null, typeof(UILabel));
		UIRootCamera("UI Root (2D)", null);
	}

	// --- Game（ステージ） ---

	// 盤面・敵・弾・宝・バリアのプレハブ（どのクラスが載っているかが効くもの）
	static void StagePrefabs()
	{
		// 盤面のピースとタイル：タップは 2D コライダ（マスより小さく、上下のマスの BP に重ならない）
		Prefab("Prefabs/Stage/BP", null, typeof(BP), typeof(SpriteRenderer), typeof(BoxCollider2D));
		// BP はマスの 0.18 下に置かれる（絵の足もと）ので、コライダはその分上げてマスに重ねる（けしけしで BP をタップする）
		Resources.Load<GameObject>("Prefabs/Stage/BP").GetComponent<BoxCollider2D>().offset = new Vector2(0, -StageConfig.BP_OFFSET_Y);
		Prefab("Prefabs/Stage/Tile", null, typeof(Tile), typeof(SpriteRenderer), typeof(BoxCollider2D));
		// panels and tiles are parallel arrays of 18 entries. For example, index 2 pairs "111"
		// with IceTile and gives Prefabs/Stage/BGParts/cult_BGPANEL111.
		string[] panels = { "11", "21", "111", "231", "241", "311", "321", "401", "411", "421", "431", "441", "451", "461", "471", "481", "491", "511" };
		System.Type[] tiles = { typeof(BonusTile), typeof(BonusTile), typeof(IceTile), typeof(PrisonTile), typeof(PrisonTile), typeof(TreasureTile), typeof(TreasureTile),
			typeof(BeltConveyorTile), typeof(BeltConveyorTile), typeof(BeltConveyorTile), typeof(BeltConveyorTile), typeof(JibakunTile), typeof(MoleTile), typeof(CrackTile),
			typeof(DesertTile), typeof(FreezerTile), typeof(Freezer2Tile), typeof(BPIceTile) };
		// The loop runs over panels.Length, so a panel added without a matching type in tiles
		// throws IndexOutOfRangeException.
		for (int i = 0; i < panels.Length; i++)
		{
			Prefab("Prefabs/Stage/BGParts/cult_BGPANEL" + panels[i], null, tiles[i], typeof(SpriteRenderer), typeof(BoxCollider2D));
		}

		// 敵（Enemy{id}）：レーンを下りてきて宝に触れるとさらう。弾が当たる 3D コライダ
		System.Type[] enemies = { typeof(Enemy10001), typeof(Enemy10002), typeof(Enemy10003), typeof(Enemy10004), typeof(Enemy10005), typeof(Enemy10100) };
		foreach (System.Type enemy in enemies)
		{
			// The path is built from the type name, for example Prefabs/Stage/Enemies/Enemy10001,
			// and every enemy is tagged Enemy.
			Prefab("Prefabs/Stage/Enemies/" + enemy.Name, "Enemy", enemy, typeof(Animation), typeof(Rigidbody), typeof(BoxCollider));
		}

		// 弾
		Prefab("Prefabs/Stage/Bullets/FlameArrow", "Bullet", typeof(FlameArrow), typeof(Rigidbody), typeof(BoxCollider));
		Prefab("Prefabs/Stage/Bullets/NormalBullet", "Bullet", typeof(NormalBullet), typeof(Rigidbody), typeof(BoxCollider));
		// NormalBullet_L and Laser reuse the NormalBullet script; only their paths differ.
		Prefab("Prefabs/Stage/Bullets/NormalBullet_L", "Bullet", typeof(NormalBullet), typeof(Rigidbody), typeof(BoxCollider));
		Prefab("Prefabs/Stage/Bullets/Laser", "Bullet", typeof(NormalBullet), typeof(Rigidbody), typeof(BoxCollider));
		Prefab("Prefabs/Stage/Bullets/HomingBullet", "Bullet", typeof(HomingBullet), typeof(Rigidbody), typeof(BoxCollider));
		Prefab("Prefabs/Stage/Bullets/HomingBullet_L", "Bullet", typeof(HomingBullet), typeof(Rigidbody), typeof(BoxCollider));
		// EnemyBullet gets no tag, unlike the player bullets tagged Bullet.
		Prefab("Prefabs/Stage/Bullets/EnemyBullet", null, typeof(EnemyBullet), typeof(Rigidbody), typeof(BoxCollider));

		// 宝（名産）：敵のコライダと重なるとさらわれる
		for (int goods = 0; goods <= 30; goods++)
		{
			// goods is padded to four digits after a literal 1: 0 gives Meisan10000 and 30 gives
			// Meisan10030, 31 prefabs in all.
			Prefab("Prefabs/Stage/Meisan/Meisan1" + goods.ToString("D4"), "Treasure", typeof(BaseTreasure), typeof(Animation), typeof(BoxCollider));
		}
		for (int i = 0; i < 5; i++)
		{
			// Five more treasure variants, Meisan11001_0 to Meisan11001_4.
			Prefab("Prefabs/Stage/Meisan/Meisan11001_" + i, "Treasure", typeof(BaseTreasure), typeof(Animation), typeof(BoxCollider));
		}

		Prefab("Prefabs/Stage/Barrier", null, typeof(Barrier), typeof(BoxCollider));
		Prefab("Prefabs/Stage/BG/cult_BGBASE", null, typeof(Cult.BG), typeof(MeshRenderer));
		Prefab("Prefabs/Stage/cult_EFFFRIEND001", null, typeof(SpriteRenderer));
		Prefab("Prefabs/DropItem", null, typeof(DropItem), typeof(SpriteRenderer));
		Prefab("Effects/cult_EFFFEVER001", null, typeof(EffectFever));
		Prefab("Prefabs/Stage/UI/POP_wave", null, typeof(WaveDisp));
		Prefab("Prefabs/Stage/UI/SCNLH_ScorePopup", null, typeof(ScorePopup), typeof(TextMesh), typeof(MeshRenderer));
		// 吹き出しの帯（ラストハッピーでは描き順を上げる）
		Resources.Load<GameObject>("Prefabs/Stage/UI/SCNLH_ScorePopup").transform.Find("eff").gameObject.AddComponent<MeshRenderer>();
		Prefab("Prefabs/Stage/UI/POP_combo", null, typeof(ComboDisp));
		Prefab("Prefabs/Stage/UI/FailureMessage", null, typeof(FailureMessage));
		Prefab("Prefabs/Stage/UI/ContinueModal", null, typeof(ContinueModal));
		// 結果の後の窓で最初は閉じている部分
		EngineHost.RegisterPrefabInactive("Prefabs/Stage/UI/Assistant", "Apply", "Done");
		// エリア達成の宝箱: 箱を開けると中身が出る
		EngineHost.RegisterPrefabInactive("Prefabs/UI/RatingBonusComplete", "Main", "Unlock", "Main/FrontPanel/Sprite2D_Bonus");
		// 落ちた BP の札：「+1」（2 枚のラッシュでは「+2」に書き換えて Label_Rush を出す）
		EngineHost.RegisterPrefabInactive("Prefabs/Stage/UI/Result_Drop", "Label_Rush");
		// Label_PlusOne gets its UILabel with "+1" only after the prefab is registered, with
		// Label_Rush inactive.
		Resources.Load<GameObject>("Prefabs/Stage/UI/Result_Drop").transform.Find("Label_PlusOne").gameObject.AddComponent<UILabel>().text = "+1";
	}

	// プレハブの中身：タグ、コライダの大きさ、Rigidbody（重力なし）
	static void Prefab(string path, string tag, params System.Type[] components)
	{
		// Registers first, so the Resources.Load that follows returns the prefab just registered,
		// ready to edit.
		EngineHost.RegisterPrefab(path, components);
		GameObject prefab = Resources.Load<GameObject>(path);
		// A null tag leaves the prefab's tag unchanged.
		if (tag != null) prefab.tag = tag;
		// 見るだけ（プレハブはプレースホルダなので、GetComponent は無い部品を足してしまう）
		foreach (BoxCollider2D box2D in prefab.GetComponents<BoxCollider2D>()) box2D.size = new Vector2(0.3f, 0.3f);
		// Every 3D box becomes a 0.3 by 0.3 by 2 trigger, so bullets, enemies and treasures
		// overlap without a physical collision response. 2D boxes get the same 0.3 square.
		foreach (BoxCollider box in prefab.GetComponents<BoxCollider>())
		{
			box.size = new Vector3(0.3f, 0.3f, 2f);
			box.isTrigger = true;
		}
		// With gravity off, the bullets and enemies do not fall on their own.
		foreach (Rigidbody body in prefab.GetComponents<Rigidbody>()) body.useGravity = false;
	}

	// コードが名前で引くスプライトシート
	static void StageSpriteSheets()
	{
		// BP のシート：レベル 0〜7、フレンド 00・01．顔（アバター）は bpSetId の名前で二枚のシートに分けて（2001〜2020、2021〜2040）
		string[] avatars = new string[40];
		// Each id gets a sheet of ten sprite names and fills avatars[id - 2001]: 2001 goes to
		// index 0, 2040 to index 39.
		for (int id = 2001; id <= 2040; id++)
		{
			EngineHost.RegisterSpriteSheet("Textures/BP/BP" + id, "0", "1", "2", "3", "4", "5", "6", "7", "00", "01");
			avatars[id - 2001] = id.ToString();
		}
		// The range [..20] copies the names 2001 to 2020, and [20..] copies 2021 to 2040.
		EngineHost.RegisterSpriteSheet("Sprites/Avatars", avatars[..20]);
		EngineHost.RegisterSpriteSheet("Sprites/Avatars02", avatars[20..]);
		// Ten numbered names, cult_HUDSCORENUMBER0 to 9, followed by the extra name that ends in a
		// comma: eleven in all.
		EngineHost.RegisterSpriteSheet("Sprites/Stage/cult_BATTLE_UITEXTURE00", Names("cult_HUDSCORENUMBER", 10, "cult_HUDSCORENUMBER,"));
		EngineHost.RegisterSpriteSheet("Sprites/Stage/Tile/cult_BGPANEL110", Names("cult_BGPANEL110_", 4));
		EngineHost.RegisterSpriteSheet("Sprites/Stage/Tile/cult_BGPANEL510", Names("cult_BGPANEL510_", 4));
		EngineHost.RegisterSpriteSheet("Sprites/Stage/UI/cult_PAUSEBUTTON001", Names("cult_PAUSEBUTTON001_", 12));
		EngineHost.RegisterSpriteSheet("Sprites/cult_ITEMEGG001", Names("cult_ITEMEGG001_", 4));
		EngineHost.RegisterSpriteSheet("Sprites/cult_ITEM000D_BP", "cult_ITEM000D_BP_0");
	}

	/// <summary>
	/// Builds count numbered names, then appends more. Names("cult_PAUSEBUTTON001_", 12) gives
	/// cult_PAUSEBUTTON001_0 to cult_PAUSEBUTTON001_11; an empty more adds nothing.
	/// </summary>
	static string[] Names(string prefix, int count, params string[] more)
	{
		string[] names = new string[count + more.Length];
		for (int i = 0; i < count; i++) names[i] = prefix + i;
		more.CopyTo(names, count);
		return names;
	}

	/// <summary>
	/// Like Clips, it adds no separator: Sprites("Sprites/Stage/UI/PhaseText", 12) loads PhaseText0
	/// to PhaseText11.
	/// </summary>
	static Sprite[] Sprites(string folder, int count)
	{
		Sprite[] sprites = new Sprite[count];
		for (int i = 0; i < count; i++) sprites[i] = Resources.Load<Sprite>(folder + i);
		return sprites;
	}

	/// <summary>
	/// The SpriteRenderer is added after the listed components.
	/// </summary>
	static GameObject SpriteObject(string name, Transform parent, params System.Type[] components)
	{
		GameObject go = Add(name, parent, components);
		go.AddComponent<SpriteRenderer>();
		return go;
	}

	static void Game()
	{
		Add("Scene", null, typeof(StageScene));

		// 盤面のカメラ：正射影、縦 4（y -2〜2）、横は 640×1136 の比
		GameObject mainCamera = Add("MainCamera", null, typeof(Camera), typeof(StageCamera), typeof(MobileBloom));
		// The MainCamera tag is what makes Camera.main return this camera, and GameHost.Tap uses
		// Camera.main for taps on objects with only colliders.
		mainCamera.tag = "MainCamera";
		Camera camera = mainCamera.GetComponent<Camera>();
		camera.orthographic = true;
		// orthographicSize is half the height, so the view spans y from -2 to 2 around the camera.
		camera.orthographicSize = 2f;
		// At z -20 the camera sits in front of the HUD objects placed at z -1 and -2, which are 19
		// and 18 units ahead.
		mainCamera.transform.position = new Vector3(0, 0, -20);

		Add("BulletManager", null, typeof(BulletManager));
		GameObject itemManager = SpriteObject("ItemManager", null);
		ItemManager items = itemManager.AddComponent<ItemManager>();
		items.sprites = Sprites("Sprites/Stage/UI/ItemMessage", 5);
		// Ten digit sprites, TimeStopNumber0 to TimeStopNumber9.
		items.numberSprites = Sprites("Sprites/Stage/UI/TimeStopNumber", 10);
		// アイテムのボタン（盤面の下、OnMouseUp で選ぶ）：時間停止、けしけし、化け狸
		for (int i = 1; i <= 3; i++)
		{
			GameObject item = SpriteObject("HUD_item0" + i, null, typeof(Item), typeof(BoxCollider));
			// Adding i - 1 to the enum gives consecutive members: i = 1 is Id_TimeStop, and 2 and
			// 3 are the next two members.
			item.GetComponent<Item>().Id = Item.ItemId.Id_TimeStop + (i - 1);
			// x = -0.6 + 0.6·(i - 1) gives -0.6, 0 and 0.6 for i = 1 to 3, all at y -1.97.
			item.transform.position = new Vector3(-0.6f + 0.6f * (i - 1), -1.97f, -1);
			// The colliders are 0.5 wide but only 0.05 tall.
			item.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.05f, 1);
		}
		GameObject phaseText = SpriteObject("PhaseText", null);
		phaseText.AddComponent<PhaseText>().sprites = Sprites("Sprites/Stage/UI/PhaseText", 12);
		Add("Mask", null);

		Add("StageFever", null, typeof(FeverDisp));
		Add("ElapsedTime", null, typeof(ElapsedTime), typeof(UILabel));
		Add("HUD_dropitem", null, typeof(DropItemPockets));
		// ホールドの枠（アイテム 301 / 302 を持つと出る）：盤面のタップと同じ 2D コライダで当てる
		Transform hold = Add("HUD_hold", null, typeof(HUD_Hold)).transform;
		float[] holdXs = { -0.64f, -0.356f };
		for (int i = 0; i < 2; i++)
		{
			GameObject frame = SpriteObject("cult_HUDHOLD00" + (i + 1) + "A", hold, typeof(BoxCollider2D));
			// The two hold frames, cult_HUDHOLD001A and cult_HUDHOLD002A, sit at the x values
			// above, at y -0.18 and z -2.
			frame.transform.position = new Vector3(holdXs[i], -0.18f, -2);
			frame.GetComponent<BoxCollider2D>().size = new Vector2(0.25f, 0.25f);
		}
		Add("HUD_tensiongauge", null, typeof(TensionGauge));
		Transform hud = Add("HUDRoot", null, typeof(HUD_Root)).transform;
		Add("HUD_ClearCondition", hud, typeof(HUD_ClearConditon));
		Add("HUD_StageScore", hud, typeof(HUD_StageScore));
		Add("HUD_EnemyGauge", hud, typeof(EnemyGauge));
		Add("HUD_Alert", hud, typeof(HUD_Alert));
		Transform starBar = Add("HUD_StarBar", hud, typeof(HUD_StarBar)).transform;
		for (int i = 0; i < 3; i++)
		{
			SpriteObject("bar" + i, starBar);
			SpriteObject("star" + i, starBar);
		}
		Add("FINFIN", null, typeof(FINFIN));
		// The inner Add creates Tutorial at the root; Stage with StageTutorial becomes its child.
		Add("Stage", Add("Tutorial", null).transform, typeof(StageTutorial));

		// 結果・ラストハッピー・開始のスプラッシュは UI カメラの下の窓（影を敷くのに UIPanel が要る）
		Transform ui = UIRootCamera("UI Root (2D)", null);
		// ステージ 6 の手順はアイテムの絵 (item) を UI のカメラの光線で探す: ボタンの見える所に UI の大きさで当たりを置く
		for (int i = 1; i <= 3; i++)
		{
			// GameObject.Find can only find the item buttons because they were created above.
			Transform item = GameObject.Find("HUD_item0" + i).transform.Find("item");
			BoxCollider box = item.gameObject.AddComponent<BoxCollider>();
			// Maps the item's position from the board camera's world space to the screen, then to
			// the UI camera's world space, then into the item's local space. The box therefore
			// sits where the UI camera's ray meets the item.
			box.center = item.InverseTransformPoint(ui.camera.ScreenToWorldPoint(camera.WorldToScreenPoint(item.position)));
			// 140 by 14 keeps the same ten-to-one width-to-height ratio as the 0.5 by 0.05 board
			// colliders.
			box.size = new Vector3(140, 14, 1);
		}
		// 結果の下段（友達の順位）は場面を作る時に Awake を済ませている（Main は結果を出すまで閉じている）
		GameObject result = Add("SCN_Result", ui, typeof(UIPanel));
		// The inner Add creates Main under SCN_Result, and Lower with StageRank goes under Main.
		// ResultInfo is added on the next line, after this hierarchy exists.
		Add("Lower", Add("Main", result.transform).transform, typeof(StageRank));
		result.AddComponent<ResultInfo>();
		Add("SCN_LastHappy", ui, typeof(UIPanel), typeof(LastHappyInfo));
		GameObject splash = Add("SCN_Splash", ui, typeof(UIPanel), typeof(StageSplash));
		GameObject startButton = Add("StartButton", splash.transform, typeof(UIButton), typeof(BoxCollider));
		startButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(splash.GetComponent<StageSplash>(), "OnPressStartButton"));
		// ポーズメニュー：ボタンだけ出ていて、メニューと確認は閉じている
		// メニューと確認（自爆・あきらめる）は一つの窓：メニューが入力を取っている間も確認のボタンが効く
		Transform pause = Add("PauseMenu", ui, typeof(PauseMenu), typeof(SubjectiveSpawn)).transform;
		PauseMenu pauseMenu = pause.GetComponent<PauseMenu>();
		// button01 is the only pause part created active, and it calls MainButton.
		Add("button01", pause, typeof(UI2DSprite), typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>().onClick.Add(new EventDelegate(pauseMenu, "MainButton"));
		Transform menu = Inactive("menubase", pause).transform;
		Add("ButtonExplode", menu, typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>().onClick.Add(new EventDelegate(pauseMenu, "Explode"));
		Add("ButtonExit", menu, typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>().onClick.Add(new EventDelegate(pauseMenu, "Giveup"));
		Inactive("black", pause);
		// 確認の「いいえ」は開いたボタンをもう一度押すのと同じ（メニューに戻る）
		Transform jibaku = Inactive("SCN_AreYouJibaku", pause, typeof(ExplodeConfirm)).transform;
		// Both Button_No buttons call the same methods as ButtonExplode and ButtonExit, through
		// the one PauseMenu.
		Add("Button_No", jibaku, typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>().onClick.Add(new EventDelegate(pauseMenu, "Explode"));
		Transform giveup = Inactive("SCN_Giveup", pause).transform;
		Add("Button_No", giveup, typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>().onClick.Add(new EventDelegate(pauseMenu, "Giveup"));
		StatusBar(ui);
		// The GuiOnTop camera is created last, at the scene root.
		Add("Camera", null, typeof(Camera)).layer = LayerMask.NameToLayer("GuiOnTop");
	}

	// ステータス（ハート・クリスタル・ゴールド）と購入の窓（閉じている）: MyPage, StageSelect, Game, Gacha ほか
	static void StatusBar(Transform ui)
	{
		// StatusControllerNGUI sits on the SCN_StatusNGUI object, directly under the camera that
		// was passed in.
		Transform status = Add("SCN_StatusNGUI", ui, typeof(StatusControllerNGUI)).transform;
		// 数字が数え上がるラベル（NumberCounter を探されるので、プレースホルダでない本物）
		Transform upper = Add("SCN_StatusL1", status).transform;
		Add("STAT_TEXT_CRYSTAL", upper, typeof(UILabel));
		Add("STAT_TEXT_GOLD", upper, typeof(UILabel));
		// SCN_StatusL2 is created inline as the parent of the friend label.
		Add("STAT_TEXT_FRIEND", Add("SCN_StatusL2", status).transform, typeof(UILabel));
		Transform purchase = Add("PurchasePanel", status).transform;
		// Twenty purchase windows, all created inactive under PurchasePanel.
		string[] windows = { "AgeBan", "AgeSet", "CrystalAbort", "CrystalList", "CrystalCPDetail", "CrystalCPBonus", "CrystalSuccess", "GoldConfirm", "GoldList", "GoldSuccess",
			"HeartBeg", "HeartBegPosted", "HeartConfirm", "HeartExtra", "HeartSuccess", "HeartTicker", "Abort", "ItemDetail", "ItemSuccess", "Browser" };
		foreach (string window in windows)
		{
			// Each window is a bare object with no components, created directly under
			// PurchasePanel.
			Inactive(window, purchase);
		}
	}
}
