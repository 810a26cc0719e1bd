/*
 * Opens the gacha on click, and disables itself and freezes its tween at the end whenever an event
 * mask is set or Next is non-null.
 */
using UnityEngine;

public class GachaButton : MonoBehaviour
{
	UIButton button;
	UITweener tween;

	void Awake()
	{
		button = GetComponent<UIButton> ();
		tween = GetComponent<UITweener> ();

		if (button == null || tween == null)
			Destroy(gameObject);
	}

	void OnClick()
	{
		Gacha.Inst ().Show ();
	}

	void OnEventLayerChange(bool set)
	{
		bool b = !set && GuiCameraLayerMaskManager.Next == null;
		if (!b)
			tween.Sample (1f, false);
		tween.enabled = b;
		button.isEnabled = b;
	}
}
