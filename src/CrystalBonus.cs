/*
 * Crystal reward: Assign adds Num to the user's crystals, and ShowEffect asks the status bar, when
 * one exists, to animate the change.
 */
using UnityEngine;

public class CrystalBonus : Bonus
{
	public override void Assign() { Common.userData.Crystal += Num; }

	public override void ShowEffect()
	{
		StatusControllerNGUI scn = Object.FindObjectOfType<StatusControllerNGUI>();

		if (scn == null)
			return;

		scn.UpdateCrystalWithEffect();
	}

	public override void FillImage(UI2DSprite sprite2D, bool closeUp = true)
	{
		if (sprite2D == null)
			return;

		BonusSprites.Fill(sprite2D, "c_crystal");
	}

	public override string ToString() { return Localization.Get("Crystal"); }
}
