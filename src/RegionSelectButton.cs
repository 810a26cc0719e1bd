/*
 * Button that leaves for the RegionSelect scene. Start relies on NationalMapSentinel having
 * already set its flags in Awake. When the Unlock flag is missing, Disguise shows the lock sprite,
 * and a click then only plays a sound and opens NationalMapLocked.
 */
using UnityEngine;

public class RegionSelectButton : MonoBehaviour {
	private Camera cam;
	private UIButton button;
	private bool unlock = true;

	private void Awake () {
		// The camera is the one drawing the "Map" layer; its orthographic size decides how the
		// scene is left.
		cam = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Map"));
		button = gameObject.GetComponent<UIButton>();
	}
	private void Start() {
		if((NationalMapSentinel.Inst.UnlockState & NationalMapSentinel.State.Unlock) == NationalMapSentinel.State.Blank) {
			Disguise();
		}
	}
	private void OnClick() {
		if(unlock == true) {
			Common.instance.appData.IsMutant = false;
			Common.instance.SaveAppData();
			SoundManager.Instance.PlaySE_YES();
			// At the default size of 1, the camera is zoomed along a curve (1 at time 0, 1.0309278
			// at 0.2, 1.1111112 at 0.6) and the scene changes when SatelliteCam calls back. At any
			// other size the scene changes at once.
			if(cam.orthographicSize == 1f) {
				AnimationCurve ac = new AnimationCurve(
					new Keyframe(0f, 1f),
					new Keyframe(0.2f, 1.0309278f),
					new Keyframe(0.6f, 1.1111112f)
				);
				ac.SmoothTangents(1, 0f);
				SatelliteCam.Add(cam, ac, () => {
					Common.instance.sceneChanger.start("RegionSelect", true);
				});
				CamMask.Add(CamMask.Direction.Out, 0.2f, 0.4f, false, true);
			}else{
				Common.instance.sceneChanger.start("RegionSelect", true);
			}
		}else{
			SoundManager.Instance.PlaySE((int)SE.SE015);
			NationalMapLocked.Open();
		}

	}
	private void OnEventLayerChange(bool set) {
		// The button can be pressed only when no event layer is set and GuiCameraLayerMaskManager
		// has no Next.
		button.isEnabled = !set && (GuiCameraLayerMaskManager.Next == null);
	}
	public void Disguise() {
		button.normalSprite = button.hoverSprite = button.pressedSprite = "AreaSelect_lock";
		UISprite sprite = gameObject.GetComponent<UISprite>();
		sprite.spriteName = "AreaSelect_lock";
		sprite.MakePixelPerfect();
		// Clearing unlock sends later clicks to the locked branch.
		unlock = false;
	}
}
