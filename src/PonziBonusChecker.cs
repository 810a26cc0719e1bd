/*
 * Caches in one lazily created instance whether the server reports a pending invite-success bonus.
 * Check sets Has only when GetInviteSuccessBonus succeeds and leaves InviteSuccessFlag positive.
 * Examination mode returns without asking, and only Consume clears the flag.
 */
using UnityEngine;
using System.Collections;

public class PonziBonusChecker
{
    private static PonziBonusChecker inst = null;
	private bool has;

	public PonziBonusChecker()
	{
		has = false;
	}
	
    public static PonziBonusChecker Inst
    {
        get { return inst ?? (inst = new PonziBonusChecker()); }
    }

	public bool Has
	{
		get { return has; }
	}

	public IEnumerator Check()
	{
		if( Common.masterData.IsExamination )
			yield break;

		int id = Common.instance.gameAPI.GetInviteSuccessBonus();

		while( Common.instance.gameAPI.IsLoading )
			yield return 0;

		if( Common.instance.gameAPI.PopResultCode(id) != global::GameAPIResult.ResultCode.SUCCEEDED )
			yield break;

		if( Common.userData.InviteSuccessFlag <= 0 )
			yield break;

		has = Common.userData.InviteSuccessFlag > 0;
	}

	public void Consume()
	{
		has = false;
	}
}
