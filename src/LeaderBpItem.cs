/*
 * Leader lineup slot, which can't be emptied: empty only logs a warning, and exchanges need
 * another item that holds a bp.
 */
using UnityEngine;
using System;

public class LeaderBpItem : LineupBpItem
{
	protected override void empty()
	{
		Debug.LogWarning("Attempt to empty leader Obake");
		// we don't support this...
	}

	public override void UpdateInfo()
	{
		updateLevel();
		// The avatar is the set sprite named "01"; Array.Find yields null if none matches.
		var sp2d = this.transform.Find("Sprite2D_Avatar").GetComponent<UI2DSprite>();
		sp2d.sprite2D = Array.Find(Resources.LoadAll<Sprite>(UniversalConstants.GetBpTexturePath(data.bpSetId)), delegate(Sprite s)
		{
			return s.name == "01";
		});
	}

	public override bool canExchange(BpItem counterpart)
	{
		return counterpart != this && counterpart.Data != null;	// can't empty leader bp anyhow
	}

	public void Clear()
	{
		data = null;
		Ex = null;
		Sprite2D.sprite2D = null;
		SpriteLevel.spriteName = "levelplate_normal";
		LabelLevel.text = string.Empty;
	}
}
