/*
 * Spawns short-lived visual effects from resource paths on one scene-wide instance. Most go
 * through the CoInvoke coroutine, which loads, places, waits and then gives the object to
 * ObjectPool.Destroy. The coroutines run on this object, so effects are cleaned up even when the
 * caller is gone. The fever-gauge fire objects are held in feverGaugeFireEffects, created once and
 * destroyed on request. Score and combo popups are created here and given their values.
 */
using UnityEngine;
using System.Collections;

public class StageEffect : SingletonMonoBehaviour<StageEffect>
{
    private GameObject[] feverGaugeFireEffects;

    protected override void Awake()
    {
        this.feverGaugeFireEffects = null;
    }

    /// <summary>
    /// The position is set after the parent is attached, so it ends up relative to the parent's
    /// space and not the world's.
    /// </summary>
    IEnumerator CoInvoke(string prefabName, Vector3 pos, float time, Transform parent = null)
    {
        // The prefab is loaded by path on every call and cloned through ObjectPool; the wait is in
        // scaled game time, since WaitForSeconds follows Time.timeScale.
        var prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
        var go = ObjectPool.InstantiatePrefab(prefab);
        if (parent != null)
        {
            go.transform.parent = parent;
        }
        go.transform.localPosition = pos;

        yield return new WaitForSeconds(time);

        // Clear removes particles that are still alive, so none remain on the object when it goes
        // back to ObjectPool.
        if (go.GetComponent<ParticleSystem>())
        {
            go.GetComponent<ParticleSystem>().Clear();
        }
        ObjectPool.Destroy(go);
    }

    public void InvokeGold(Vector3 pos)
    {
        StartCoroutine(CoInvoke("Effects/cult_EFFGOLD001", pos, 2.0f));
    }

    public void InvokeStar(Vector3 pos)
    {
        StartCoroutine(CoInvoke("Effects/cult_EFFSTAR001", pos, 0.5f));
    }

    public void InvokeRipple()
    {
        // Input.mousePosition has z 0, so the converted point's z is replaced with -2 to match
        // STAGE_ENTITY_Z.
        var mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        var pos = new Vector3(mousePosition.x, mousePosition.y, -2.0f);

        StartCoroutine(CoInvoke("Effects/cult_RIPPLE001", pos, 1.0f));
    }

    public void InvokeRipple2_Down(Vector3 pos)
    {
        StartCoroutine(CoInvoke("Effects/cult_RIPPLE002", pos, 1.0f));
    }

    public void InvokeRipple2_Up(Vector3 pos)
    {
        StartCoroutine(CoInvoke("Effects/cult_RIPPLE002R", pos, 1.0f));
    }

    public void InvokeEyecatch(Vector3 pos)
    {
        StartCoroutine(CoInvoke("Effects/cult_EFFEVO002", pos, 3.0f));
    }

    public void InvokeAppearSmoke(Vector3 pos)
    {
        StartCoroutine(CoInvoke("Effects/evolution_smoke2", pos, 0.5f));
    }
    
    public void InvokeKeshi(Vector3 pos)
    {
        StartCoroutine(CoInvoke("Effects/cult_EFFKESHI001", pos, 1.5f));
    }

    public void InvokeEvolution(Vector3 pos)
    {
        StartCoroutine(CoInvoke("Effects/cult_EFFEVOPART", pos, 0.5f));
    }

    public void InvokePiyori001(Vector3 pos, Transform parent)
    {
        StartCoroutine(CoInvoke("Effects/cult_EFFPIYORI001", pos, 2.0f, parent));
    }

    public void InvokePiyori002(Vector3 pos)
    {
        StartCoroutine(CoInvoke("Effects/cult_EFFPIYORI002", pos, 2.0f));
    }

    public void InvokeJobutsu(Vector3 pos)
    {
        // FUKI
        StartCoroutine(CoInvoke("Effects/cult_EFFJOBUTU_FUKI", pos - new Vector3(0.0f, 0.0f, 1.0f), 1.5f));

        // JOBUTU
        StartCoroutine(CoInvoke("Effects/cult_EFFJOBUTU", pos, 0.8f));
    }

    public void InvokeIceTile(Vector3 pos)
    {
        StartCoroutine(CoInvoke("Effects/cult_EFFICE002", pos, 1.0f));

        SoundManager.Instance.PlaySE((int)BGM.SE_43, false);
    }

    public void InvokeItemParticle()
    {
        // Placed at z -3.1, just below the item effects at -3.0; every InvokeItem00N call spawns
        // this first.
        StartCoroutine(CoInvoke("Effects/cult_EFFITEM_Parti", new Vector3(0f, 0f, -3.1f), 1.0f));
    }

    public void InvokeItem001()
    {
        this.InvokeItemParticle();
        StartCoroutine(CoInvoke("Effects/cult_EFFITEM001", new Vector3(0f, 0f, -3.0f), 2.0f));
    }

    public void InvokeItem002()
    {
        this.InvokeItemParticle();
        StartCoroutine(CoInvoke("Effects/cult_EFFITEM002", new Vector3(0f, 0f, -3.0f), 2.0f));
    }

    public void InvokeItem003()
    {
        this.InvokeItemParticle();
        StartCoroutine(CoInvoke("Effects/cult_EFFITEM003", new Vector3(0f, 0f, -3.0f), 2.0f));
    }

    public void InvokeItem004()
    {
        this.InvokeItemParticle();
        StartCoroutine(CoInvoke("Effects/cult_EFFITEM004", new Vector3(0f, 0f, -3.0f), 2.0f));
    }

    public void InvokeItem005()
    {
        this.InvokeItemParticle();
        StartCoroutine(CoInvoke("Effects/cult_EFFITEM005", new Vector3(0f, 0f, -3.0f), 2.0f));
    }

    public void InvokeItem006()
    {
        this.InvokeItemParticle();
        StartCoroutine(CoInvoke("Effects/cult_EFFITEM006", new Vector3(0f, 0f, -3f), 2.0f));
    }

    public void InvokeNegative()
    {
        var pos = new Vector3(0f, 0f, -9.9f);
        StartCoroutine(CoInvoke("Effects/cult_EFFNEGATIVE", pos, 2.0f));
    }
    public void InvokePositive()
    {
        var pos = new Vector3(0f, 0f, -10.1f);
        StartCoroutine(CoInvoke("Effects/cult_EFFPOSITIVE", pos, 2.0f));
    }

    public void InvokeStageClear()
    {
        var pos = new Vector3(0f, 0f, -10.1f);
        StartCoroutine(CoInvoke("Effects/cult_EFFSTAGECLEAR", pos, 3.5f));
    }

    public void InvokeFeverGaugeFire()
    {
        // The fire is created only while the array is null, so repeated calls while it is showing
        // do nothing. The two copies keep the prefab's y and z and are mirrored to x = ±1.19.
        if (this.feverGaugeFireEffects == null)
        {
            this.feverGaugeFireEffects = new GameObject[2];
            this.feverGaugeFireEffects[0] = Utility.InstantiateResources(StageConfig.PREFAB_EFF_FIRE001);
            this.feverGaugeFireEffects[1] = Utility.InstantiateResources(StageConfig.PREFAB_EFF_FIRE001);

            var pos = this.feverGaugeFireEffects[0].transform.localPosition;
            this.feverGaugeFireEffects[0].transform.localPosition = new Vector3(1.19f, pos.y, pos.z);
            this.feverGaugeFireEffects[1].transform.localPosition = new Vector3(-1.19f, pos.y, pos.z);
        }
    }

    public void DestroyFeverGaugeFire()
    {
        if (this.feverGaugeFireEffects != null)
        {
            // These were made by Utility.InstantiateResources, so Unity's Destroy removes them
            // rather than ObjectPool.Destroy. Nulling the array lets the next InvokeFeverGaugeFire
            // recreate them.
            Destroy(this.feverGaugeFireEffects[0]);
            Destroy(this.feverGaugeFireEffects[1]);
            this.feverGaugeFireEffects = null;
        }
    }

    public void InvokeScorePopup(Vector3 pos, int score, int level = 0)
    {
        var popup = ObjectPool.InstantiateResourcesComponent<ScorePopup>("Prefabs/Stage/UI/SCNLH_ScorePopup", false);
        var label = popup.GetComponent("TextMesh") as TextMesh;

        // score and level are set right after creation, before ScorePopup.Start reads them for
        // banner size and sorting order; level -1 selects the alternate order and closing sound.
        popup.transform.localPosition = pos;
        label.text = score.ToString();
        popup.score = score;
        popup.level = level;
    }

    public void ShowIconOuch(Vector3 pos)
    {
        StartCoroutine(CoShowIconOuch(pos));
    }

    public IEnumerator CoShowIconOuch(Vector3 pos)
    {
        GameObject eff = ObjectPool.InstantiateResources("Effects/cult_EFFOUCH001");
        // Works like CoInvoke but spawns through ObjectPool.InstantiateResources, one unit lower
        // in z than pos, and removes the effect after 2 s.
        eff.transform.localPosition = pos + new Vector3(0.0f, 0.0f, -1);
        yield return new WaitForSeconds(2.0f);

        ObjectPool.Destroy(eff);
    }

    public void InvokeComboPopup(Vector3 pos, int comboCount, int bonusTileLevel)
    {
        var popup = ObjectPool.InstantiateResourcesComponent<ComboDisp>("Prefabs/Stage/UI/POP_combo", false);
        popup.transform.localPosition = pos;

        // bonusTileLevel 1 or 2 sets type to 5 or 6 and passes comboCount - 1 to SetWakeTimer; any
        // other level uses comboCount itself as type. So comboCount 3 gives type 3 at level 0, and
        // type 6 with SetWakeTimer(2) at level 2.
        if (bonusTileLevel == 1)
        {
            popup.type = 5;
            popup.SetWakeTimer(comboCount - 1);
        }
        else if (bonusTileLevel == 2)
        {
            popup.type = 6;
            popup.SetWakeTimer(comboCount - 1);
        }
        else
        {
            popup.type = comboCount;
        }
    }
}
