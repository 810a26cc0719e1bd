// Stand-in for NGUI's UIPlayTween (outside library): plays the target's tweens of one tween group.
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup;
	public bool includeChildren;
	public bool resetOnPlay;
	public AnimationOrTween.Trigger trigger;

	/// <summary>
	/// Plays each tween of the group on the target (and its children, if includeChildren) in the
	/// direction, from its start when resetOnPlay.
	/// </summary>
	public void Play(bool forward)
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>(true) : go.GetComponents<UITweener>();
		foreach (UITweener tw in tweens)
		{
			if (tw.tweenGroup != tweenGroup) continue;
			if (resetOnPlay)
			{
				tw.Play(forward);
				tw.ResetToBeginning();
			}
			tw.Play(forward);
		}
	}
}
