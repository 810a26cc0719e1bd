/*
 * Item reward: Assign adds Num to the user's stock of the item with this Id, creating the entry if
 * it is absent and capping the stock at 999. The name comes from master data and is empty when the
 * item is unknown.
 */
using System.Linq;
using UnityEngine;

public class ItemBonus : Bonus
{
	public override void Assign()
	{
		UserItem ui = Common.userData.UserItemList.Find(s => s.itemId == Id);

		if (ui == null)
		{
			ui = new UserItem();
			ui.itemId = Id;
			Common.userData.UserItemList.Add(ui);
		}

		ui.num += Num;

		if (ui.num > 999) { ui.num = 999; }
	}

	public override void ShowEffect() {}

	public override void FillImage(UI2DSprite sprite2D, bool closeUp = true)
	{
		if (sprite2D == null)
			return;

		BonusSprites.Fill(sprite2D, string.Concat("i_", Id.ToString()));
	}

	public override string ToString()
	{
		DataItem d = Common.masterData.ItemList.Find(s => s.itemId == Id);

		return d == null ? string.Empty : d.name;
	}
}
