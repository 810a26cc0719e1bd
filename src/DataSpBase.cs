using UnityEngine;

/// <summary>
/// サポート基地 (SpBaseList の行)。最大レベルの BP の数 + 1 がレベルになる (UserBp.LevelMaxCount)。
/// </summary>
public class DataSpBase
{
	public int level;
	public float atk;

	/// <summary>
	/// SpBaseList の一番上のレベル。
	/// </summary>
	public static int MaxLevel
	{
		get
		{
			int max = 0;
			foreach (DataSpBase s in Common.masterData.SpBaseList) {
				if (s.level > max) {
					max = s.level;
				}
			}
			return max;
		}
	}

	public DataSpBase()
	{
	}

	public DataSpBase(DBResult r)
	{
		this.level = r.getValue<int>("level");
		this.atk = r.getValue<float>("atk");
	}

	/// <summary>
	/// レベルと攻撃力をダイアログのラベルに入れる。
	/// </summary>
	public void FillForm(Transform t)
	{
		t.Find("Label_Level").GetComponent<UILabel>().text = level.ToString();
		t.Find("Label_Attack").GetComponent<UILabel>().text = ((int)atk).ToString();
	}
}
