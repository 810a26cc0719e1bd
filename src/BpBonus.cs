/*
 * A Bonus that grants a count of a bp set, matched by bpSetId. The constructor keeps the user's
 * existing entry as before, builds after as a clone of it or as a fresh set, and adds num to
 * after. Assign adds after to user data and then either requests it from the server or calls
 * TakePosition. ShowEffect chains a rank-unlock window, a skill-level-up window and endEffect, and
 * keeps Busy true until that chain ends so callers can poll it.
 */
using System;
using UnityEngine;

public class BpBonus : Bonus
{
    #region publicメンバ

    public bool Busy;
    public bool AutoFetch;
    #endregion

    #region privateメンバ

    UserBp before;
    UserBp after;
    #endregion

    #region コンストラクタ

    public BpBonus (int id, int num)
    {
        before = Common.userData.UserBpList.Find (s => s.bpSetId == id);
        if (before != null) {
            // Cloning leaves before holding the rank and skill level from before the award, which
            // ShowEffect compares against.
            after = before.Clone ();
        } else {
            after = UserBp.FromSetId (id);
        }
        after.CountUp (num);
        Busy = false;
        AutoFetch = true;
    }
    #endregion

    #region publicメソッド
    /// <summary>
    /// userDataに賞品を付与する
    /// </summary>
    public override void Assign ()
    {
        after.AddToList ();
        // Only a set the user did not have before is fetched, and only when AutoFetch is set;
        // every other case calls TakePosition.
        if (before == null && AutoFetch) {
            Common.instance.gameAPI.GetUserBp (after.bpSetId, true, null);
        } else {
            after.TakePosition ();
        }
    }

    public override void ShowEffect ()
    {
        Busy = true;
        // A new set always opens the unlock window. The second argument tells it whether the set
        // existed before.
        if (before == null || after.rank > before.rank) {
            RankUnlock au = RankUnlock.Open (after, before != null);
            au.Show ();
            au.Act = () => showSkillUp ();
        } else {
            showSkillUp ();
        }
    }

    public override void FillImage (UI2DSprite sprite2D, bool closeUp = true)
    {
        // The base override always uses sprite frame "01".
        FillImage (sprite2D, closeUp, "01");
    }

    public void FillImage (UI2DSprite sprite2D, bool closeUp, string bpIdx)
    {
        if (closeUp) {
            Avatar.FillAvatar (sprite2D, Id);
        } else {
            // Loads every sprite at the set's texture path and picks the one named bpIdx;
            // Array.Find gives null if no sprite has that name.
            Sprite[] sprites = Resources.LoadAll<Sprite> (UniversalConstants.GetBpTexturePath (Id));
            sprite2D.sprite2D = Array.Find (sprites, s => s.name == bpIdx);
        }
    }
    #endregion

    #region オーバーライド

    public override string ToString ()
    {
        DataBpSet d = Common.masterData.BpSetList.Find (s => s.bpSetId == Id);
        // Gives an empty string when master data has no set with this Id.
        return d == null ? string.Empty : d.name;
    }
    #endregion

    public void Fetch ()
    {
        Common.instance.gameAPI.GetUserBp (after.bpSetId, true, null);
    }

    void showSkillUp ()
    {
        // The skill-up window opens only for an existing set whose skill level rose.
        if (before != null && after.skillLevel > before.skillLevel) {
            SkillLevelUp sb = SkillLevelUp.Open (after);
            sb.Show ();
            sb.Act = () => endEffect ();
        } else {
            endEffect ();
        }
    }

    void endEffect ()
    {
        Busy = false;
        // The callback runs after Busy is cleared, so pollers and the callback both see the effect
        // as finished.
        if (ShowEffectCallBack != null) {
            ShowEffectCallBack ();
        }
    }
}
