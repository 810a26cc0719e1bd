using System;
using System.Collections.Generic;

public abstract class UserBpComparer : Comparer<UserBp>
{
	public enum SortType
	{
		AmmoLess,
		AmmoMore,
		AttackHigher,
		AttackLower,
		RarityHigher,
		RarityLower,
		New,
		Old,
		LevelHigher,
		LevelLower
	}

	protected static DateTime OldMost;
	protected static DateTime NewMost;

	static UserBpComparer()
	{
	    OldMost = DateTime.Parse("1999-01-01 00:00:00");
	    NewMost = DateTime.Parse("2099-01-01 00:00:00");
	}

	/// <summary>
	/// LevelLower and any value outside the enum both give level ascending.
	/// </summary>
	public static UserBpComparer Get(SortType type)
	{
		switch (type)
		{
			case SortType.AmmoLess:
				return new UserBpAmmoAscComparer();
			case SortType.AmmoMore:
				return new UserBpAmmoDescComparer();
			case SortType.AttackHigher:
				return new UserBpAttackDescComparer();
			case SortType.AttackLower:
				return new UserBpAttackAscComparer();
			case SortType.RarityHigher:
				return new UserBpRarityDescComparer();
			case SortType.RarityLower:
				return new UserBpRarityAscComparer();
			case SortType.New:
				return new UserBpTimeDescComparer();
			case SortType.Old:
				return new UserBpTimeAscComparer();
			case SortType.LevelHigher:
				return new UserBpLevelDescComparer();
			case SortType.LevelLower:
			default:
				return new UserBpLevelAscComparer();
		}
	}

	/// <summary>
	/// Nulls count as id -1, so two nulls compare equal.
	/// </summary>
	protected int compareById(UserBp x, UserBp y)
	{
		var xid = (x == null) ? -1 : x.bpSetId;
		var yid = (y == null) ? -1 : y.bpSetId;
		return xid - yid;
	}
}

public class UserBpAmmoAscComparer : UserBpComparer
{
	public override int Compare(UserBp x, UserBp y)
	{
		var xAmmo = (x == null) ? -1 : x.currentTotalAmmo;
		var yAmmo = (y == null) ? -1 : y.currentTotalAmmo;
		// Ascending: x minus y; e.g. 3 ammo against 5 gives -2, so x comes first.
		var delta = xAmmo - yAmmo;
		return (delta != 0) ? delta : compareById(x, y);
	}
}

public class UserBpAmmoDescComparer : UserBpComparer
{
	public override int Compare(UserBp x, UserBp y)
	{
		var xAmmo = (x == null) ? (int)Int16.MaxValue : x.currentTotalAmmo;
		var yAmmo = (y == null) ? (int)Int16.MaxValue : y.currentTotalAmmo;
		// Descending swaps the operands: 3 ammo against 5 gives 2, so the larger ammo comes first,
		// and a null (32767) comes before any real value.
		var delta = yAmmo - xAmmo;
		return (delta != 0) ? delta : compareById(x, y);
	}
}

public class UserBpAttackAscComparer : UserBpComparer
{
	public override int Compare(UserBp x, UserBp y)
	{
		var xAttack = (x == null) ? -1 : x.currentTotalAttack;
		var yAttack = (y == null) ? -1 : y.currentTotalAttack;
		var delta = xAttack - yAttack;
		return (delta != 0) ? delta : compareById(x, y);
	}
}

public class UserBpAttackDescComparer : UserBpComparer
{
	public override int Compare(UserBp x, UserBp y)
	{
		var xAttack = (x == null) ? (int)Int16.MaxValue : x.currentTotalAttack;
		var yAttack = (y == null) ? (int)Int16.MaxValue : y.currentTotalAttack;
		var delta = yAttack - xAttack;
		return (delta != 0) ? delta : compareById(x, y);
	}
}

// rarity shouldn't exceeds 16 anyhow
public class UserBpRarityAscComparer : UserBpComparer
{
	public override int Compare(UserBp x, UserBp y)
	{
		var xGrade = (x == null) ? -1 : x.data.grade;
		var yGrade = (y == null) ? -1 : y.data.grade;
		var delta = xGrade - yGrade;
		return (delta != 0) ? delta : compareById(x, y);
	}
}

public class UserBpRarityDescComparer : UserBpComparer
{
	public override int Compare(UserBp x, UserBp y)
	{
		var xGrade = (x == null) ? (int)Int16.MaxValue : x.data.grade;
		var yGrade = (y == null) ? (int)Int16.MaxValue : y.data.grade;
		var delta = yGrade - xGrade;
		return (delta != 0) ? delta : compareById(x, y);
	}
}

public class UserBpTimeAscComparer : UserBpComparer
{
	public override int Compare(UserBp x, UserBp y)
	{
		// getBpAt is parsed on every comparison; a string DateTime.Parse can't read throws
		// FormatException.
		var xt = (x == null) ? OldMost : DateTime.Parse(x.getBpAt);
		var yt = (y == null) ? OldMost : DateTime.Parse(y.getBpAt);
		var delta = xt.CompareTo(yt);
		return (delta != 0) ? delta : compareById(x, y);
	}
}

public class UserBpTimeDescComparer : UserBpComparer
{
	public override int Compare(UserBp x, UserBp y)
	{
		var xt = (x == null) ? NewMost : DateTime.Parse(x.getBpAt);
		var yt = (y == null) ? NewMost : DateTime.Parse(y.getBpAt);
		// Reversed CompareTo puts newer dates first; null takes the late bound so it still comes
		// first.
		var delta = yt.CompareTo(xt);
		return (delta != 0) ? delta : compareById(x, y);
	}
}

public class UserBpLevelAscComparer : UserBpComparer
{
	public override int Compare(UserBp x, UserBp y)
	{
		var xLevel = (x == null) ? -1 : x.level;
		var yLevel = (y == null) ? -1 : y.level;
		var delta = xLevel - yLevel;
		return (delta != 0) ? delta : compareById(x, y);
	}
}

public class UserBpLevelDescComparer : UserBpComparer
{
	public override int Compare(UserBp x, UserBp y)
	{
		var xLevel = (x == null) ? (int)Int16.MaxValue : x.level;
		var yLevel = (y == null) ? (int)Int16.MaxValue : y.level;
		var delta = yLevel - xLevel;
		return (delta != 0) ? delta : compareById(x, y);
	}
}
