/*
 * Lineup slot that keeps in ex the reserve item its bp came from, so that entry gets its bp back
 * when the slot's data is replaced.
 */
using UnityEngine;

public abstract class LineupBpItem : BpItem
{
	private ReserveBpItem ex = null;

	protected ReserveBpItem Ex
	{
		set
		{
			ex = value;
		}
	}

	public override UserBp Data
	{
		get
		{
			return base.Data;
		}

		set
		{
			// Passes the outgoing data, not value, back to the linked reserve item.
			if (ex != null)
				ex.Data = data;
			base.Data = value;
		}
	}

	public override void Exchange(BpItem counterpart)
	{
		if (counterpart is LineupBpItem)
		{
			var _cp = counterpart as LineupBpItem;
			var _cex = _cp.ex;
			var _ex = ex;
			var _d = data;

			data = _cp.data;
			UpdateInfo();
			_cp.data = _d;
			_cp.UpdateInfo();
			_cp.ex = _ex;
			ex = _cex;
		}
		else if (counterpart is ReserveBpItem)
		{
			Data = counterpart.Data;
			counterpart.Data = null;
			ex = counterpart as ReserveBpItem;
		}
	}

	public void Hook(ReserveBpItem bpi)
	{
		ex = bpi;
	}
}
