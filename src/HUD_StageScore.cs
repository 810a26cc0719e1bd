/*
 * Draws the stage score as up to ten digit and comma sprites, filled from the rightmost child,
 * number0, leftward. Score changes go through SetScore, which either redraws at once or runs a
 * one-second iTween value tween. That tween calls OnUpdateValueTo every step, and the callback
 * redraws only when the integer part changes.
 */
using UnityEngine;

public class HUD_StageScore : MonoBehaviour {
	private const int CHILD_COUNT = 10;
	private GameObject[] children;
	private SpriteRenderer[] spriteRenderers;
	private Sprite[] numberSprites;
	private Sprite commaSprite;
	private int oldValue;

	public int Score { get; private set; }

	void Awake() {
		Score = 0;
		oldValue = 0;
		children = new GameObject[CHILD_COUNT];
		spriteRenderers = new SpriteRenderer[CHILD_COUNT];
        
        for (int i = 0; i < CHILD_COUNT; i++) {
			children[i] = transform.FindChild("number" + i).gameObject;
			spriteRenderers[i] = children[i].GetComponent<SpriteRenderer>();
        }
	}

	void Start() {
		numberSprites = new Sprite[CHILD_COUNT];
		for (int i = 0; i < CHILD_COUNT; i++) {
			numberSprites[i] = HUD_Root.Instance.GetSprite("cult_HUDSCORENUMBER" + i);
		}
		commaSprite = HUD_Root.Instance.GetSprite("cult_HUDSCORENUMBER,");
		Format(Score);
	}

	void Update() {
	}

	void Format(int n) {
		string formattedString = n.ToString("#,##0");
		int numLength = formattedString.Length;
		int i = 0;
		while (i < numLength) {
			// Positions count from the right. For '12,345', i=0 puts '5' on number0 and i=2 puts
			// the comma on number2. Children beyond the string's length keep their previous
			// sprites.
			int characterLocation = numLength - 1 - i;
			if (formattedString[characterLocation] == ',') {
				spriteRenderers[i].sprite = commaSprite;
			} else {
				int value = formattedString[characterLocation] - '0';
				spriteRenderers[i].sprite = numberSprites[value];
			}
			i++;
		}
	}

	public void ClearFormat() {
		iTween.Stop(gameObject);
		for (int i = 0; i < CHILD_COUNT; i++) {
			spriteRenderers[i].sprite = null;
		}
	}

	public void AddScore(int n, bool noAnimation = false) {
		Score += n;
		SetScore(Score, noAnimation);
	}

	public void SetScore(int n, bool noAnimation = false) {
		// Any running value tween is stopped before a new one starts. The animation runs from the
		// previously set Score, not from the figure currently on screen.
		float oldScore = Score;
		Score = n;
		iTween[] components = GetComponents<iTween>();
		iTween[] array = components;
		for (int i = 0; i < array.Length; i++) {
			iTween tween = array[i];
			if (tween.type == "value") {
				iTween.StopByName(gameObject, "ValueTo");
			}
		}
		if (noAnimation)
			Format(n);
		else
			iTween.ValueTo(gameObject, iTween.Hash("time", 1f, "from", oldScore, "to", (float)n, "onupdate", "OnUpdateValueTo"));
	}

	private void OnUpdateValueTo(float value) {
		if (oldValue != (int)value) {
			Format((int)value);
			oldValue = (int)value;
		}
	}
}
