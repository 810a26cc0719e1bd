/*
 * Builds a login-bonus stamp grid with five columns and animates the stamp for the current day.
 * Setup counts the distinct day values, spawns a grid of StampCell prefabs five wide, fills the
 * cell for each day number from every bonus with that day, and keeps the current day's stamp
 * sprite. Play needs that stored stamp. It runs the stamp tween and effect with input blocked,
 * then hides the count labels in that cell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public sealed class StampZone : WidgetZone
{
    UISprite frame;
    UISprite stamp;

    void Awake ()
    {
        base.Awake ();
        Transform t = transform;
        frame = t.Find ("Sprite_Base").GetComponent<UISprite> ();

        // The zone's bottom follows the frame's bottom edge, and the end of Setup moves that edge.
        bottomAnchor.Own (() => frame.transform.localPosition - new Vector3 (0, frame.height));
    }

    public void Setup<T> (List<T> originalList, int day) where T : DataCampaignBonus
    {

        // A bitmask of days already counted. Days stay distinct only from 0 to 31, because C#
        // takes an int shift count modulo 32.
        int dayBit = 0;
        List<T> list = new List<T> ();
        foreach (T b in originalList) {
            int bit = 1 << b.day;
            if ((dayBit & bit) == 0) {
                list.Add (b);
                dayBit |= bit;
            }
        }

        int cnt = list.Count;
        // 行数の算出
        int lineCnt = cnt / 5;
        int remain = cnt % 5;
        if (remain > 0) {
            lineCnt++;
        }

        BilinearSpawner spawner =
            topAnchor.transform.Find ("Matrix").GetComponent<BilinearSpawner> ();

        GameObject[,] cells =
            spawner.Spawn (Resources.Load<GameObject> ("Prefabs/Campaign/StampCell"), 5, lineCnt);

        int idx = 0;
        for (int i = 0; i < lineCnt; i++) {
            for (int j = 0; j < 5; j++) {
                // The cell at idx always shows day idx+1 and takes every bonus for that day from
                // originalList, whatever order the list is in.
                List<T> list2 = originalList.FindAll (s => s.day == idx + 1);
                // cells is indexed as [column, row].
                GameObject g = cells [j, i];
                Transform t = g.transform;
                UILabel dayLabel = t.Find ("Label_Day").GetComponent<UILabel> ();
                UILabel numLabel = t.Find ("Label_Num").GetComponent<UILabel> ();
                UILabel numTextLabel = t.Find ("Label_NumText").GetComponent<UILabel> ();
                UISprite frame = t.Find ("Sprite_Base").GetComponent<UISprite> ();
                UISprite cover = t.Find ("Sprite_Cover").GetComponent<UISprite> ();
                UISprite stamp = t.Find ("Sprite_Stamp").GetComponent<UISprite> ();
                UI2DSprite sprite2D = t.Find ("Sprite2D_Bonus").GetComponent<UI2DSprite> ();
                dayLabel.text = (idx + 1).ToString ();
                // For example, with day = 3, the cells for days 1 and 2 show the stamp, and day
                // 3's stamp is active but its sprite is disabled, left for Play.
                stamp.gameObject.SetActive (idx < day);
                stamp.enabled = idx < day - 1;
                if (idx + 1 == day) {
                    this.stamp = stamp;
                }

                if (list2.Count == 1) {
                    DataCampaignBonus b = list2 [0];
                    Bonus bonus = Bonus.New (b.bonusType, b.bonus, b.bonusNum);
                    bonus.FillImage (sprite2D);
                    // Only a crystal bonus shows a count; for other rewards the count labels are
                    // destroyed.
                    if (bonus is CrystalBonus) {
                        numLabel.text = bonus.Num.ToString ();
                    } else {
                        Destroy (numLabel.gameObject);
                        Destroy (numTextLabel.gameObject);
                    }
                } else if (list2.Count > 1) {
                    int imgId = list2 [0].imageId;
                    // imageId 0 maps to "combo1", and any other value maps to "combo" plus its
                    // number, for example 4 gives "combo4".
                    string key = String.Format ("combo{0}", (imgId == 0) ? "1" : imgId.ToString ());
                    BonusSprites.Fill (sprite2D, key);
                    Destroy (numLabel.gameObject);
                    Destroy (numTextLabel.gameObject);
                } else {
                    Destroy (dayLabel.gameObject);
                    Destroy (numLabel.gameObject);
                    Destroy (numTextLabel.gameObject);
                    Destroy (cover.gameObject);
                    Destroy (stamp.gameObject);
                    Destroy (sprite2D.gameObject);
                    frame.spriteName = "sprite_BonusArea";
                }
                idx++;
            }
        }
        // BGやゲージの高さを矩形の高さに合わせる
        frame.bottomAnchor.target = topAnchor.transform;
        // Each row takes 95 units, plus 9 more; for example, 3 rows set the offset to -294.
        frame.bottomAnchor.absolute = -(lineCnt * 95 + 9);
    }

    public IEnumerator Play ()
    {
        if (stamp == null) {
            Debug.LogError ("No stamp to animate");
            yield break;
        }
        // The depth is raised to 12 while the stamp animates and goes back to 9 afterwards.
        stamp.depth = 12;

        int troubleID = GuiCameraLayerMaskManager.SetEventLayerMask (this.gameObject, GuiCameraLayerMaskManager.Mask.None);
        Performer p =
            Performer.AddInstantly (stamp.gameObject, "UITweens/LoginBonusStamp", Performer.Type.UITween, 0, -1, 0, 0);
        p = Performer.AddInstantly (stamp.gameObject, "Effects/cult_EFFSTAMP", Performer.Type.Effect, 0.3f, -1, 0, 0);
        StartCoroutine (stampSE ());

        // p is the effect performer. A destroyed Unity object compares equal to null, so this loop
        // waits until the effect is removed.
        while (p != null) {
            yield return null;
        }
        GuiCameraLayerMaskManager.DrawOut (troubleID);
        stamp.depth = 9;

        Transform t = stamp.transform.parent;
        // These labels may already have been destroyed in Setup, so any that are missing are
        // skipped.
        string[] hid = new string[] {"Label_Num", "Label_NumText"};
        foreach (string s in hid) {
            Transform tHid = t.Find (s);
            if (tHid == null) {
                continue;
            } else {
                tHid.gameObject.SetActive (false);
            }
        }
    }

    IEnumerator stampSE ()
    {
        // The 0.3-second delay matches the delay given to the stamp effect.
        yield return new WaitForSeconds (0.3f);
        SoundManager.Instance.PlaySE (52, false, 1);
    }
}
