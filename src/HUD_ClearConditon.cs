/*
 * Shows one stage clear condition in the HUD and animates it as the remaining amount runs low.
 * Setup selects and activates the child named after the stage goal number and caches its number
 * text. Each Value assignment then reformats that text and, for Turn and Time conditions, picks a
 * looping iTween pulse by how low the value is. Awake captures the start pose that every tween
 * helper snaps back to, and FreezePosition pins that pose and suppresses the pulse until it is
 * released.
 */
using System.Collections.Generic;
using UnityEngine;

public class HUD_ClearConditon : MonoBehaviour {
	private ClearCondition.Type type;
	private GameObject conditionObj;
	private GameObject shitaObj;
	private GameObject iconOK;
	private Vector3 startPos;
	private Vector3 startScale;
	private Color startColor;
	private Color startTextColor;
	private bool freeze;
	private int value;
	private int oldValue;
	private TextMesh valueText;
	private DataStage dataStage;
	private StageScene scene;
	public DataStage DataStage {
		get {
			return dataStage;
		}
	}

	public ClearCondition.Type Type {
		get {
			return type;
		}
	}

	public int Goal { get; set; }

	public int Value {
		get {
			return value;
		}

		// Negative input is stored as zero. The previous value is kept so the Bp icon check and
		// the last branch below can tell whether the value rose or dropped.
		set {
			oldValue = this.value;
			this.value = value;
			if (this.value < 0)
				this.value = 0;
			FormatText();
			// This check runs before the freeze return, so the OK icon still appears while frozen.
			if (Type == ClearCondition.Type.Bp && oldValue > 0 && this.value == 0) {
				iconOK.SetActive(true);
				iTween.RotateFrom(iconOK, iTween.Hash("islocal", true, "time", .5f, "z", -10f, "looptype", iTween.LoopType.pingPong));
			}
			if (freeze)
				return;
			// Lower values pulse harder. Turn 5 gives TweenStrong and 10 gives TweenWeak. 15 stops
			// the tweens only if it rose from the previous value; otherwise whatever is already
			// running keeps going.
			if (Type == ClearCondition.Type.Turn) {
				if (this.value == 0)
					TweenResetPosition();
				else if (this.value <= 6)
					TweenStrong();
				else if (this.value <= 12)
					TweenWeak();
				else if (this.value > oldValue)
					TweenStop();
			} else if (Type == ClearCondition.Type.Time) {
				// Time values are tenths of a second, so 100 and 200 mean 10.0 and 20.0.
				if (this.value == 0)
					TweenResetPosition();
				else if (this.value <= 100)
					TweenStrong();
				else if (this.value <= 200)
					TweenWeak();
				else if (this.value > oldValue)
					TweenStop();
			}
		}
	}

	public int Value2 { get; set; }

	public bool IsClear { get; set; }

	void Awake() {
		scene = GameObject.Find("Scene").GetComponent<StageScene>();
		startPos = transform.position;
		startScale = transform.localScale;
		freeze = false;
		IsClear = false;
		shitaObj = transform.FindChild("shita").gameObject;
		iconOK = transform.FindChild("cond16/icon_ok").gameObject;
		iconOK.SetActive(false);
	}

	// Use this for initialization
	void Start() {
	}

	// Update is called once per frame
	void Update() {
	}

	public void Setup(DataStage dataStage) {
		this.dataStage = dataStage;
		// The goal is formatted with two digits, so goal 5 selects child 'cond05'. The same number
		// is cast to the condition type, so child names and enum values share one numbering.
		conditionObj = transform.FindChild("cond" + dataStage.goal.ToString("D2")).gameObject;
		conditionObj.SetActive(true);
		type = (ClearCondition.Type)dataStage.goal;
		valueText = conditionObj.transform.FindChild("number").GetComponent<TextMesh>();
		startTextColor = valueText.color;
	}

	public void Reset() {
		iTween.ColorTo(gameObject, Color.white, .3f);
		iTween.ColorTo(valueText.gameObject, startTextColor, .3f);
		if (shitaObj) iTween.ColorTo(shitaObj, Color.white, .3f);
		iconOK.SetActive(false);
	}

	public void FreezePosition(bool freeze) {
		this.freeze = freeze;
		if (freeze) {
			// わざわざ元に戻す
			iTween.Stop(gameObject);
			transform.localScale = startScale;
			transform.position = startPos;
		} else {
			// Valueを再設定すると、自動的にTweenがかかり元の値に戻される。不思議。
			Value = value;
		}
	}

	void FormatText() {
		if (valueText != null) {
			if (type == ClearCondition.Type.Ice || type == ClearCondition.Type.Bp) {
				// Ice and Bp show a count with a times sign and separators, e.g. 1200 as '×1,200'.
				// None leaves the text as it is.
				valueText.text = "×" + value.ToString("#,##0");
			} else if (type == ClearCondition.Type.None) {
			} else if (type == ClearCondition.Type.Time) {
				// A value of 125 tenths is shown as '12.5'.
				valueText.text = (value / 10).ToString() + "." + (value % 10).ToString();
			} else {
				valueText.text = value.ToString("#,##0");
			}
		}
	}

	void TweenResetPosition() {
		iTween.ScaleTo(gameObject, iTween.Hash("time", .3f, "scale", startScale));
		iTween.MoveTo(gameObject, iTween.Hash("time", .3f, "position", startPos));
		iTween.ColorTo(gameObject, Color.white, .3f);
		iTween.ColorTo(valueText.gameObject, startTextColor, .3f);
		if (shitaObj) iTween.ColorTo(shitaObj, Color.white, .3f);
	}

	void TweenStrong() {
		transform.localScale = startScale;
		transform.position = startPos;
		// The base pose is restored first so each pulse starts from it. The ping-pong then grows x
		// and y by 5% and tints the panel and text towards red.
		Vector3 scale = new Vector3(startScale.x * 1.05f, startScale.y * 1.05f, startScale.z);
		iTween.ScaleTo(gameObject, iTween.Hash("time", .3f, "scale", scale, "looptype", iTween.LoopType.pingPong));
		iTween.MoveTo(gameObject, iTween.Hash("time", .3f, "y", -2f, "looptype", iTween.LoopType.pingPong));
		iTween.ColorTo(gameObject, iTween.Hash("time", .3f, "g", 0.5f, "b", 0.5f, "looptype", iTween.LoopType.pingPong));
		valueText.color = startTextColor;
		iTween.ColorTo(valueText.gameObject, iTween.Hash("time", .3f, "g", 0.0f, "b", 0.0f, "looptype", iTween.LoopType.pingPong));
		if (shitaObj) iTween.ColorTo(shitaObj, iTween.Hash("time", .3f, "g", 0.5f, "b", 0.5f, "looptype", iTween.LoopType.pingPong));
	}

	void TweenWeak() {
		transform.localScale = startScale;
		transform.position = startPos;
		iTween.MoveTo(gameObject, iTween.Hash("time", .5f, "y", -2.05f, "looptype", iTween.LoopType.pingPong));
		iTween.ColorTo(gameObject, Color.white, .3f);
		valueText.color = startTextColor;
		iTween.ColorTo(valueText.gameObject, iTween.Hash("time", .5f, "g", 0.5f, "b", 0.5f, "looptype", iTween.LoopType.pingPong));
		if (shitaObj) iTween.ColorTo(shitaObj, Color.white, .3f);
	}

	void TweenStop() {
		// Unlike the other helpers, this also stops the number text's own tweens before restoring
		// its colour.
		iTween.Stop(gameObject);
		transform.localScale = startScale;
		transform.position = startPos;
		iTween.ColorTo(gameObject, Color.white, .3f);
		iTween.Stop(valueText.gameObject);
		valueText.color = startTextColor;
		if (shitaObj) iTween.ColorTo(shitaObj, Color.white, .3f);
	}

	public void SetBPSprite() {
		if (type == ClearCondition.Type.Bp) {
			int currentBpSetId = Common.userData.currentBpSetId;
			IList<Sprite> bPSpriteList = BPUtility.GetBPSpriteList(currentBpSetId);
			SpriteRenderer component = conditionObj.transform.FindChild("bp").GetComponent<SpriteRenderer>();
			// Value2 is used as an index into the current BP set's sprite list, so it must hold a
			// valid index before this is called.
			component.sprite = bPSpriteList[this.Value2];
		}
	}
}
