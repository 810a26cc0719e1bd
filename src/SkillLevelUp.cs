/*
 * Opens the card cut-in from its own prefab and adds the skill's current and max level, its name
 * and two effect lines.
 */
using UnityEngine;
/// <summary>
/// レベルアップの表示内容動作
/// </summary>
public class SkillLevelUp : AcquiryCutIn
{
	private const string prefabPath = "Prefabs/Stage/UI/Result_SkillLevelUp";

	/// <summary>
	/// new hides the base Open, so this type's prefab and its own setup are used.
	/// </summary>
	public static new SkillLevelUp Open(UserBp userBp)
	{
		SkillLevelUp sl = (SkillLevelUp)instantiate(prefabPath);
		sl.Setup(userBp);
		return sl;
	}

	public void Setup(UserBp userBp)
	{
		base.Setup(userBp);		// 必要な情報をカットインの札に詰める
		Transform t = transform;
		
		UILabel slLabel = t.Find("Label_SkillLevel").GetComponent<UILabel>();
		UILabel slMaxLabel = t.Find("Label_SkillMaxLevel").GetComponent<UILabel>();
		slLabel.text = userBp.skillLevel.ToString();
		slMaxLabel.text = userBp.dataSkill.maxLevel.ToString();

		UILabel snLabel = t.Find("Label_SkillName").GetComponent<UILabel>();
		snLabel.text = userBp.dataSkill.name;

		UILabel e1 = t.Find("Label_Effect1").GetComponent<UILabel>();
		UILabel e2 = t.Find("Label_Effect2").GetComponent<UILabel>();
		// statusComment must hold at least two entries, since the first two fill the effect
		// labels.
		e1.text = userBp.statusComment[0];
		e2.text = userBp.statusComment[1];
	}

}
