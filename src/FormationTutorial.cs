/*
 * Runs a scripted formation tutorial. Awake registers a check and the coroutine it guards. Start
 * waits until the shared data is loaded and then calls Run. The coroutine dims the screen with a
 * mask, steps through message panels and points a finger at targets. It waits for clicks on
 * specific colliders and replays presses and the submit button's click handlers on the player's
 * behalf. At the end it records completion in the user's tutorial id and flag.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

public class FormationTutorial : UITutorial
{
	void Awake()
	{
		// check_Formation decides whether formation runs: the check is added to the list and
		// mapped to its coroutine.
		checkList.Add(check_Formation);
		guideline.Add(check_Formation, formation);
	}

	IEnumerator Start()
	{
		// The loop checks once per frame until the common instance, the master data and the user
		// data are all ready.
		while (Common.instance == null || !Common.masterData.IsSetData || !Common.userData.IsInitialized)
			yield return 0;
	
		StartCoroutine(Run());
	}

	IEnumerator formation()
	{
		takeControl();

		// App transparent visualization setup.
		UIPanel panel = addPanel();
		UITexture mask = NGUITools.AddChild<UITexture>(panel.gameObject);
		mask.mainTexture = Resources.Load<Texture>("Sprites/Stage/Tutorial/cult_TTMASKMAKER18_2");
		mask.width = 640;
		mask.height = 1136;
		mask.alpha = 0.5f;

		#region youkaigaku_unlock
		// ...Display tutorial messages in sequence.
		Texture tt = Resources.Load<Texture>("Sprites/Stage/Tutorial/cult_tutorial_17");
		UITexture messageTexture = NGUITools.AddChild<UITexture>(panel.gameObject);

		// Each step passes a different rect of the same tutorial texture, so the texture shows one
		// message after another.
		setTexture(messageTexture, tt, new Rect(0.5f, 0.781f, 0.5f, 0.22f),
			new Vector2(0, -240));
		messageTexture.depth = 1;
		yield return StartCoroutine(waitForClick());
		setTexture(messageTexture, tt, new Rect(0.5f, 0.562f, 0.5f, 0.22f),
			new Vector2(0, -240));
		yield return StartCoroutine(waitForClick());
		setTexture(messageTexture, tt, new Rect(0.5f, 0.343f, 0.5f, 0.22f),
			new Vector2(0, -240));
		pointFinger(new Vector2(64f, 125f), new Vector2(32f, 62f));
		#endregion

		#region youkaigaku_unlock1
		BpSelect bpS = BpSelect.Inst();
		BoxCollider collider = bpS.transform.Find("Main/Startup/Sub1").GetComponent<BoxCollider>();
		Camera cam = NGUITools.FindInParents<Camera>(collider.gameObject);
		UICamera uiCam = cam.GetComponent<UICamera>();

		BpItem sub1 = collider.GetComponent<BpItem>();
		yield return StartCoroutine(waitForClick(cam, collider));

		// The press is replayed by swapping UICamera's current touch and camera for the tutorial's
		// own values, so handlers that read them see this press. The originals are put back
		// afterwards.
		UICamera.MouseOrTouch mot = new UICamera.MouseOrTouch()
		{
			pos = pos,
			totalDelta = Vector2.zero
		};
		UICamera.MouseOrTouch oriMot = UICamera.currentTouch;
		UICamera oriCam = UICamera.current;

		UICamera.currentTouch = mot;
		UICamera.current = uiCam;

		UIEventListener el = UIEventListener.Get(collider.gameObject);
		// A press followed by a release reaches the item's handlers as one tap.
		el.onPress(collider.gameObject, true);
		el.onPress(collider.gameObject, false);

		UICamera.currentTouch = oriMot;
		UICamera.current = oriCam;
		#endregion

		#region youkaigaku_unlock2
		mask.mainTexture = Resources.Load<Texture>("Sprites/Stage/Tutorial/cult_TTMASKMAKER18_3");
		mask.width = 790;

		setTexture(messageTexture, tt, new Rect(0.5f, 0.123f, 0.5f, 0.22f),
			new Vector2(0, 310));

		Transform clippingPanel = bpS.transform.Find("Main/ClippingPanel");
		List<Transform> bpList = new List<Transform>();
		foreach (Transform child in clippingPanel)
			bpList.Add(child);

		// The children are sorted into rows from top to bottom, with y values more than 1 apart
		// counting as different rows, and then from left to right. Items at (0,100), (50,100) and
		// (0,0) are ordered in that same way.
		bpList.Sort(delegate(Transform t1, Transform t2) {
			float diff = t2.localPosition.y - t1.localPosition.y;
			if (Mathf.Abs(diff) > 1)
				return Convert.ToInt32(diff);
			return Convert.ToInt32(t1.localPosition.x - t2.localPosition.x);
		});
		BpItem bpItem = bpList[2].GetComponent<BpItem>();

		// If the first sub slot can exchange with the third item, that item is the target.
		// Otherwise the second item is used, and the mask and finger are moved to it.
		if (sub1.canExchange(bpItem))
		{
			collider = bpList[2].GetComponent<BoxCollider>();
			mask.transform.localPosition = new Vector3(74, 0, 0);
			pointFinger(new Vector2(0, -208f), new Vector2(-32f, -271f));
		}
		else
		{
			collider = bpList[1].GetComponent<BoxCollider>();
			mask.transform.localPosition = new Vector3(-23, 0, 0);
			pointFinger(new Vector2(-97f, -208f), new Vector2(-129f, -271f));
		}

		yield return StartCoroutine(waitForClick(cam, collider));
		#endregion

		#region youkaigaku_unlock3
		mask.width = 640;
		mask.transform.localPosition = Vector3.zero;

		// The same touch object is used again, with its position refreshed, to tap the chosen
		// item.
		mot.pos = pos;
		oriMot = UICamera.currentTouch;
		oriCam = UICamera.current;

		UICamera.currentTouch = mot;
		UICamera.current = uiCam;

		el = UIEventListener.Get(collider.gameObject);
		el.onPress(collider.gameObject, true);
		el.onPress(collider.gameObject, false);

		UICamera.currentTouch = oriMot;
		UICamera.current = oriCam;
		#endregion

		#region youkaigaku_unlock4
		mask.mainTexture = Resources.Load<Texture>("Sprites/Stage/Tutorial/cult_TTMASKMAKER19_02");

		tt = Resources.Load<Texture>("Sprites/Stage/Tutorial/cult_tutorial_18");
		setTexture(messageTexture, tt, new Rect(0f, 0.78f, 0.5f, 0.22f),
			new Vector2(0, -240f));
		hideFinger(true);
		yield return StartCoroutine(waitForClick());

		mask.mainTexture = Resources.Load<Texture>("Sprites/Stage/Tutorial/cult_TTMASKMAKER18_4");
		setTexture(messageTexture, tt, new Rect(0, 0.562f, 0.5f, 0.22f),
			new Vector2(0, -240f));
		yield return StartCoroutine(waitForClick());

		mask.mainTexture = Resources.Load<Texture>("Sprites/Stage/Tutorial/cult_TTMASKMAKER18_5");
		setTexture(messageTexture, tt, new Rect(0, 0.343f, 0.5f, 0.22f),
			new Vector2(0, 220));
		hideFinger(false);
		pointFinger(new Vector2(124f, -433f), new Vector2(92f, -513f));

		collider = clippingPanel.parent.Find("Button_Submit").GetComponent<BoxCollider>();
		yield return StartCoroutine(waitForClick(cam, collider));

		// The submit click is replayed by running each of the button's onClick delegates while
		// UIButton.current is set to that button.
		GuiCameraLayerMaskManager.Retrieve();
		UIButton btn = collider.GetComponent<UIButton>();
		UIButton ori = UIButton.current;
		UIButton.current = btn;
		foreach (var ed in btn.onClick)
			ed.Execute();
		UIButton.current = ori;
		#endregion

		// The id is only raised, never lowered, to at least 6. Setting bit 1 of the flag together
		// with this makes check_Formation false afterwards.
		if (Common.userData.TutorialId < 6)
			Common.userData.TutorialId = 6;
		Common.userData.TutorialFlag |= 1;
		Destroy(panel.gameObject);
		busy = false;
	}

	bool check_Formation()
	{
		// The check is true when the tutorial id is exactly 5 or when bit 1 of the flag is still
		// clear.
		return Common.userData.TutorialId == 5
			|| (Common.userData.TutorialFlag & 1) == 0;
	}
}
