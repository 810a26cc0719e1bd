/*
 * Builds the Gacha scene and edits the prefabs of the gacha, shop and formation windows while
 * scenes are being registered. RegisterGacha stores the scene builder and the two cut-in prefabs,
 * then calls BpWindows, ShopWindows and GachaWindows. Each of those loads a prefab with
 * Resources.Load and changes the loaded object in place. Gacha builds a GachaAnimation root under
 * the UI camera, with ten per-draw blocks, a retry window and a top camera. Its buttons reach
 * GachaAnimation by method name through EventDelegate.
 */
using UnityEngine;

/// <summary>
/// The Gacha scene (the draw: GachaAnimation and its parts, the status bar) and the window
/// prefabs of the character, shop and gacha jobs: the parts the code enumerates and the parts
/// the prefab keeps closed.
/// </summary>
public static partial class Scenes
{
	static partial void RegisterGacha()
	{
		// Only the Gacha method is stored here; its objects are created when the scene named Gacha
		// is built.
		EngineHost.RegisterScene("Gacha", Gacha);
		// BP を得たときのカットイン（ランク解放・スキルレベルアップ）
		EngineHost.RegisterPrefab("Prefabs/Stage/UI/Result_Unlock", typeof(RankUnlock));
		EngineHost.RegisterPrefab("Prefabs/Stage/UI/Result_SkillLevelUp", typeof(SkillLevelUp));
		BpWindows();
		ShopWindows();
		GachaWindows();
	}

	// ガチャの窓：一覧・購入・排出率のパネル（一覧は中身を作ってから開く）
	static void GachaWindows()
	{
		// The three panels named after the path start inactive in the prefab, so no panel of this
		// window shows until code activates it.
		EngineHost.RegisterPrefabInactive("Prefabs/MyPage/Gacha", "Main", "Purchase", "BPList");
		// 天国ルーレットを開くボタン（地図のものと同じ窓を出す）
		Resources.Load<GameObject>("Prefabs/MyPage/Gacha").transform.Find("Main/Panel_Content/GachaButtons/Roulette/Button/Trigger").gameObject.AddComponent<GachaRouletteAkasaTrigger>();
	}

	// スクロールするリストとそのスクロールバー（インスペクタの参照）
	static void ScrollBar(string prefab, string list, string bar)
	{
		// Works on the object Resources.Load returns for the prefab, so the reference set here is
		// part of the asset itself.
		Transform root = Resources.Load<GameObject>(prefab).transform;
		// list and bar are paths from the prefab root; ShopWindows passes ItemList/ClippingPanel
		// and ItemList/ScrollBar, so the view and its bar are siblings under ItemList.
		root.Find(list).GetComponent<UIScrollView>().verticalScrollBar = root.Find(bar).GetComponent<UIScrollBar>();
	}

	// お店
	static void ShopWindows()
	{
		ScrollBar("Prefabs/UI/Shop", "ItemList/ClippingPanel", "ItemList/ScrollBar");
		// アイテムのアイコンのシート
		EngineHost.RegisterSpriteSheet("Sprites/cult_ITEMS", new System.Collections.Generic.List<string>(UniversalConstants.ItemIcon.Values).ToArray());
	}

	// 編成・おばけ詳細
	static void BpWindows()
	{
		// SortMenu is registered as inactive, so the sort menu is closed in every new BpSelect
		// window.
		EngineHost.RegisterPrefabInactive("Prefabs/UI/BpSelect", "SortMenu");
		// 攻撃力の足場は 1〜5 の名前の子を数える
		Transform slots = Resources.Load<GameObject>("Prefabs/UI/BpSelect").transform.Find("Main/DisplaySlots");
		for (int i = 1; i <= 5; i++) slots.Find(i.ToString());
		// 並べ替えのメニューは Button_<並べ方> の子を数える
		Transform sortMenu = slots.parent.parent.Find("SortMenu");
		// The names come from the enum, so a new SortType member also needs a Button_ child with
		// the same name.
		foreach (string sort in System.Enum.GetNames(typeof(UserBpComparer.SortType))) sortMenu.Find("Button_" + sort);
		// The sprite names of the formation sheet are exactly the BpSelect.ButtonSprite member
		// names.
		EngineHost.RegisterSpriteSheet("Sprites/button_formation", System.Enum.GetNames(typeof(BpSelect.ButtonSprite)));
		// はじめての編成の手順が指で指す所: Sub1，控えの一段目（左から 97 おき），決定
		Transform main = slots.parent;
		// Hit moves Sub1 to local (64, 125) and makes its box collider 90 units square.
		Hit(main.Find("Startup/Sub1"), 64, 125, 90);
		RandomIndexBilinearSpawner reserves = main.Find("ClippingPanel").GetComponent<RandomIndexBilinearSpawner>();
		// The first reserve cell is at (-194, -208); 60 to 62 give a 97 step to the right per
		// column and 97 down per row.
		reserves.ori = new Vector3(-194, -208);
		reserves.column = new Vector3(97, 0);
		reserves.row = new Vector3(0, -97);
		// The BpItem prefab stays at its local origin and gets the same 90-unit square hit box as
		// Sub1.
		Hit(Resources.Load<GameObject>("Prefabs/BPSelect/BpItem").transform, 0, 0, 90);
		// The submit button sits at local (124, -433) with a 90-unit square hit box.
		Hit(main.Find("Button_Submit"), 124, -433, 90);
	}

	// --- Gacha（引いた結果の演出） ---

	static void Gacha()
	{
		// UIRootCamera returns the camera's transform, so the status bar and GachaRoot become
		// children of the UI camera.
		Transform ui = UIRootCamera("UI Root (2D)", null);
		StatusBar(ui);

		// 演出の根と直下の部品（インスペクタの配列は空：演出はタップで進む）
		GameObject root = Add("GachaRoot", ui, typeof(GachaAnimation));
		GachaAnimation gacha = root.GetComponent<GachaAnimation>();
		// Sprites appends the index with no separator, so five sprites obatama0 to obatama4 are
		// loaded. The same array is shared with every block below.
		gacha.obatamaSpriteList = Sprites("Sprites/Gacha/obatama", 5);
		gacha.spriteGold = Resources.Load<Sprite>("Sprites/Gacha/gold");
		Inactive("Particle_spirit", root.transform);
		// The crystal sprites are numbered 1 to 5, while the loaded sprite arrays are indexed from
		// 0.
		for (int i = 1; i <= 5; i++) Add("Sprite_Cryste" + i, root.transform, typeof(UI2DSprite));
		// Ten passes make one Sprite_obatama and one AnimeBp_ block for each index from 1 to 10.
		for (int i = 1; i <= 10; i++)
		{
			Add("Sprite_obatama" + i, root.transform, typeof(UI2DSprite), typeof(GachaAnimationParam));
			// 1 体ずつの見せ場：出てくる部品は最初は隠れている．おばけの窓のボタンで次へ
			GameObject bp = Inactive("AnimeBp_" + i, root.transform, typeof(GachaBpAnimation));
			GachaBpAnimation anime = bp.GetComponent<GachaBpAnimation>();
			// Seven sprites, rarity0 to rarity6, are loaded again for each of the ten blocks
			// rather than shared.
			anime.raritySpriteList = Sprites("Sprites/Gacha/rarity", 7);
			// The array reference is assigned, not copied, so the root and all ten blocks hold the
			// same five sprites.
			anime.obatamaSpriteList = gacha.obatamaSpriteList;
			string[] parts = { "bp", "bp_Rarity", "bp_Obatama", "bp_Newobakeget", "bp_halo_big", "bp_halo_mini", "bp_smokeanim", "bp_white" };
			// All eight parts are inactive UI2DSprite children of the block, and none gets a
			// sprite here.
			foreach (string part in parts) Inactive(part, bp.transform, typeof(UI2DSprite));
			Transform window = Inactive("obake_window", bp.transform).transform;
			Add("Label_Name", window, typeof(UILabel));
			Add("Label_Intro", window, typeof(UILabel));
			Add("Label_Sale", window, typeof(UILabel)).GetComponent<UILabel>().text = "_PARAM_ゴールドで売りました";
			// The Next button of every block calls continueButton on the one shared
			// GachaAnimation, not on its own GachaBpAnimation.
			Button("Button_Next", window, gacha, "continueButton");
		}
		Add("gachaSoundSetting", root.transform, typeof(GachaAnimationSe));

		// もう一度引くか戻るか
		Transform retry = Inactive("retry_window", root.transform).transform;
		// These labels start inactive inside an already inactive window, so activating
		// retry_window alone does not show them.
		Inactive("Label_1retry", retry, typeof(UILabel));
		Inactive("Label_10retry", retry, typeof(UILabel)).GetComponent<UILabel>().text = "_PARAM_回引く";
		string[] prices = { "Label_gold_price1", "Label_gold_price2", "Label_cryste_price1", "Label_cryste_price2" };
		foreach (string price in prices) Inactive(price, retry, typeof(UILabel));
		// The Retry and Return buttons are created active, so they appear as soon as retry_window
		// is activated.
		Button("Button_Retry", retry, gacha, "retryGacha");
		Button("Button_Return", retry, gacha, "returnMyPage");

		// カットインを載せるカメラ
		Add("Camera", null, typeof(Camera)).layer = LayerMask.NameToLayer("GuiOnTop");
	}

	// インスペクタで onClick に結ばれたボタン
	static void Button(string name, Transform parent, MonoBehaviour target, string method)
	{
		// Appends to onClick rather than replacing it. The method is given as a string, so a wrong
		// name is not caught at compile time.
		Add(name, parent, typeof(UIButton)).GetComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
	}
}
