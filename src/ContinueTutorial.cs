/*
 * Shows a one-time guide over the continue dialog. Awake pairs the check with the step, and Start
 * launches the inherited runner. The step then overlays an image and a balloon on the dialog's Top
 * node while the No button is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// コンテニュー時のチュートリアルです。
/// </summary>
public class ContinueTutorial : UITutorial
{
	private void Awake()
	{
		checkList.Add(check_firstCont);
		guideline.Add(check_firstCont, firstCont);
	}

	// Use this for initialization
	private IEnumerator Start()
	{
		StartCoroutine(Run());
		yield break;
	}

	private IEnumerator firstCont()
	{
		UIPanel panel = addPanel();

		UITexture txt = NGUITools.AddChild<UITexture>(panel.gameObject);
		setTexture(txt
			, Resources.Load<Texture>("Sprites/Stage/Tutorial/cult_tutorial_20")
			, new Rect(0, 0.56f, 1, 0.44f)
			, new Vector2(0, 290));
		txt.depth = 20;

		Transform t = FindObjectOfType<ContinueModal>().transform.Find("Top");
		UIButton no = t.Find("Button_No").GetComponent<UIButton>();
		UIButton yes = t.Find("Button_Yes").GetComponent<UIButton>();

		UISprite bln = NGUITools.AddChild<UISprite>(t.gameObject);
		bln.atlas = t.Find("Sprite_Title").GetComponent<UISprite>().atlas;
		bln.spriteName = "Balloon_Free";
		bln.MakePixelPerfect();
		bln.transform.localPosition = new Vector3(239, -350);
		bln.depth = 3;

		// With No disabled, the dialog can only close through Yes. The step waits each frame until
		// Top is gone or inactive, and only then removes its panel.
		no.isEnabled = false;

		// constitute the end condition...
		while (t != null && t.gameObject.activeInHierarchy) yield return null;

		Destroy(panel.gameObject);
		yield break;
	}

	/// <summary>
	/// The step is chosen only while the user's continue count is still zero.
	/// </summary>
	private bool check_firstCont()
	{
		return Common.userData.ContinueCount == 0;
	}
}
