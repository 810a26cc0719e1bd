/*
 * Heart reward: Assign adds Num to the user's life and caps it at LifeMax, so life 4 with a max of
 * 5 plus 3 ends at 5; ShowEffect animates the status bar when one is present.
 */
using UnityEngine;

public class HeartBonus : Bonus
{
	public override void Assign()
	{
		Common.userData.Life += Num;
		
		if (Common.userData.Life > Common.userData.LifeMax)
			Common.userData.Life = Common.userData.LifeMax;
	}

	public override void ShowEffect()
	{
		StatusControllerNGUI scn = Object.FindObjectOfType<StatusControllerNGUI>();

		if (scn == null)
			return;

		scn.UpdateLifeWithEffect();
	}

	public override void FillImage(UI2DSprite sprite2D, bool closeUp = true)
	{
		if (sprite2D == null)
			return;

		BonusSprites.Fill(sprite2D, "c_heart");
	}

	public override string ToString() { return Localization.Get("Heart"); }
}
