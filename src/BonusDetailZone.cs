/*
 * Fills a widget zone that describes a bonus reward. Setup returns at once for an empty list. A
 * single bonus shows its own image and count, and the list background is hidden. Several bonuses
 * show a shared combo image plus a spawned list of name and count cells, and the list background
 * is then resized to reach the last cell. Awake caches the frame and list sprites and passes
 * lambdas to the anchors, so the anchor positions are computed from the sprites' sizes at call
 * time, including sizes that Setup changes later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class BonusDetailZone : WidgetZone
{
    UISprite listBase;
    UISprite frame;

    void Awake ()
    {
        base.Awake ();
        Transform t = transform;
        listBase = t.Find ("Sprite_List").GetComponent<UISprite> ();
        frame = t.Find ("Sprite_Base").GetComponent<UISprite> ();

        // The zone's bottom is the frame's bottom edge, which is its local position moved down by
        // its height.
        bottomAnchor.Own (() => frame.transform.localPosition - new Vector3 (0, frame.height));

        TransformAnchorPoint listTap = null;
        findAnchorObject (ref listTap, "Anchor_ListBottom");
        listTap.Own (() => {
            Vector3 v = listBase.transform.localPosition;
            // When the list background is hidden (the single-bonus case), the list bottom is
            // placed 4 units above the background's top instead of one height below it.
            if (listBase.gameObject.activeSelf) {
                v -= new Vector3 (0, listBase.height);
            } else {
                v += new Vector3 (0, 4);
            }
            return v;
        });
    }

    public void Setup<T> (List<T> list, string name, string img = "combo1") where T : UserBonus
    {
        int cnt = list.Count;
        if (cnt <= 0) {
            return;
        }
        Transform t = transform;
        UI2DSprite sprite2D = t.Find ("Sprite2D_Bonus").GetComponent<UI2DSprite> ();
        UILabel label = t.Find ("Label_Name").GetComponent<UILabel> ();
        label.text = name;
        if (cnt == 1) {
            UserBonus b = (UserBonus)list [0];
            Bonus bonus = Bonus.New (b);
            bonus.FillImage (sprite2D, false);
            // Width is set to 92 after FillImage, so whatever width FillImage leaves is
            // overridden.
            sprite2D.width = 92;

            UILabel numLabel = t.Find ("Label_Num").GetComponent<UILabel> ();
            // A gold bonus shows "1" here instead of its Num; in the multi-bonus branch its amount
            // goes into the name label instead.
            numLabel.text = bonus is GoldBonus ? "1" : bonus.Num.ToString ();
            listBase.gameObject.SetActive (false);
        } else if (cnt > 1) {
            BonusSprites.Fill (sprite2D, img);

            // リストの生成
            BilinearSpawner spawner =
                topAnchor.transform.Find ("List").GetComponent<BilinearSpawner> ();
            // One ItemDetail cell is spawned per bonus, and cells[i] is then filled from list[i].
            GameObject[] cells =
                spawner.ConsistentSpawn (Resources.Load<GameObject> ("Prefabs/Campaign/ItemDetail"), list.Count, 2, 0);
            float yOffset = 0;
            Transform tLast = null;

            for (int i = 0; i < cnt; i++) {
                UserBonus ub = (UserBonus)list [i];
                Bonus bonus = Bonus.New (ub);
                Transform dt = cells [i].transform;
                UILabel bonusLabel = dt.Find ("Label_Name").GetComponent<UILabel> ();
                UILabel numLabel = dt.Find ("Label_Num").GetComponent<UILabel> ();
                if (bonus is GoldBonus) {
                    bonusLabel.text = bonus.Num + bonus.ToString ();
                    numLabel.gameObject.SetActive (false);
                    dt.Find ("Label_NumText").gameObject.SetActive (false);
                } else {
                    bonusLabel.text = bonus.ToString ();
                    numLabel.text = bonus.Num.ToString ();
                }
                // Holds half the count label's height (for example 30 >> 1 = 15); only the last
                // cell's value and transform survive the loop.
                yOffset = numLabel.height >> 1;
                tLast = numLabel.transform;
            }

            // リストの高さをセル数に合わせて再設定
            Vector3 v = Vector3.zero;
            // Adds up local positions from the last count label up to this zone, giving that
            // label's position in the zone's own space.
            while (tLast != transform) {
                v += tLast.localPosition;
                tLast = tLast.parent;
            }
            v = new Vector3 (v.x, v.y - yOffset);
            // The background's height is its top y minus the last label's bottom, plus a margin of
            // 3. For example, a top at 0 and v.y at -200 give 203.
            listBase.height = Convert.ToInt32 (listBase.transform.localPosition.y - v.y) + 3;
        }
    }
}
