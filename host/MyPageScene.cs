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
	}

	static void MyPage()
	{
		Transform ui = UIRoot("UI Root (2D)", null);
		Transform myPage = Add("MyPage", ui, typeof(MyPageInit)).transform;
		string[] buttons = { "Button_Start", "Button_BP", "Button_Shop", "Button_Headquarter", "Button_Social", "Button_Bingo",
			"Button_DailyMission", "Button_Inbox", "Button_Invite", "Button_Settings" };
		foreach (string button in buttons)
		{
			Add(button, myPage, typeof(UIButton));
		}
		StatusBar(ui);
		Add("Camera", null, typeof(Camera)).layer = LayerMask.NameToLayer("GuiOnTop");
	}
}
