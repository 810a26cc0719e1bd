/*
 * Plays sound effects for the gacha reveal. Each frame it reads the parent GachaAnimation's phase
 * and checks every entry in paramList. Timed entries play once after a set number of frames in
 * their phase, and trigger entries play after a set delay once the trigger field holds their
 * index. Any sound that plays clears the trigger.
 */
using UnityEngine;

public class GachaAnimationSe : MonoBehaviour
{
		[System.Serializable]
		public struct PLAY_SE_PARAM
		{
				public enum SE_NAME
				{
						SECOM_0001d,
						SECOM_0009,
						SECOM_0012,
						SECOM_0101,
						SECOM_0106,
						SECOM_0231,
						SECOM_0242,
						SECOM_0251,
						SECOM_0253,
						SECOM_0254,
						SECOM_0255,
						SECOM_0256,
						SECOM_0257
				}
				public bool disabled;
				public string name;
				public int activePhase;
				public int startFrame;
				public int count;
				public bool isTrigger;
				public SE_NAME secomKey;
				/// <summary>
				/// Counts frames only while the phase matches and plays when the count equals
				/// startFrame; with startFrame 10 it plays on the eleventh matching frame, after
				/// which the count passes startFrame and the entry never plays again.
				/// </summary>
				public bool playSoundCheck (int phase)
				{
						bool ret = false;
						if(!isTrigger && !disabled && phase == activePhase && count <= startFrame){
								if(count == startFrame){
										ret = true;
								}
								count++;
						}
						return ret;
				}
				/// <summary>
				/// While trigger equals this entry's index, counts frames up to startFrame, plays,
				/// then resets the count so the entry can fire again.
				/// </summary>
				public bool playSoundTrigger (int trigger, int elementNumber)
				{
						bool ret = false;
						if (isTrigger && trigger == elementNumber) {
								if (count == startFrame) {
										ret = true;
										count = 0;
								} else {
										count++;
								}
						}
						return ret;
				}
		}

		
		/// <summary>
		/// Index of the trigger entry to play, set by GachaAnimationParam; it stays set until a
		/// sound plays.
		/// </summary>
		public int trigger = 0;
		public PLAY_SE_PARAM[] paramList;

		// Use this for initialization
		void Start ()
		{

		}
		
		// Update is called once per frame
		void Update ()
		{
				int phase = transform.parent.GetComponent<GachaAnimation> ().phase;
				for (int i = 0; i < paramList.Length; i++) {
						// Entries are structs called in place, so their counts persist. The
						// trigger check is skipped when the timed check plays, and clearing
						// trigger here stops later entries in the same frame from matching it.
						if (paramList [i].playSoundCheck (phase) || paramList [i].playSoundTrigger (trigger, i)) {
								playSE (paramList [i]);
								trigger = 0;
						}
				}
		}

		void playSE (PLAY_SE_PARAM seParam)
		{
				// Each enum value maps to a fixed SoundManager index.
				switch (seParam.secomKey) {
				case PLAY_SE_PARAM.SE_NAME.SECOM_0001d:
						SoundManager.Instance.PlaySE (0);
						break;
				case PLAY_SE_PARAM.SE_NAME.SECOM_0009:
						SoundManager.Instance.PlaySE (8);
						break;
				case PLAY_SE_PARAM.SE_NAME.SECOM_0012:
						SoundManager.Instance.PlaySE (51);
						break;
				case PLAY_SE_PARAM.SE_NAME.SECOM_0101:
						SoundManager.Instance.PlaySE (12);
						break;
				case PLAY_SE_PARAM.SE_NAME.SECOM_0106:
						SoundManager.Instance.PlaySE (17);
						break;
				case PLAY_SE_PARAM.SE_NAME.SECOM_0231:
						SoundManager.Instance.PlaySE (38);
						break;
				case PLAY_SE_PARAM.SE_NAME.SECOM_0242:
						SoundManager.Instance.PlaySE (41);
						break;
				case PLAY_SE_PARAM.SE_NAME.SECOM_0251:
						SoundManager.Instance.PlaySE (50);
						break;
				case PLAY_SE_PARAM.SE_NAME.SECOM_0253:
						SoundManager.Instance.PlaySE (54);
						break;
				case PLAY_SE_PARAM.SE_NAME.SECOM_0254:
						SoundManager.Instance.PlaySE (55);
						break;
				case PLAY_SE_PARAM.SE_NAME.SECOM_0255:
						SoundManager.Instance.PlaySE (56);
						break;
				case PLAY_SE_PARAM.SE_NAME.SECOM_0256:
						SoundManager.Instance.PlaySE (57);
						break;
				case PLAY_SE_PARAM.SE_NAME.SECOM_0257:
						SoundManager.Instance.PlaySE (58);
						break;
				}
		}
}
