/// <summary>
/// Base for the reward kinds, each holding an Id and a Num. The New factories turn a raw or enum
/// type into the matching subclass, then set Id and Num through setParams, which also runs after
/// BpBonus's own constructor. An unknown type yields null, and Bp and BpBonus share one value.
/// Subclasses apply the reward with Assign, animate it with ShowEffect, draw its icon with
/// FillImage and name it with ToString.
/// </summary>
public abstract class Bonus
{
	public delegate void BonusShowEffectHandler();
	public BonusShowEffectHandler ShowEffectCallBack;

	public int Id, Num;

	public enum BonusType
	{
		Crystal = 1,
		Heart = 2,
		Gold = 3,
		Item = 4,
		Bp = 5,
		BpBonus = Bp
	}

	public Bonus()
	{
		ShowEffectCallBack = null;
		Id = 0; Num = 0;
	}

	public static Bonus New(UserBonus ub)
	{
		return New(ub.bonusType, ub.bonus, ub.bonusNum);
	}

	public static Bonus New(int type, int id, int num)
	{
		return New((BonusType)type, id, num);
	}

	public static Bonus New(BonusType type, int id, int num)
	{
		Bonus tmp = null;
		
		switch (type)
		{
		case BonusType.Crystal: 
			tmp = new CrystalBonus();
			break;
		case BonusType.Heart:
			tmp = new HeartBonus();
			break;
		case BonusType.Gold:
			tmp = new GoldBonus();
			break;
		case BonusType.Item:
			tmp = new ItemBonus();
			break;
		case BonusType.Bp:
			tmp = new BpBonus(id, num);
			break;
		default:
			break;
		}

		if (tmp != null)
			tmp.setParams(id, num);

		return tmp;
	}

	private void setParams(int id, int num)
	{
		Id = id;
		Num = num;
	}

	public abstract void Assign();

	public abstract void ShowEffect();

	public abstract void FillImage(UI2DSprite sprite2D, bool closeUp = true);

	public abstract override string ToString();
}
