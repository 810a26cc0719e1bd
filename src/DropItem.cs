/*
 * Shows one egg of a given kind, then chains three iTween moves through oncomplete callbacks: up,
 * back down, then to the pocket HUD. At the pocket it hands its kind to DropItemPockets and
 * destroys itself.
 */
using UnityEngine;
using System;

/// <summary>
/// 倒した敵が落とすタマゴ。跳ねてから画面下のポケット（HUD_dropitem）へ飛んで入る。
/// 種類の絵は Sprites/cult_ITEMEGG001 の "_種類" 番（リザルトの DropItemResult と同じシート）。
/// </summary>
public class DropItem : MonoBehaviour
{
	// StageScene.dropItemInfo の添字。4種類
	public enum Ids
	{
		Egg0 = 0,
		Egg1,
		Egg2,
		Egg3,
	}

	private Ids id;

	public void SetSprite(Ids id)
	{
		this.id = id;
		Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/cult_ITEMEGG001");
		// Finds the sub-sprite named after the kind's number, so Egg2 looks for the name ending in
		// _2. If no sprite has that name, the renderer gets null.
		Sprite sprite = Array.Find(sprites, s => s.name == "cult_ITEMEGG001_" + (int)id);
		GetComponent<SpriteRenderer>().sprite = sprite;
	}

	/// <summary>
	/// その場で跳ねてから、ポケットへ飛ぶ
	/// </summary>
	public void Jump()
	{
		// Each oncomplete string must match a method name exactly, because iTween calls it by name
		// on this GameObject.
		iTween.MoveTo(gameObject, iTween.Hash("position", transform.position + new Vector3(0, 0.3f, 0), "time", 0.3f, "oncomplete", "fall"));
	}

	void fall()
	{
		iTween.MoveTo(gameObject, iTween.Hash("position", transform.position - new Vector3(0, 0.3f, 0), "time", 0.3f, "oncomplete", "toPocket"));
	}

	void toPocket()
	{
		DropItemPockets pockets = FindObjectOfType<DropItemPockets>();
		// With no pocket in the scene, the egg is removed at once instead of flying to nowhere.
		if (pockets == null) {
			Destroy(gameObject);
			return;
		}
		iTween.MoveTo(gameObject, iTween.Hash("position", pockets.transform.position, "time", 0.5f, "oncomplete", "inPocket"));
	}

	void inPocket()
	{
		FindObjectOfType<DropItemPockets>().Put(id);
		Destroy(gameObject);
	}
}
