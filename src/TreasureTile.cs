/*
 * Shows a treasure chest tile that, once opened, pays out gold and removes itself over about 0.7
 * seconds. Awake finds the closed and open child objects. Open marks the tile destroyed, reports
 * mission progress and starts CoDestroy, which picks the gold and the effect by Kind. CoDestroy
 * then plays the gold bursts, swaps to the open visual and finally returns the effect and the tile
 * to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

///<summary>
///宝箱タイル
///</summary>
public class TreasureTile : Tile
{
    private GameObject close;	// 閉じてる状態のオブジェクト
    private GameObject open;	// 開いた時のオブジェクト

    public override void Awake()
    {
        // Expects children named mode0 and mode1; a missing child makes the gameObject access
        // throw.
        this.close = transform.FindChild("mode0").gameObject;
        this.close.SetActive(true);
        this.open = transform.FindChild("mode1").gameObject;
        this.open.SetActive(false);
    }

    public override void Start()
    {
    }

    public override void Update()
    {
    }

    /// <summary>
    /// 宝箱を開けて自身を消す
    /// </summary>
    public void Open() {
        // IsDestroyed is set at once, before the animation, so callers see the chest as gone
        // immediately.
        IsDestroyed = true;

        StartCoroutine(CoDestroy());

        SingletonMonoBehaviour<StageBingo>.Instance.UpdateMission(StageBingo.MissionType.TREASURE_TILE, 1, 0);
    }

    /// <summary>
    /// タイル削除
    /// </summary>
    /// <returns></returns>
    IEnumerator CoDestroy()
    {
        StageScene_Game scene = Singleton.Instance<StageScene_Game>();

        // Kind decides both the gold amount and the effect prefab; any other Kind adds no gold and
        // uses the first effect.
        if (this.Kind == Kinds.TreasureTile_1)
        {
            scene.AddStageGold(StageConfig.TreasureLV1Gold);
        }
        else if (this.Kind == Kinds.TreasureTile_2)
        {
            scene.AddStageGold(StageConfig.TreasureLV2Gold);
        }

        string prefabName = "Effects/cult_EFFTREASURE001";
        if (this.Kind == Kinds.TreasureTile_2)
        {
            prefabName = "Effects/cult_EFFTREASURE002";
        }

        var eff = ObjectPool.InstantiateResources(prefabName);
		eff.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y ,this.transform.localPosition.z - 0.2f);

        SoundManager.Instance.PlaySE(46, false, 1);
        // After 0.3 s, three gold bursts spawn 0.3 in front of the tile: one centred and two
        // offset 0.1 to the left and right.
        yield return new WaitForSeconds(.3f);
        {
            Vector3 pos = transform.localPosition;
            pos.z -= 0.3f;
            SingletonMonoBehaviour<StageEffect>.Instance.InvokeGold(pos);
        }
        {
            Vector3 pos = transform.localPosition;
            pos.x -= 0.1F;
            pos.z -= 0.3f;
            SingletonMonoBehaviour<StageEffect>.Instance.InvokeGold(pos);
        }
        {
            Vector3 pos = transform.localPosition;
            pos.x += 0.1F;
            pos.z -= 0.3f;
            SingletonMonoBehaviour<StageEffect>.Instance.InvokeGold(pos);
        }
        SoundManager.Instance.PlaySE(55, false, 1);
        
        close.SetActive(false);
        open.SetActive(true);

		// A further 0.4 s shows the open chest before the effect and the tile go back to the pool.
		yield return new WaitForSeconds(0.4f);

		ObjectPool.Destroy(eff);

		ObjectPool.Destroy(this.gameObject);
    }
}
