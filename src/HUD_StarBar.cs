/*
 * Turns the live score of HUD_StageScore into three star icons and three fill bars. Update does
 * nothing until the score changes. It then finds the current stage's thresholds across the normal,
 * hard and event star lists, counts earned stars, maps the score onto a 0 to 3 gauge and redraws.
 * A star animates, spawns a pooled effect and plays a sound only when its earned state flips.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class HUD_StarBar : MonoBehaviour {
	private const int CHILD_COUNT = 3;
	private GameObject[] childbar;
	private GameObject[] childstar;
	private SpriteRenderer[] spriteRenderers;
	private int oldScore;
	private int[] oldState;
	private StageScene entity;
	private HUD_StageScore stageScore;

	public int Score { get; private set; }

	void Awake() {
		this.entity = GameObject.Find("Scene").GetComponent<StageScene>();
		this.stageScore = GameObject.Find("HUDRoot/HUD_StageScore").GetComponent<HUD_StageScore>();
		this.oldScore = 0;
		this.childbar = new GameObject[CHILD_COUNT];
		this.childstar = new GameObject[CHILD_COUNT];
		this.oldState = new int[CHILD_COUNT];
		for (int i = 0; i < CHILD_COUNT; i++) {
			this.childbar[i] = base.transform.FindChild("bar" + i).gameObject;
			this.childbar[i].SetActive(false);
			this.childstar[i] = base.transform.FindChild("star" + i).gameObject;
			this.oldState[i] = 0;
		}
		Color value = new Color(1f, 1f, 1f, 0.5f);
		this.childstar[0].renderer.material.SetColor("_Color", value);
		this.childstar[1].renderer.material.SetColor("_Color", value);
		this.childstar[2].renderer.material.SetColor("_Color", value);
	}

	void Start() {
	}

	void Update() {
		int score = this.stageScore.Score;
		if (score == this.oldScore) {
			return;
		}
		this.oldScore = score;
		DataStageStar stageNo = (from n in Common.masterData.StageStarList.Concat(Common.masterData.HardStageStarList).Concat(Common.masterData.EventStageStarList)
			where n.stageId == this.entity.CurrentStage
			select n).First<DataStageStar>();
		// The first threshold is half of star2. With star2 1000 and star3 2000, star1 is 500, so a
		// score of 500 earns no star, 700 earns one and 2001 earns three.
		int star1 = stageNo.star2 / 2;
		int starCount = (score <= stageNo.star3) ? ((score <= stageNo.star2) ? ((score > star1) ? 1 : 0) : 2) : 3;
		// The gauge adds the fraction towards the next threshold to the star count, so 700 gives
		// (700-500)/500+1 = 1.4.
		float gauge = 0f;
		switch (starCount) {
		case 0:
			gauge = (float)score / (float)star1;
			break;
		case 1:
			gauge = (float)(score - star1) / (float)(stageNo.star2 - star1) + 1f;
			break;
		case 2:
			gauge = (float)(score - stageNo.star2) / (float)(stageNo.star3 - stageNo.star2) + 2f;
			break;
		case 3:
			gauge = 3f;
			break;
		}
		for (int i = 0; i < CHILD_COUNT; i++) {
			int state = (i < starCount) ? 1 : 0;
			if (this.oldState[i] != state) {
				this.oldState[i] = state;
				if (state == 1) {
					this.childstar[i].renderer.material.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
					iTween.ScaleTo(this.childstar[i], iTween.Hash(new object[]
					{
						"time",
						0.3f,
						"scale",
						new Vector3(0.195f, 0.3f, 1f)
					}));
					SingletonMonoBehaviour<StageEffect>.Instance.StartCoroutine(this.CoEffect(this.childstar[i].transform.position + new Vector3(0f, 0f, -1f)));
					SoundManager.Instance.PlaySE(0x34, false, 1);
				} else {
					this.childstar[i].renderer.material.SetColor("_Color", new Color(1f, 1f, 1f, 0.4f));
					iTween.ScaleTo(this.childstar[i], iTween.Hash(new object[]
					{
						"time",
						0.3f,
						"scale",
						new Vector3(0.13f, 0.2f, 1f)
					}));
				}
			}
		}
		for (int j = 0; j < CHILD_COUNT; j++) {
			float barScale = 0f;
			// Bars up to the star count fill to gauge minus their index, capped at 1, so a gauge
			// of 1.4 fills bar0 fully and bar1 to 0.4. Other bars get zero height.
			if (j <= starCount) {
				barScale = gauge - (float)j;
				if (barScale > 1f)
					barScale = 1f;
				this.childbar[j].SetActive(true);
			}
			this.childbar[j].transform.localScale = new Vector3(1f, barScale, 1f);
			// x moves from j*0.5-0.25 when empty to j*0.5 when full, so bar1 at 0.4 sits at 0.35.
			this.childbar[j].transform.localPosition = new Vector3((1f - barScale) * -0.25f + (float)j * 0.5f, 0f, 0f);
		}
	}

	/// <summary>
	/// Runs on the StageEffect singleton and returns the pooled effect after two seconds.
	/// </summary>
	public IEnumerator CoEffect(Vector3 pos) {
		GameObject eff = ObjectPool.InstantiateResources("Effects/cult_EFFSTAR001");
		eff.transform.localPosition = pos;
		yield return new WaitForSeconds(2);
		ObjectPool.Destroy(eff);
		yield break;
	}
}
