/*
 * Plays the gacha reveal of one item. setBp looks up the item, fills the sprites and info window
 * and caches the child objects. animationStart then lets Update step a frame counter that shows
 * and hides those objects and sets sound triggers at fixed counts. Afterwards, limitUnlock and
 * skillUpView can swap the display for a dialog, and closing it calls the parent GachaAnimation's
 * continueButton. setBp has to run before animationStart, since both animationStart and
 * animationRun use what it sets.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GachaBpAnimation : MonoBehaviour {
	private const int FRAME_OBATAMA = 1;
	private const int FRAME_WHITE = 40;
	private const int FRAME_HALO_MINI = 40;
	private const int FRAME_SMOKE = 45;
	private const int FRAME_HALO = 50;
	private const int FRAME_BP = 55;
	private const int FRAME_RARE_TEXT = 60;
	private const int FRAME_NEW_TEXT = 70;
	private const int FRAME_OBAKE_WINDOW = 90;
	private const int FRAME_OBATAMA_FINISH = 45;
	private const int FRAME_WHITE_FINISH = 45;
	private const int FRAME_SMOKE_FINISH = 65;

	/// <summary>
	/// Both lists are indexed by grade - 1. A grade beyond the end of obatamaSpriteList uses its
	/// last sprite.
	/// </summary>
	public Sprite[] raritySpriteList;
	public Sprite[] obatamaSpriteList;
	
	private UserGachaResult gachaResult = null;
	private UserBp ubp = null;
	
	private bool updateBpFlag = false;
	private int frameBp;
	private int frameRareText;
	private int frameNewText;
	private int frameObatama;
	private int frameSmoke;
	private int frameHalo;
	private int frameHaloMini;
	private int frameWhite;
	private int frameObakeWindow;
	
	private bool startFlag = false;
	/// <summary>
	/// Counts Update calls since animationStart, so every timing is in frames, not seconds.
	/// </summary>
	private int count = 0;
	
	private GachaAnimationSe gachaAnimationSe = null;
	private bool assignFlag = false;
	
	private GameObject obatama;
	private GameObject white;
	private GameObject haloMini;
	private GameObject smoke;
	private GameObject halo;
	private GameObject bp;
	private GameObject rareText;
	private GameObject newText;
	private GameObject obakeWindow;
	private GameObject resultUnlock;
	private GameObject resultSkillUp;
	
	void Start () {
		frameObatama = FRAME_OBATAMA;
		frameWhite = FRAME_WHITE;
		frameHaloMini = FRAME_HALO_MINI;
		frameSmoke = FRAME_SMOKE;
		frameHalo = FRAME_HALO;
		frameBp = FRAME_BP;
		frameRareText = FRAME_RARE_TEXT;
		frameNewText = FRAME_NEW_TEXT;
		frameObakeWindow = FRAME_OBAKE_WINDOW;
		gachaAnimationSe = GameObject.Find("gachaSoundSetting").GetComponent<GachaAnimationSe>();
	}
	
	void
	Update () {
		if(startFlag){
			animationRun();
		}
	}
	
	public void
	setBp(UserGachaResult setGachaResult) {
		this.gachaResult = setGachaResult;
		// Uses the player's owned entry when there is one; otherwise builds a new UserBp from the
		// set id.
		this.ubp = (Common.userData.UserBpList as List<UserBp>).Find(s => s.bpSetId == this.gachaResult.bpSetId);
		if (this.ubp == null) {
			this.ubp = UserBp.FromSetId(this.gachaResult.bpSetId);
		}
		var spList = BPUtility.GetBPSpriteList(this.gachaResult.bpSetId);
		bp = transform.FindChild("bp".ToString()).gameObject;
		bp.GetComponent<UI2DSprite>().sprite2D = spList[9];
		loadRarityAndObatamaSprite();
		loadObakeWindow();  
		newText = transform.FindChild("bp_Newobakeget").gameObject;
		halo = transform.FindChild("bp_halo_big").gameObject;
		haloMini = transform.FindChild("bp_halo_mini").gameObject;
		smoke = transform.FindChild("bp_smokeanim").gameObject;
		white = transform.FindChild("bp_white").gameObject;
	}
	
	public void
	loadRarityAndObatamaSprite () {
		rareText = transform.FindChild("bp_Rarity").gameObject;
		rareText.GetComponent<UI2DSprite>().sprite2D = raritySpriteList[ubp.data.grade - 1];
		obatama = transform.FindChild("bp_Obatama").gameObject;
		var index = ubp.data.grade - 1;
		index = index >= obatamaSpriteList.Length ? obatamaSpriteList.Length - 1 : index;
		obatama.GetComponent<UI2DSprite>().sprite2D = obatamaSpriteList[index];
	}
	
	public void
	loadObakeWindow () {
		obakeWindow = transform.FindChild("obake_window").gameObject;
		var labelName = obakeWindow.transform.FindChild("Label_Name").gameObject;
		var labelIntro = obakeWindow.transform.FindChild("Label_Intro").gameObject;
		var labelSale = obakeWindow.transform.FindChild("Label_Sale").gameObject;
		labelName.GetComponent<UILabel>().text = ubp.data.name;
		if (!gachaResult.autoSellFlag) {
			labelIntro.SetActive(true);
			labelSale.SetActive(false);
			// Literal backslash-n pairs in the comment become line breaks. An auto-sold result
			// shows the sale label instead, with _PARAM_ replaced by the price.
			labelIntro.GetComponent<UILabel>().text = ubp.data.comment.Replace("\\n", "\n");
		}
		else {
			labelIntro.SetActive(false);
			labelSale.SetActive(true);
			labelSale.GetComponent<UILabel>().text = labelSale.GetComponent<UILabel>().text.Replace("_PARAM_", gachaResult.price.ToString());
		}
	}
	
	public void
	animationStart () {
		startFlag = true;
		// assignFlag makes the bonus assignment happen once, even if animationStart is called
		// again.
		if(!assignFlag){
			Debug.Log("<color=white>this.gachaResult.bpSetId = "+this.gachaResult.bpSetId+"</color>");
			var bonus = (Bonus.New((int)Bonus.BonusType.BpBonus, this.gachaResult.bpSetId, 1) as BpBonus);
			bonus.AutoFetch = false;
			bonus.Assign();
			this.assignFlag = true;
		}
	}

	public void closeObakeWindow(){	//おばけウィンドウの表示を消す
		obakeWindow.SetActive(false);
	}
	
	//ガチャ演出終了後の表示を消す
	public void cleanUpToResultSet(){
		rareText.SetActive(false);
		newText.SetActive(false);
		obakeWindow.SetActive(false);
		halo.SetActive(false);
		bp.SetActive(false);
	}
	
	//ハロー等を表示し直す
	public void redisplayResultSet(){
		halo.SetActive(true);
		bp.SetActive(true);
		rareText.SetActive(true);
	}


	//解放画面への移行
	public void limitUnlock() {
		if (gachaResult.unLockFlag) {
			cleanUpToResultSet();
			// ubp is looked up again in the owned list, so the dialog gets the list entry rather
			// than the one cached by setBp.
			this.ubp = (Common.userData.UserBpList as List<UserBp>).Find(s => s.bpSetId == this.ubp.bpSetId);
			var ru = RankUnlock.Open(this.ubp, true);
			ru.Show();
			ru.Act = () => {
				//表示の終了処理
				transform.parent.GetComponent<GachaAnimation>().continueButton();
			};
		}
	}


	// スキルアップ画面への移行
	public void skillUpView() {
		if (gachaResult.addSkillLevelFlag) {
			// 表示物を消す
			cleanUpToResultSet();
			this.ubp = (Common.userData.UserBpList as List<UserBp>).Find(s => s.bpSetId == this.ubp.bpSetId);
			var slu = SkillLevelUp.Open(this.ubp);
			slu.Show();
			slu.Act = () => {
				//表示の終了処理
				transform.parent.GetComponent<GachaAnimation>().continueButton();
			};
		}
	}
	
	
	private void
	animationRun() {
		// Each element appears when count equals its start frame, and elements with a finish
		// constant hide at that frame: obatama from 1 to 45, smoke from 45 to 65. At 45, obatama
		// and white hide while smoke appears. The trigger values are handed to GachaAnimationSe.
		if(this.frameObatama == this.count){//おばたま表示
			gachaAnimationSe.trigger = 10;
			this.obatama.SetActive(true);
		}else if(count == FRAME_OBATAMA_FINISH){
			this.obatama.SetActive(false);
		}
		
		if(this.frameWhite == this.count){//白画像表示
			this.white.SetActive(true);
		}else if(count == FRAME_WHITE_FINISH){
			this.white.SetActive(false);
		}
		
		if(this.frameHaloMini == this.count){//ハローアニメ
			gachaAnimationSe.trigger = 11;
			this.haloMini.SetActive(true);
		}
		
		if(this.frameSmoke == this.count){//スモークアニメ
			gachaAnimationSe.trigger = 12;
			this.smoke.SetActive(true);
		}else if(count == FRAME_SMOKE_FINISH){
			this.smoke.SetActive(false);
		}
		
		if(this.frameHalo == this.count){//ハローアニメ
			gachaAnimationSe.trigger = 13;
			this.halo.SetActive(true);
		}
		
		if(this.frameBp == this.count){//BP画像表示
			this.bp.SetActive(true);
		}
		
		if(this.frameRareText == this.count){//レア度画像表示
			this.rareText.SetActive(true);
		}
		
		// The New text appears only when newGetFlag is set.
		if(this.frameNewText == this.count && this.gachaResult.newGetFlag){//Newテキスト画像表示
			this.newText.SetActive(true);
		}
		
		if(this.frameObakeWindow == this.count){//おばけウィンドウ表示
			this.obakeWindow.SetActive(true);
		}	
		// count keeps rising after the last event at 90, so no element fires again.
		this.count++;
	}
}
