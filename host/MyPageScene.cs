/*
 * Registers the MyPage scene and changes the prefabs of the windows opened from it, before any
 * scene is built. RegisterMyPage names the children that start inactive in each window prefab. It
 * then sets references the window code reads: scrollbars, the bingo mission view flag, the
 * roulette textures and the Ponzi copy and paste controls. MyPage builds the home screen under the
 * UI camera: a MyPageInit object with ten buttons, a tutorial object, a gacha button, the status
 * bar and a top camera.
 */
using UnityEngine;

/// <summary>
/// The MyPage scene (the home screen): MyPageInit on "UI Root (2D)/Camera/MyPage" with its named
/// children, the status bar, and the buttons that drive themselves.
/// </summary>
public static partial class Scenes
{
	static partial void RegisterMyPage()
	{
		EngineHost.RegisterScene("MyPage", MyPage);

		// MyPage から開く窓のプレハブで最初は閉じている部分
		EngineHost.RegisterPrefabInactive("Prefabs/UI/Settings", "Main", "Browser", "InheritWarning", "Inherit", "UserInfo", "UsernameInput",
			"UsernameConfirm", "UsernameError", "ItemCode", "ItemCodeInput", "ItemCodeSuccess");
		EngineHost.RegisterPrefabInactive("Prefabs/UI/MailBox", "Inbox", "Mail", "MailFriend", "MailThree", "GateSent");
		// Uses the two-argument ScrollBar overload, which takes the bar from the ScrollBar sibling
		// of the view, here Inbox/ScrollBar.
		ScrollBar("Prefabs/UI/MailBox", "Inbox/ClippingPanel");
		EngineHost.RegisterPrefabInactive("Prefabs/UI/Friend", "Main", "Search", "Result", "Applied");
		EngineHost.RegisterPrefabInactive("Prefabs/UI/Ponzi", "Invite", "InviteBonus", "Tools", "Facebook", "ContactsWarning", "Code", "AdoptionBonus", "Bond");
		// Changes the Ponzi prefab registered on the line above: the code input's label and the
		// copy and paste buttons.
		Ponzi();
		// Besides whole popups, the list names nested parts such as BingoPopup/Sprite_Bingo, so
		// these stay hidden even after their popup is activated.
		EngineHost.RegisterPrefabInactive("Prefabs/UI/Bingo", "Main", "MissionPopup", "BonusPopup", "BingoPopup", "WaitPopup", "BonusList",
			"BingoPopup/Sprite_Complete", "BingoPopup/Sprite_Bingo", "BingoPopup/Effect", "BonusPopup/Sprite2D_Bonus", "BonusPopup/Sprite_Title1", "BonusPopup/Sprite_Title2");
		// ミッションの詳細の窓（ヒントと閉じるボタンを持つ）
		Resources.Load<GameObject>("Prefabs/UI/Bingo").transform.Find("MissionPopup").GetComponent<BingoMissionView>().IsStandAlone = true;
		EngineHost.RegisterPrefabInactive("Prefabs/UI/HeadQuarterFullpack", "Main", "Shortage", "Success");
		EngineHost.RegisterPrefabInactive("Prefabs/UI/RatingBonus", "AreaList", "BonusDetail");
		// ルーレット（毎日と天国）：結果と幸運の演出は閉じている．枠と盤の絵は名前の末尾 2 桁が段階
		string[] roulette = { "Main", "Result", "Result/Sprite_Common", "Result/Sprite2D_Item", "Result/Texture_BP",
			"Main/Sprite_Enhance", "Main/Sprite_EnhanceMark", "Main/Sprite2D_BP1", "Main/Sprite2D_BP2" };
		// The daily roulette gets the nine shared entries. RouletteAkasa gets the same nine plus
		// Confirm, Main/Sprite_Thunder and Main/Countdown, twelve in all.
		EngineHost.RegisterPrefabInactive("Prefabs/MyPage/Roulette", roulette);
		EngineHost.RegisterPrefabInactive("Prefabs/StageSelect/RouletteAkasa", System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(roulette,
			new[] { "Confirm", "Main/Sprite_Thunder", "Main/Countdown" })));
		// Both roulette prefabs get the same frame and board textures.
		RouletteTextures("Prefabs/MyPage/Roulette");
		RouletteTextures("Prefabs/StageSelect/RouletteAkasa");
	}

	static void MyPage()
	{
		Transform ui = UIRootCamera("UI Root (2D)", null);
		// The buttons below become children of MyPage, so myPage.Find("Button_BP") finds the one
		// made in the loop.
		Transform myPage = Add("MyPage", ui, typeof(MyPageInit)).transform;
		string[] buttons = { "Button_Start", "Button_BP", "Button_Shop", "Button_Headquarter", "Button_Social", "Button_Bingo",
			"Button_DailyMission", "Button_Inbox", "Button_Invite", "Button_Settings" };
		foreach (string button in buttons)
		{
			// Every button gets a BoxCollider; Hit below resizes only the collider of Button_BP.
			Add(button, myPage, typeof(UIButton), typeof(BoxCollider));
		}
		// 編成のボタン：はじめての MyPage の手順が指で指す所（当たりは 120×120）
		Hit(myPage.Find("Button_BP"), -154, -346, 120);
		// MyPageTutorial has no parent, so it sits at the scene root, outside the UI camera.
		Add("MyPageTutorial", null, typeof(MyPageTutorial));
		// ガチャの窓を開くボタン（押せる間だけ揺れている）
		Add("GachaButton", ui, typeof(UIButton), typeof(TweenScale), typeof(GachaButton));
		StatusBar(ui);
		Add("Camera", null, typeof(Camera)).layer = LayerMask.NameToLayer("GuiOnTop");
	}

	// プレハブのスクロールビューにつないであるスクロールバー（インスペクタの参照）
	static void ScrollBar(string prefab, string scrollView)
	{
		Transform view = Resources.Load<GameObject>(prefab).transform.Find(scrollView);
		// The bar is looked up from the scroll view's parent, so the prefab must keep ScrollBar as
		// a sibling of the view.
		view.GetComponent<UIScrollView>().verticalScrollBar = view.parent.Find("ScrollBar").GetComponent<UIScrollBar>();
	}

	static void RouletteTextures(string prefab)
	{
		// Both roulette prefabs must have a Main with Texture_Frame and Texture_Roulette under it.
		Transform main = Resources.Load<GameObject>(prefab).transform.Find("Main");
		main.Find("Texture_Frame").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>("Sprites/cult_ROULETTEFRAME01");
		main.Find("Texture_Roulette").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>("Sprites/cult_ROULETTE01");
	}

	// 招待：コード入力欄のラベル，コピー（招待コード）と貼り付け（入力欄）のボタン
	static void Ponzi()
	{
		Transform ponzi = Resources.Load<GameObject>("Prefabs/UI/Ponzi").transform;
		// The input field and the paste button are given this same UILabel object.
		UILabel input = ponzi.Find("Code/Input_Code/Label").GetComponent<UILabel>();
		ponzi.Find("Code/Input_Code").GetComponent<UIInput>().label = input;
		CopyPaste copy = ponzi.Find("Tools/Button_Copy").GetComponent<CopyPaste>();
		// Only the copy button sets doCopy; the paste button keeps the component's default value.
		copy.doCopy = true;
		// The copy button reads from Label_Code under Tools, not from the code input field.
		copy.label = ponzi.Find("Tools/Label_Code").GetComponent<UILabel>();
		ponzi.Find("Code/Button_Paste").GetComponent<CopyPaste>().label = input;
	}
}
