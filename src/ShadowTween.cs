/*
 * Fades its object from alpha 0 to 1 over 0.4 seconds each time the object is enabled, using a
 * tween and a player built in Awake and joined by group 102.
 */
using UnityEngine;

public class ShadowTween : MonoBehaviour {
	
	private TweenAlpha ta0;
	private UIPlayTween player0;
	
	void Awake() {
		ta0 = gameObject.AddComponent<TweenAlpha>();
		player0 = gameObject.AddComponent<UIPlayTween>();
		
		ta0.from = 0f; ta0.to = 1f; ta0.duration = .4f;
		ta0.tweenGroup = 102;
		ta0.enabled = false;
		
		player0.tweenTarget = gameObject;
		player0.includeChildren = false;
		player0.tweenGroup = 102;
		player0.trigger = AnimationOrTween.Trigger.OnActivate;
		player0.resetOnPlay = true;
	}
	
	void OnEnable() {
		if (!!player0) player0.Play(true);
	}
}
