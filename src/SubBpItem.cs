/*
 * Non-leader lineup slot that may stay empty; while empty it shows an add button, pressed while
 * selected.
 */
using UnityEngine;

public class SubBpItem : LineupBpItem
{
	protected override void empty()
	{
		Sprite2D.sprite2D = BpSelect.Inst().GetButtonSprite(BpSelect.ButtonSprite.Add_Normal);
	}

	public override void Select()
	{
		if (data == null)
			Sprite2D.sprite2D = BpSelect.Inst().GetButtonSprite(BpSelect.ButtonSprite.Add_Pressed);
	}

	public override bool canExchange(BpItem counterpart)
	{
		// Allowed with the leader only when this holds a bp, between two subs unless both are
		// empty, and with a reserve only while it is active.
		if (counterpart is LeaderBpItem)
			return data != null;
		if (counterpart == this)
			return false;
		if (counterpart is SubBpItem)
			return !(data == null && counterpart.Data == null);
		if (counterpart is ReserveBpItem)
			return (counterpart as ReserveBpItem).Active;
		return true;
	}

	public override void Deselect()
	{
		if (data == null)
			empty();
	}
}
