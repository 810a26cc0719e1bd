/*
 * Opens the card cut-in from its own prefab, adds the card comment as intro text, and picks the
 * title sprite by whether the event was a level-up.
 */
using System;
using UnityEngine;

/// <summary>
/// レベルアップかアンロックか、で札のカットインのタイトルを変える
/// </summary>
public class RankUnlock : AcquiryCutIn
{
	private const string prefabPath = "Prefabs/Stage/UI/Result_Unlock";

	public static new RankUnlock Open(UserBp userBp, bool levelUp)
	{
		RankUnlock ru = (RankUnlock)instantiate(prefabPath);
		ru.Setup(userBp, levelUp);
		return ru;
	}

	public void Setup(UserBp userBp, bool levelUp)
	{
		Setup(userBp);		// 必要な情報をカットインの札に詰める
		Transform t = transform;

		UILabel label = t.Find("Label_Intro").GetComponent<UILabel>();
		// The stored comment holds literal backslash-n pairs, which are turned into real line
		// breaks here.
		label.text = userBp.data.comment.Replace(@"\n", "\n");

		UISprite sprite = t.Find("Sprite_Title").GetComponent<UISprite>();
		sprite.spriteName = levelUp ? "GetText" : "GetText2";
		sprite.MakePixelPerfect();
	}
}
