/*
 * Map button that opens the paid roulette. A click disables the button, its tween and its
 * particles. They are re-enabled by handleError after a failure or by Liberate when the roulette
 * closes. rise and Liberate each toggle the map event, and rise also spawns.
 */
using UnityEngine;

public class RouletteAkasaTrigger : RouletteAkasaTriggerBase {
	private UIButton btn;
	private UITweener tween;
	private GameObject particles;
	private Map map;

	private void Awake() {
		base.Awake();
		btn = gameObject.GetComponent<UIButton>();
		tween = gameObject.GetComponent<UITweener>();
		particles = transform.Find("Particles").gameObject;
		map = FindObjectOfType<Map>();
	}
	private void OnClick() {
		base.OnClick();
		SoundManager.Instance.PlaySE_YES();
		toggleButton(false);
	}
	protected override void handleError() {
		toggleButton(true);
	}
	protected override void rise() {
		map.ToggleEvent();
		Spawn();
	}
	private void OnEventLayerChange(bool set) {
		// Enabled only when no event layer is set and GuiCameraLayerMaskManager has no Next, so
		// the button stays inert under other windows.
		toggleButton(!set && (GuiCameraLayerMaskManager.Next == null));
	}
	public override void Liberate() {
		toggleButton(true);
		map.ToggleEvent();
	}
	private void toggleButton(bool activate) {
		btn.isEnabled = activate;
		tween.enabled = activate;
		particles.SetActive(activate);
	}
}
