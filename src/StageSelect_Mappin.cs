using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Drives one stage pin on the selection map. Start waits for Common's user data and for
/// StageSelect_Main to be ready, then takes the stage id from the object's name. It colors the pin
/// green if playable or grey if locked, and marks the pin of the first uncleared playable stage,
/// which also moves the camera's start position there. It then shows the star sprite that matches
/// the stage's saved star count. Update blinks the marked pin, and releasing the mouse on a
/// playable pin asks the scene to open that stage.
/// </summary>
public class StageSelect_Mappin : MonoBehaviour {

    StageSelect_Main scene;

    int MyId;

    float timer;

    bool IsLatest;


    SpriteRenderer starRenderer;

    IList<Sprite> starSprites;

    int spriteMax;
	// Use this for initialization
    IEnumerator Start()
    {
        while (Common.instance == null || Common.userData.IsInitialized == false)
        {
            yield return 0;
        }

        scene = GameObject.Find("SCN_StageSelect").GetComponent<StageSelect_Main>();

        while (scene.isReady == false)
        {
            yield return 0;
        }


        string myname = this.name;

        // The last four characters are read as a 1-based number; for example, a name ending in
        // "0003" gives id 2. int.Parse throws if they are not digits.
        MyId = int.Parse(myname.Substring(myname.Length -4)) -1;
        if (CheckStageActive(MyId) == true)
        {
            SpriteRenderer render = this.GetComponent("SpriteRenderer") as SpriteRenderer;

            render.color = new Color(0.2f, 0.8f, 0.2f, 1);

            if (CheckStageLatest(MyId) == true)
            {
                IsLatest = true;

                // Points the camera's start position at this pin, and LatestFound tells the camera
                // that such a pin exists.
                scene.cam.startPos = this.transform.localPosition;

                scene.cam.LatestFound = true;
            }
        }
        else
        {
            SpriteRenderer render = this.GetComponent("SpriteRenderer") as SpriteRenderer; 
            render.color = new Color(0.5f, 0.5f, 0.5f, 1);

        }

        starRenderer = (SpriteRenderer)this.transform.FindChild("star").GetComponent("SpriteRenderer");

        //全sprite取得
        var sprites = Resources.LoadAll<Sprite>("Sprites/Stage/UI/cult_MAPSTAR001");
        // The sprites are reordered by the numeric suffix of their names, so starSprites[k] is the
        // sprite named cult_MAPSTAR001_k whatever order LoadAll returns.
        var names = new string[sprites.Length];
        for (var i = 0; i < names.Length; ++i)
        {
            names[i] = sprites[i].name;
        }

        // 格納
        spriteMax = names.Length;
        starSprites = new List<Sprite>();
        for (var i = 0; i < spriteMax; ++i)
        {
            string itemName = "cult_MAPSTAR001_" + i;
            starSprites.Add(sprites[System.Array.IndexOf(names, itemName)]);
        }

        // ステージデータ取得
        int star = 0;
        // Stage records are matched by stageId; when none is found the star count stays 0.
        var stage = Common.userData.UserStageList.Where(n => n.stageId == MyId);
        if (stage.Count() > 0)
        {
            // 該当するステージデータが1件以上ある
            UserStage stagedata = Common.userData.UserStageList.Where(n => n.stageId == MyId).First();
            star = stagedata.star;
        }

        // 星表示設定
        if (starRenderer)
        {
            // A negative star count hides the star. Otherwise the count indexes the sprite list
            // directly, so it must be below the number of sprites.
            if (star < 0)
            {
                starRenderer.sprite = null;
            }
            else
            {
                if (starSprites.Count > 0)
                    starRenderer.sprite = starSprites[star];
            }
        }
	}
	
	// Update is called once per frame
	void Update () {

        // 「次に進むべきステージのマッピン一だったら点滅させる」

        if (IsLatest == true)
        {
            timer += Time.deltaTime;

            // Yellow for the first half of each second and green for the second half; for example,
            // timer 2.3 gives yellow and 2.7 gives green.
            if ((timer % 1f) < 0.5f)
            {
                SpriteRenderer render = this.GetComponent("SpriteRenderer") as SpriteRenderer;

                render.color = new Color(1, 1, 0, 1);
            }
            else
            {
                SpriteRenderer render = this.GetComponent("SpriteRenderer") as SpriteRenderer;

                render.color = new Color(0.2f, 0.8f, 0.2f, 1);
            }
        }
     
	}

    /// <summary>
    /// マッピンが選択可能かチェックします。
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private bool CheckStageActive(int id)
    {
        // ひとつ前がクリアしてなければ選択不可能
        if (id == 0)
            return true;

        // Stage 0 is always playable; any other stage needs a record for id - 1 that is marked as
        // cleared.
        if (Common.userData.UserStageList.Where(n => n.stageId == id - 1).Count() == 0)
            return false;

        UserStage stage = Common.userData.UserStageList.Where(n => n.stageId == (id - 1)).First();
        if (stage.isClear == true)
            return true;

        return false;
    }

    /// <summary>
    /// このマッピンが「最新」のステージの場所かどうか
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private bool CheckStageLatest(int id)
    {
        // アクティブならば
        if (CheckStageActive(id) == true)
        {
            // 自分のステージをクリアしてない
            if (Common.userData.UserStageList.Where(n => n.stageId == (id)).Count() == 0)
                return true;

            // A playable stage counts as latest when it has no record or its record is not
            // cleared.
            UserStage stage = Common.userData.UserStageList.Where(n => n.stageId == (id)).First();
            if (stage.isClear == false)
                return true;
        }

        return false;
    }

    void OnMouseUp()
    {
        // Locked pins ignore taps, and RequestSelect itself refuses while another selection is
        // open.
        if (CheckStageActive(MyId) == true)
        {
            if (scene)
            {
                scene.RequestSelect(MyId);
            }
        }
    }

    void OnMouseDown()
    {
    }
}
