/*
 * Runs the window shown when a daily mission is completed. The static constructor registers its
 * prefab path. Awake wires the Open button to OpenChest and the OK button to Close, and Start
 * advances the mission status and shows the mission text. OpenChest disables the clicked button
 * and runs openPerform. openPerform blocks GUI input through a layer-mask stack id, fades the
 * chest out, creates and assigns the reward bonus, shows its image and description, plays its
 * effect, reveals the Hidden group holding OK, and then restores input. Close pops the window's
 * own mask, updates ResultInfo and closes.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

public class DailyMissionComplete : WindowSingular
{
    static DailyMissionComplete ()
    {
        UniversalConstants.PrefabIndex [typeof(DailyMissionComplete)] = "Prefabs/UI/DailyMissionComplete";
    }

    public static DailyMissionComplete Open ()
    {
        return Open<DailyMissionComplete> ();
    }

    void Awake ()
    {
        setWindow ();
        Transform t = transform;
        UIButton open = t.Find ("Button_Open").GetComponent<UIButton> ();
        UIButton ok = t.Find ("Hidden/Button_OK").GetComponent<UIButton> ();
        open.onClick.Add (new EventDelegate (OpenChest));
        ok.onClick.Add (new EventDelegate (Close));
    }

    void Start ()
    {
        // Status goes up by one each time Start runs; DailyMissionUpdater.Rippen treats status 2
        // as ready.
        Common.userData.UserDailyMission.status++;
        UILabel label = transform.Find ("Label_Content").GetComponent<UILabel> ();
        // Newlines are removed so the mission content fits on one line of the label.
        label.text = Common.userData.UserDailyMission.Content.Replace ("\n", string.Empty);
        base.Start ();
    }

    /// <summary>
    /// チェスト開封の起点
    /// </summary>
    public void OpenChest ()
    {
        // UIButton.current is the button that fired this click; disabling it stops the chest from
        // being opened twice.
        UIButton.current.isEnabled = false;
        StartCoroutine (openPerform ());
    }

    /// <summary>
    /// チェスト開封の演出
    /// </summary>
    IEnumerator openPerform ()
    {
        UserDailyMission udm = Common.userData.UserDailyMission;
        // The returned id is handed to DrawOut at the end of the sequence to lift the input block.
        int stackId = GuiCameraLayerMaskManager.SetEventLayerMask (this.gameObject, GuiCameraLayerMaskManager.Mask.None);
        Transform t = transform.Find ("FrontPanel");
        UISprite chest = t.Find ("Sprite_Chest").GetComponent<UISprite> ();
        chest.spriteName = "icon_treasurebox2";

        chest.MakePixelPerfect ();
        transform.Find ("Label_Message").gameObject.SetActive (false);
        TweenAlpha.Begin (chest.gameObject, 1, 0);
        
        yield return new WaitForSeconds (1);

        chest.gameObject.SetActive (false);
        Transform tBonus = null;
        UILabel label = t.parent.Find ("Hidden/Label_Description").GetComponent<UILabel> ();
        Bonus bonus = Bonus.New (udm.bonusType, udm.bonus, udm.bonusNum);
        // The reward is written to user data before it is shown.
        bonus.Assign ();
        tBonus = t.Find ("Sprite2D_Bonus");
        UI2DSprite sprite2d = tBonus.GetComponent<UI2DSprite> ();
        // A bp reward shows sprite frame "00" and its name only; every other reward shows "name ×
        // count".
        if (bonus is BpBonus) {
            (bonus as BpBonus).FillImage (sprite2d, false, "00");
            label.text = bonus.ToString ();
        } else {
            bonus.FillImage (sprite2d);
            StringBuilder sb = new StringBuilder ();
            sb.Append (bonus.ToString ()).Append (" ").Append (Localization.Get ("MultiplicationSign")).Append (" ").Append (udm.bonusNum);
            label.text = sb.ToString ();
        }
        tBonus.gameObject.SetActive (true);
        TweenAlpha.Begin (tBonus.gameObject, 1, 1);
        yield return new WaitForSeconds (1);
        bonus.ShowEffect ();
        if (bonus is BpBonus) {
            BpBonus bb = bonus as BpBonus;
            // Polls each frame until the BpBonus effect chain clears Busy; other bonus types do
            // not wait.
            while (bb.Busy) {
                yield return null;
            }
        }

        t = transform.Find ("Hidden");
        t.gameObject.SetActive (true);
        TweenAlpha.Begin (t.gameObject, 0.2f, 1);

        yield return new WaitForSeconds (0.2f);

        // Input comes back only after the Hidden group's 0.2-second fade has finished.
        GuiCameraLayerMaskManager.DrawOut (stackId);

        yield break;
    }

    public void Close ()
    {
        GuiCameraLayerMaskManager.DrawOut (eventLayerStackId);
        next ();
        close ();
    }

    /// <summary>
    /// 次の演出に移行する
    /// </summary>
    private void next ()
    {
        ResultInfo ri = FindObjectOfType<ResultInfo> ();
        if (ri != null) {
            ri.UpdateDailyMissionText (Common.userData.UserDailyMission.GetProgress (), true);
        }
    }
}
