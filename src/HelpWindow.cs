/*
 * Help window. The static constructor registers the prefab. Open fills the label with the text
 * localized under "Help_" plus the category name.
 */
using UnityEngine;

/// <summary>
/// 画面ごとの遊び方の説明．カテゴリの説明文を出し，OK で閉じる．
/// </summary>
public class HelpWindow : WindowSingular
{
	public enum Category
	{
		BpFormation,
	}

	static HelpWindow()
	{
		UniversalConstants.PrefabIndex[typeof(HelpWindow)] = "Prefabs/UI/HelpWindow";
	}

	public static HelpWindow Open(Category category)
	{
		HelpWindow w = Open<HelpWindow>();
		// 説明文はローカライズのキー "Help_" + カテゴリ名
		w.transform.Find("Label_Help").GetComponent<UILabel>().text = Localization.Get("Help_" + category);
		return w;
	}
}
