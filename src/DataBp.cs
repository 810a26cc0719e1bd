/// <summary>
/// BP のランクごとの性能。所持 BP のレコードの bpData (j1..jN) の各行から作る。
/// </summary>
public class DataBp
{
	// 弾の種類 (MasterData の AtkNormalK / AtkHomingK / AtkPierceK に対応)
	public enum AmmoType
	{
		Normal,
		Homing,
		Pierce,
	}

	public int bpId;
	public int attack;
	public int ammo;
	public int bomb;
	public int homing;
	public int impact;
	public int pierce;

	/// <summary>
	/// 貫通が追尾より優先 (BaseBullet と BpView と同じ順)。
	/// </summary>
	public AmmoType ammoType
	{
		get
		{
			if (pierce > 0) {
				return AmmoType.Pierce;
			}
			return homing > 0 ? AmmoType.Homing : AmmoType.Normal;
		}
	}

	public DataBp()
	{
	}

	public DataBp(int bpId)
	{
		this.bpId = bpId;
	}

	public DataBp(DBResult r)
	{
		this.bpId = r.getValue<int>("bpId");
		this.attack = r.getValue<int>("attack");
		this.ammo = r.getValue<int>("ammo");
		this.bomb = r.getValue<int>("bomb");
		this.homing = r.getValue<int>("homing");
		this.impact = r.getValue<int>("impact");
		this.pierce = r.getValue<int>("pierce");
	}
}
