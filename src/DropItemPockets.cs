/*
 * Shows picked-up eggs in child slots in order of arrival; a running count chooses the next slot.
 */
using UnityEngine;

/// <summary>
/// 拾ったタマゴを入れておく画面下のポケット（HUD_dropitem）。
/// 子がポケットで、入った順に拾ったタマゴの絵を出す。
/// </summary>
public class DropItemPockets : MonoBehaviour
{
	private int count = 0;

	/// <summary>
	/// ステージ開始時：ポケットを空にする
	/// </summary>
	public void Reset()
	{
		// Resetting the count along with hiding the slots makes the next Put start again at the
		// first child.
		count = 0;
		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild(i).gameObject.SetActive(false);
		}
	}

	public void Put(DropItem.Ids id)
	{
		// ポケットが一杯なら数だけ数える（StageScene.dropItemInfo が本当の個数）
		if (count < transform.childCount) {
			Transform pocket = transform.GetChild(count);
			pocket.gameObject.SetActive(true);
			SpriteRenderer sr = pocket.GetComponent<SpriteRenderer>();
			if (sr != null) {
				sr.sprite = System.Array.Find(Resources.LoadAll<Sprite>("Sprites/cult_ITEMEGG001"), s => s.name == "cult_ITEMEGG001_" + (int)id);
			}
		}
		// count keeps rising past the number of children: with 4 slots, a fifth egg shows nothing
		// but count becomes 5.
		count++;
	}
}
