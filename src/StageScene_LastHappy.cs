/*
 * Plays the end-of-stage bonus screen as a series of phases, advanced once per frame by Execute.
 * Phase 0 shows the panel and labels the speed bonus as time or turns, and phase 1 shows the first
 * score line. Phase 2 pops up the evolution entries every 0.4 s, each with a ripple and a score
 * popup. Phase 3 shows the remaining turns or time, phase 5 counts up the speed score, and phase 6
 * shows the Next button. A click cuts the waiting phases short, and deltaTime resets at each step
 * so every wait counts from the previous one.
 */
using UnityEngine;
using System.Collections;

public class StageScene_LastHappy : Singleton, IState<StageScene>
{
	private float deltaTime = 0;
	/// <summary>
	/// Phase 4 only moves on to 5, one frame later.
	/// </summary>
	private int phase = 0;
	private ResultInfo result;
	private LastHappyInfo lastHappy;
	private GameObject btn_Next;
	private HUD_ClearConditon clearCondition;

	public void Enter(StageScene entity)
	{
		deltaTime = 0;
		phase = 0;
		result = entity.Result;
		lastHappy = entity.LastHappy;
		entity.OnEnablePauseMenu(false);
		
		btn_Next = lastHappy.transform.FindChild("Button_Next").gameObject;
		btn_Next.SetActive(false);

		clearCondition = entity.StageClearCondition;
	}

	public void Execute(StageScene entity)
	{
		deltaTime += Time.deltaTime;
		
		switch (phase){
			case 0:
				lastHappy.gameObject.SetActive(true);
				lastHappy.Setup();
				lastHappy.base001Obj.SetActive(false);
				lastHappy.base002Obj.SetActive(false);
				if (clearCondition.Type == ClearCondition.Type.Time) {
					lastHappy.spdbonusText.text = "タイムボーナス!";
				} else {
					lastHappy.spdbonusText.text = "ターンボーナス!";
				}
				phase++;
				deltaTime = 0;
				break;
			case 1:
				if (deltaTime >= 1 || Input.GetMouseButtonUp(0)) {
					lastHappy.base001Obj.SetActive(true);
					lastHappy.score001Text.text = "0";
					phase++;
					deltaTime = 0;
				}
				break;
			case 2:
				bool IsSkipped = false;
				if (Input.GetMouseButtonUp(0)) {
					IsSkipped = true;
				}
				if (IsSkipped || deltaTime >= 0.4f) {
					int popupCount = 1;
					if (IsSkipped) {
						// On a click, all remaining entries pop at once: with result.evocnt 5 and
						// 2 already shown, popupCount is 3.
						popupCount = result.evocnt - lastHappy.evocnt;
					}
					lastHappy.evocnt++;
					if (IsSkipped || lastHappy.evocnt >= result.evocnt) {
						lastHappy.evocnt = result.evocnt;
						popupCount = Mathf.Min(popupCount, lastHappy.evocnt);
						phase++;
					}
					for (int i = 0; i < popupCount; i++) {
						var eff = Utility.InstantiateResources("Effects/cult_RIPPLE002");
						// Entries pop newest first, counting back from evocnt - 1; evoid gives
						// their positions in StageEntityList.
						var pos = entity.StageEntityList[result.evoid[lastHappy.evocnt - 1 - i]].transform.localPosition;
						var evolv = entity.StageEntityList[result.evoid[lastHappy.evocnt - 1 - i]].Lv;
						pos.y = pos.y + 0.13f;
						eff.transform.localPosition = pos;
						NotificationCenter.DefaultCenter.PostNotification(entity, "OnAddActiveEffect", new System.Collections.Hashtable {
							{"eff", eff.GetComponent<ParticleSystem>()}
						});
						pos.z = pos.z - 1;
						var score = result.evounit[lastHappy.evocnt - 1 - i];
						StageEffect.Instance.InvokeScorePopup(pos, score, evolv);
					}
					deltaTime = 0;
					lastHappy.evoscore = 0;
					// The total is summed again from evounit each time, so the click path and the
					// timed path end with the same figure.
					for (int i = 0; i < lastHappy.evocnt; i++) {
						lastHappy.evoscore += result.evounit[i];
					}
					lastHappy.score001Text.text = lastHappy.evoscore.ToString("#,##0");
				}
				break;
			case 3:
				if (deltaTime >= 1 || Input.GetMouseButtonUp(0)) {
					lastHappy.base002Obj.SetActive(true);
					lastHappy.score002Text.text = string.Empty;
					int n = entity.TurnMax - entity.Turn;
					if (clearCondition.Type == ClearCondition.Type.Time) {
						n = entity.LeftTime;
					}
					// Negative remaining turns or time are shown as 0.
					if (n < 0) n = 0;
					lastHappy.spdturnText.text = n.ToString();
					phase++;
					deltaTime = 0;
				}
				break;
			case 4:
				phase++;
				break;
			case 5:
				if (Input.GetMouseButtonUp(0)) {
					// A click pushes deltaTime past 0.5 and speedscore above the result, so in the
					// same frame the count clamps to result.speedscore when that is below
					// 1,000,099.
					deltaTime = 99;
					lastHappy.speedscore = 999999;
				}
				if (deltaTime >= 0.5f) {
					// Counts up 100 per half second, each tick starting the next half second; e.g. a
					// 1,250 bonus takes 13 ticks, the last one clamping to 1,250.
					deltaTime = 0;
					lastHappy.speedscore += 100;
					if (lastHappy.speedscore > result.speedscore) {
						lastHappy.speedscore = result.speedscore;
						StageEffect.Instance.InvokeScorePopup(new Vector3(0.0f, -0.1f, -2.5f), result.speedscore, -1);
						phase++;
					}
					lastHappy.score002Text.text = lastHappy.speedscore.ToString("#,##0");
				}
				break;
			case 6:
				btn_Next.SetActive(true);
				break;
			default :
				break;
		}
	}

	public void Exit(StageScene entity)
	{

	}

	public bool OnMessage(StageScene entity, Telegram telegram)
	{
		return true;
	}
}
