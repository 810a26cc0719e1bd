/*
 * Animates one sprite of the gacha reveal through a list of phase-keyed steps. Start picks sprite,
 * colour, skip and frame-animation variants using the parent GachaAnimation's
 * variableAnimationKey. Each frame ProcessStart runs the last step whose activePhase is at or
 * below the parent's phase, and shows the sprite only while that step is visible. A step counts
 * its own frames, drives position, alpha, scale, rotation, sprite-swap and frame-animation
 * sub-steps, and may advance the parent's phase when it finishes. While the parent's isSkip is
 * set, the sprite is forced to its skip look every frame.
 */
using UnityEngine;

public class GachaAnimationParam : MonoBehaviour
{
		public enum SPRITE_TYPE {
				UI2D = 0,
				UI = 1
		}
		/// <summary>
		/// UI2D drives a UI2DSprite; UI drives a UISprite by sprite name.
		/// </summary>
		public SPRITE_TYPE spriteType = SPRITE_TYPE.UI2D;
		public Sprite[] variableSpriteList;
		public Color[] variableColorList;
		public Sprite[] variableSkipSpriteList;
		public Color[] variableSkipColorList;
		public Sprite skipSprite;
		public Color skipColor;
		/// <summary>
		/// When true, skipping also stops the UI2DSpriteAnimation.
		/// </summary>
		public bool haveUiAnimation = false;

		/// <summary>
		/// Kept as a struct in paramList; its counters last between frames only because
		/// ProcessStart calls action on the array element itself, not on a copy.
		/// </summary>
		[System.Serializable]
		public struct TweenParam
		{
				public bool enabled;
				/// <summary>
				/// Finishing this step sets the parent's phase to this value plus one.
				/// </summary>
				public int activePhase;
				/// <summary>
				/// Frames to wait before counting starts. It is decremented in place, so the delay
				/// happens only once.
				/// </summary>
				public int startFrame;
				/// <summary>
				/// Frames the sprite stays hidden after the step is selected; it also counts down
				/// during the startFrame delay.
				/// </summary>
				public int viewTime;
				/// <summary>
				/// Index of a GachaAnimationSe entry to fire on the step's first counted frame; 0
				/// fires nothing.
				/// </summary>
				public int seTrigger;
				/// <summary>
				/// Counted frames after which finish runs; 0 or less means the step never finishes.
				/// </summary>
				public int durationSum;
				public bool changePhaseByFinish;
				public bool hiddenByFinish;
		
				/// <summary>
				/// Counted frames so far; sub-steps see it starting at 1.
				/// </summary>
				private int count;
				private bool initialized;
				private bool finished;
		
				[System.Serializable]
				public struct TweenParamPosition
				{
						private TweenPosition tw;
						public bool enabled;
						public float duration;
				
						public void initialize (GameObject go)
						{
								tw = go.GetComponent<TweenPosition> ();
								if (tw != null) {
										tw.enabled = false;
								}
						}
			
						/// <summary>
						/// Runs the tween while the count is below duration, or without limit when
						/// duration is 0 or less.
						/// </summary>
						public void action (GameObject go, int count)
						{
								if (!enabled) {
										return;
								}
								
								tw = go.GetComponent<TweenPosition> ();
								// With duration 30 the tween runs at counts 1 to 29 and is
								// switched off from count 30.
								if (duration <= 0 || duration > count) {
										tw.enabled = true;
								} else {
										tw.enabled = false;
								}
						}
				}
				public TweenParamPosition actionTweenPosition;

				[System.Serializable]
				public struct TweenParamAlpha
				{
						private TweenAlpha tw;
						public bool enabled;
						public float duration;
						public bool resetFirst;
			
						[System.Serializable]
						public struct ChangeAlpha
						{
								public int startCount;
								public int playStyle;
								public float fromAlpha;
								public float toAlpha;
								public bool reset;
								public bool setCurve;
								public AnimationCurve curveStatus;
						}
						public ChangeAlpha[] changeAlphaList;
			
						public void initialize (GameObject go)
						{
								tw = go.GetComponent<TweenAlpha> ();
								if (tw != null) {
										tw.enabled = false;
								}
								// resetFirst rewinds the tween once, at initialization.
								if (resetFirst) {
										tw.ResetToBeginning ();
								}
						}
			
						public void action (GameObject go, int count)
						{
								if (!enabled) {
										return;
								}
				
								tw = go.GetComponent<TweenAlpha> ();
								if (duration <= 0 || duration > count) {
										// Entries whose startCount equals the current count
										// reconfigure the tween on that exact frame; when several
										// match, each is applied in list order.
										if (changeAlphaList.Length > 0) {
												foreach (ChangeAlpha c in changeAlphaList) {
														if (c.startCount == count) {
																setParameter (c);
														}
												}
										}
										tw.enabled = true;
								} else {
										tw.enabled = false;
								}
						}
			
						public void setParameter (ChangeAlpha param)
						{
								// 0 plays once, 1 ping-pongs and 2 loops; any other value keeps
								// the current style.
								switch (param.playStyle) {
								case 0:
										tw.style = UITweener.Style.Once;
										break;
								case 1:
										tw.style = UITweener.Style.PingPong;
										break;
								case 2:
										tw.style = UITweener.Style.Loop;
										break;
								}
				
								tw.from = param.fromAlpha;
								tw.to = param.toAlpha;
								if (param.reset) {
										tw.ResetToBeginning ();
								}
								// Setting a curve always rewinds the tween so it starts from the
								// curve's beginning.
								if (param.setCurve) {
										tw.animationCurve = param.curveStatus;
										tw.ResetToBeginning ();
								}
						}
				}
				public TweenParamAlpha actionTweenAlpha;

				[System.Serializable]
				public struct TweenParamScale
				{
						private TweenScale tw;
						public bool enabled;
						public float duration;
						public void initialize (GameObject go)
						{
								tw = go.GetComponent<TweenScale> ();
								if (tw != null) {
										tw.enabled = false;
								}
						}
			
						public void action (GameObject go, int count)
						{
								if (!enabled) {
										return;
								}
								
								tw = go.GetComponent<TweenScale> ();
								if (duration <= 0 || duration > count) {
										tw.enabled = true;
								} else {
										tw.enabled = false;
								}
						}
				}
				public TweenParamScale actionTweenScale;

				[System.Serializable]
				public struct TweenParamRotation
				{
						private TweenRotation tw;
						public bool enabled;
						public float duration;
						public void initialize (GameObject go)
						{
								tw = go.GetComponent<TweenRotation> ();
								if (tw != null) {
										tw.enabled = false;
								}
						}
			
						public void action (GameObject go, int count)
						{
								if (!enabled) {
										return;
								}
								
								tw = go.GetComponent<TweenRotation> ();
								if (duration <= 0 || duration > count) {
										tw.enabled = true;
								} else {
										tw.enabled = false;
								}
						}
				}
				public TweenParamRotation actionTweenRotation;

				[System.Serializable]
				public struct UI2DChangeSprite
				{
						private UI2DSprite sp;
						private GachaAnimationParam gap;
						public bool enabled;
						public Sprite changeSprite;
						public bool changeColor;
						public Color colorValue;
						public int startFrame;
						public int[] activeVariableKeyList;
						private bool loaded;
		
						public void initialize (GameObject go)
						{
								sp = go.GetComponent<UI2DSprite> ();
								gap = go.GetComponent<GachaAnimationParam> ();
						}
			
						/// <summary>
						/// Swaps sprite and colour once, on the first counted frame at or after
						/// startFrame, if the parent's variant key is in activeVariableKeyList or
						/// that list is empty.
						/// </summary>
						public void action (GameObject go, int count)
						{
								if (!enabled) {
										return;
								}
				
								if (!loaded && count >= startFrame) {
										bool active = false;
										if (activeVariableKeyList.Length > 0) {
												foreach (int key in activeVariableKeyList) {
														if (key == gap.variableSpriteKey) {
																active = true;
																break;
														}
												}
										} else {
												active = true;
										}
										if (active) {
												if (changeSprite != null) {
														sp.sprite2D = changeSprite;
												}
												if (changeColor) {
														sp.color = colorValue;
												}
												sp.enabled = true;
										}
										// Set even when the key does not match, so the check runs
										// only once.
										loaded = true;
								}
						}
				}
				public UI2DChangeSprite actionUi2dChangeSprite;

				[System.Serializable]
				public struct UI2DAnimationParam
				{
						private UI2DSpriteAnimation anim;
						public bool enabled;
						public float duration;
						public int animationListKey;
						public int animationFrameRate;
						private Sprite[] spriteList;
						private bool loaded;
		
						public void initialize (GameObject go)
						{
								anim = go.GetComponent<UI2DSpriteAnimation> ();
								GachaAnimationParam gap = go.GetComponent<GachaAnimationParam> ();
								// initialize runs lazily from the first action in Update, after
								// Start has chosen variableAnimation, so this list matches the
								// chosen variant.
								if (gap.variableAnimation.animationList.Length > 0) {
										spriteList = gap.variableAnimation.animationList [animationListKey].spriteList;
								}
								if (anim != null) {
										anim.enabled = false;
								}
						}
			
						public void action (GameObject go, int count)
						{
								if (!enabled) {
										return;
								}
				
								// Once the count reaches a positive duration the animation stops;
								// before that, frames, rate and rewind are applied only on the
								// first call.
								if (duration > 0 && duration <= count) {
										anim.enabled = false;
								} else {
										if (!loaded) {
												if (spriteList.Length > 0) {
														anim.frames = spriteList;
														// Zero or less keeps the component's own frame rate.
														if (animationFrameRate > 0) {
																anim.framesPerSecond = animationFrameRate;
														}
														anim.ResetToBeginning ();
												}
												anim.enabled = true;
										}
										loaded = true;
								}
						}
				}
				public UI2DAnimationParam actionUi2dAnimation;

				public void action (GameObject go)
				{
						// Sub-steps are bound on the first call, even when the step is disabled.
						if (!initialized) {
								initialize (go);
						}
			
						if (!enabled) {
								return;
						}
			
						if (viewTime > 0) {
								viewTime--;
						}
			
						// While the step is delaying it returns early and count stays 0.
						if (startFrame > 0) {
								startFrame--;
								return;
						}
			
						if (durationSum > 0 && durationSum <= count) {
								finish (go);
								return;
						}
			
						if (count == 0 && seTrigger > 0) {
								GameObject seObj = GameObject.Find ("gachaSoundSetting");
								seObj.GetComponent<GachaAnimationSe> ().trigger = seTrigger;
						}
			
						// Count rises before the sub-steps run, so their first frame sees 1. With
						// startFrame 2, the first two calls only delay and the third raises count
						// to 1.
						count++;
						enabled = true;
						actionTweenPosition.action (go, count);
						actionTweenAlpha.action (go, count);
						actionTweenScale.action (go, count);
						actionTweenRotation.action (go, count);
						actionUi2dChangeSprite.action (go, count);
						actionUi2dAnimation.action (go, count);
				}
		
				public void initialize (GameObject go)
				{
						actionTweenPosition.initialize (go);
						actionTweenAlpha.initialize (go);
						actionTweenScale.initialize (go);
						actionTweenRotation.initialize (go);
						actionUi2dChangeSprite.initialize (go);
						actionUi2dAnimation.initialize (go);
			
						initialized = true;
				}
		
				public void finish (GameObject go)
				{
						// finish takes effect only once per step.
						if (finished) {
								return;
						}
						finished = true;
			
						if (changePhaseByFinish && !go.GetComponent<GachaAnimationParam> ().changePhaseDisable) {
								go.transform.parent.GetComponent<GachaAnimation> ().phase = activePhase + 1;
						}
						// Disabling the step hides the sprite in ProcessStart and makes later
						// action calls return early.
						if (hiddenByFinish) {
								enabled = false;
						}
				}
		}

		[System.Serializable]
		public struct AnimationList
		{
				[System.Serializable]
				public struct AnimationSpriteList
				{
						public Sprite[] spriteList;
				}
				public AnimationSpriteList[] animationList;
		}

		/// <summary>
		/// Set by the parent's rarityCheck; when true, finishing steps leave the parent's phase
		/// alone.
		/// </summary>
		public bool changePhaseDisable = false;
		public AnimationList[] variableAnimationList;
		public AnimationList variableAnimation;
		public TweenParam[] paramList;
		private int frame = 0;
		/// <summary>
		/// Copied from the parent in Start; it selects variants here and is read by
		/// UI2DChangeSprite.
		/// </summary>
		public  int variableSpriteKey = 0;
		
		// Use this for initialization
		void Awake ()
		{
		}
		
		void Start ()
		{
				// Relies on the parent's Awake having already set variableAnimationKey.
				variableSpriteKey = transform.parent.GetComponent<GachaAnimation> ().variableAnimationKey;
				// The main sprite and colour change only when the list has an entry for the key;
				// the skip sprite, skip colour and animation lists fall back to entry 0.
				if (variableSpriteList.Length > variableSpriteKey) {
						switch(spriteType) {
							case SPRITE_TYPE.UI2D:
							gameObject.GetComponent<UI2DSprite> ().sprite2D = variableSpriteList [variableSpriteKey];
							break;
							case SPRITE_TYPE.UI:
							gameObject.GetComponent<UISprite> ().spriteName = variableSpriteList [variableSpriteKey].name;
							break;
						}
				}
				if (variableColorList.Length > variableSpriteKey) {
						gameObject.GetComponent<UI2DSprite> ().color = variableColorList [variableSpriteKey];
				}
				if (variableSkipSpriteList.Length > 0) {
						if (variableSkipSpriteList.Length > variableSpriteKey) {
								skipSprite = variableSkipSpriteList [variableSpriteKey];
						} else {
								skipSprite = variableSkipSpriteList [0];
						}
				}
				if (variableSkipColorList.Length > 0) {
						if (variableSkipColorList.Length > variableSpriteKey) {
								skipColor = variableSkipColorList [variableSpriteKey];
						} else {
								skipColor = variableSkipColorList [0];
						}
				}
				if (variableAnimationList.Length > 0) {
						if (variableAnimationList.Length > variableSpriteKey) {
								variableAnimation = variableAnimationList [variableSpriteKey];
						} else {
								variableAnimation = variableAnimationList [0];
						}
						// Loads the chosen variant's first sprite list as the default frames.
						gameObject.GetComponent<UI2DSpriteAnimation> ().frames = variableAnimation.animationList [0].spriteList;
				}
		}
		
		// Update is called once per frame
		void Update ()
		{
				ProcessStart ();
				// Runs after ProcessStart each frame, so the skip look overrides any sprite change
				// made by a step.
				if (transform.parent.GetComponent<GachaAnimation> ().isSkip) {
						skipAnimation ();
				}
				frame++;
		}

		public void ProcessStart ()
		{
				// Before the first tap the sprite's visibility is left as the scene set it.
				if (transform.parent.GetComponent<GachaAnimation> ().phase <= 0) {
						return;
				}

				if (paramList.Length <= 0) {
						return;
				}
		
				int count = -1;
				// Keeps the last qualifying index in list order. With activePhases 1, 3, 5 and
				// phase 4, step 1 runs.
				for (int i=0; i<paramList.Length; i++) {
						if (transform.parent.GetComponent<GachaAnimation> ().phase >= paramList [i].activePhase) {
								count = i;
						}
				}
		
				bool enable = false;
				if (count >= 0) {
						paramList [count].action (gameObject);
						// The sprite stays hidden while viewTime is above zero, and after a
						// hiddenByFinish step ends.
						if (paramList[count].viewTime <= 0) {
								enable = paramList[count].enabled;
						}
				}
				switch(spriteType) {
					case SPRITE_TYPE.UI2D:
					gameObject.GetComponent<UI2DSprite> ().enabled = enable;
					break;
					case SPRITE_TYPE.UI:
					gameObject.GetComponent<UISprite> ().enabled = enable;
					break;
				}
		}

		public void skipAnimation ()
		{
				if (skipSprite != null) {
						switch(spriteType) {
							case SPRITE_TYPE.UI2D:
							gameObject.GetComponent<UI2DSprite> ().sprite2D = skipSprite;
							break;
							case SPRITE_TYPE.UI:
							gameObject.GetComponent<UISprite> ().spriteName = skipSprite.name;
							break;
						}
				}
				if (variableSkipColorList.Length > 0 ) {
						gameObject.GetComponent<UI2DSprite> ().color = skipColor;
				}

				if (haveUiAnimation) {
						gameObject.GetComponent<UI2DSpriteAnimation> ().enabled = false;
				}
		}
}
