/*
 * Shows a pop-up for an acquired item on the GUI-on-top camera. A derived class calls instantiate
 * with its prefab path. Setup then fills in the picture, grade stars, rarity badge and name, and
 * Show plays a sound and pushes an event layer mask. Pressing OK calls Next, which pops that mask,
 * runs Act and destroys the pop-up, so Show has to come before Next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class AcquiryCutIn : MonoBehaviour {
	protected const string starPrefabPath = "Prefabs/Stage/UI/Result_DropStar";
	/// <summary>
	/// Setup indexes both seven-entry tables by the item's grade, so a grade outside 0 to 6 throws.
	/// </summary>
	protected static int[] starOri;
	protected static int[] rarityPos;
	public Action Act = null;
	private int eventLayerMaskStackId = -1;

	static AcquiryCutIn() {
		starOri = new int[] { 0, -85, -75, -35, -37, -17, 4 };
		rarityPos = new int[] { 0, 11, 29, 44, 67, 85, 105 };
	}
	
	protected static
	AcquiryCutIn instantiate(string prefabPath) {
		GameObject prefab = Resources.Load<GameObject>(prefabPath);
		if (prefab == null)
			return null;
		Camera cam = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("GuiOnTop"));
		if (cam == null)
			return null;
		GameObject obj = NGUITools.AddChild(cam.gameObject, prefab);
		NGUITools.SetLayer(obj, LayerMask.NameToLayer("GuiOnTop"));
		return obj.GetComponent<AcquiryCutIn>();
	}

	public void Setup(UserBp userBp) {
		DataBpSet sbp = userBp.data;
		Transform t = transform;
		UI2DSprite sprite = t.Find("Sprite2D_BP").GetComponent<UI2DSprite>();
		sprite.sprite2D = Array.Find(Resources.LoadAll<Sprite>(UniversalConstants.GetBpTexturePath(userBp.bpSetId)), s => s.name == userBp.rank.ToString());
		LinearSpawner spawner = t.Find("Stars").GetComponent<LinearSpawner>();
		GameObject prefab = Resources.Load<GameObject>(starPrefabPath);
		Vector3 v = new Vector3(AcquiryCutIn.starOri[sbp.grade], spawner.ori.y);
		spawner.ori = v;
		spawner.Spawn(prefab, sbp.grade);
		UI2DSprite rarity = t.Find("Sprite2D_Rarity").GetComponent<UI2DSprite>();
		v = new Vector3(rarityPos[sbp.grade], rarity.transform.localPosition.y);
		RaritySprites.Fill(rarity, sbp.grade);
		rarity.transform.localPosition = v;
		UILabel label = t.Find("Label_Name").GetComponent<UILabel>();
		label.text = sbp.name;
		UIButton button = t.Find("Button_OK").GetComponent<UIButton>();
		button.onClick.Add(new EventDelegate(this.Next));
	}

	public void Show() {
		StartCoroutine(show());
	}

	protected IEnumerator
	show() {
		SoundManager.Instance.PlaySE_GETBP();
		eventLayerMaskStackId = GuiCameraLayerMaskManager.SetEventLayerMask(gameObject);
		yield break;
	}

	public void Next() {
		GuiCameraLayerMaskManager.DrawOut(eventLayerMaskStackId);
		if (Act != null)
			Act.Invoke();
		Destroy(gameObject);
	}
}
