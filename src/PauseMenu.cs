/*
 * Runs the pause button and its menu in the Game and stage-select scenes, with music and
 * sound-effect toggles, a self-destruct prompt and a give-up prompt. Awake finds the child objects
 * and wires button handlers for the current scene. Start picks the button sprites, places the
 * button and applies the saved sound settings once Common.instance exists. MainButton opens and
 * closes the menu, pushing it onto the GUI camera event layer stack on open and drawing that entry
 * out on close. When nothing else is hit, a click reaches OnClick, which toggles the menu and
 * replays the pause button's other handlers in LateUpdate.
 */
using UnityEngine;
using System;
using System.Collections;

public class PauseMenu:MonoBehaviour {
#region SerializeField
	private GameObject button;
	private UI2DSprite buttonSprite;
	private GameObject menuBase;
	private GameObject shadow;
	private Transform menu;
	private GameObject menuBackground;
	private GameObject buttonBGM;
	private GameObject bgmOff;
	private GameObject buttonSE;
	private GameObject seOff;
	private GameObject buttonExplode;
	private GameObject buttonExit;
	private GameObject subMenuExplode;
	private GameObject subMenuGiveup = null;
#endregion

	public bool bgmButtonEnabled = true;
	public bool seButtonEnabled = true;
	public bool explosionButtonEnabled = true;
	public bool exitButtonEnabled = true;

	private bool open = false;
	private bool onMotion = false;
	/// <summary>
	/// Set by OnClick so that LateUpdate runs the pause button's handlers once, later in the same
	/// frame.
	/// </summary>
	private bool lateUpdateFlag=false;
	private Sprite buttonSpriteClose;
	private Sprite buttonSpriteOpen;

	public bool IsOpen { get { return open; } }

	/// <summary>
	/// Holds the id that SetEventLayerMask returns when the menu opens, and MainButton passes it
	/// back to DrawOut on close, so opening and closing must alternate.
	/// </summary>
	private int eventLayerMaskStackId = -1;

	private void Awake()
	{
		// set serialized fields
		button = transform.FindChild("button01").gameObject;
		buttonSprite = button.GetComponent<UI2DSprite>();
		menuBase = button.transform.parent.FindChild("menubase").gameObject;
		shadow = transform.FindChild("black").gameObject;
		menu = transform.FindChild("menubase");
		menuBackground = menu.FindChild("base").gameObject;
		buttonBGM = menu.FindChild("ButtonBGM").gameObject;
		buttonSE = menu.FindChild("ButtonSE").gameObject;
		buttonExplode = menu.FindChild("ButtonExplode").gameObject;
		buttonExit = menu.FindChild("ButtonExit").gameObject;
		bgmOff = menu.FindChild("BGMOff").gameObject;
		seOff = menu.FindChild("SEOff").gameObject;
		subMenuExplode = transform.FindChild("SCN_AreYouJibaku").gameObject;
		subMenuGiveup = transform.FindChild("SCN_Giveup").gameObject;
		UIButton bgmButtonButton = buttonBGM.GetComponent<UIButton>();
		UIButton seButtonButton = buttonSE.GetComponent<UIButton>();
		UIButton explodeButtonButton = buttonExplode.GetComponent<UIButton>();
		UIButton exitButtonButton = buttonExit.GetComponent<UIButton>();

		bgmButtonButton.isEnabled = bgmButtonEnabled;
		seButtonButton.isEnabled = seButtonEnabled;
		explodeButtonButton.isEnabled = explosionButtonEnabled;
		exitButtonButton.isEnabled = exitButtonEnabled;

		bgmButtonButton.onClick.Add(new EventDelegate(ToggleMusic));
		seButtonButton.onClick.Add(new EventDelegate(ToggleSE));

		UIButton subMenuExplodeYesButton = subMenuExplode.transform.Find("Button_Yes").GetComponent<UIButton>();
		UIButton subMenuGiveupYesButton = subMenuGiveup.transform.Find("Button_Yes").GetComponent<UIButton>();
		subMenuExplodeYesButton.onClick.Add(new EventDelegate(CloseAll));
		// Give-up Yes runs MainButton before GiveupConfirm. SubMenu hid the panel but left open
		// true, so this call clears the flag and draws out the layer entry before the scene
		// change.
		subMenuGiveupYesButton.onClick.Add(new EventDelegate(MainButton));
		subMenuGiveupYesButton.onClick.Add(new EventDelegate(GiveupConfirm));

		// In the Game scene the pause button also calls the StageScene on the object named Scene.
		// In either stage-select scene it calls Pause. Other scenes add neither handler.
		if(Application.loadedLevelName=="Game"){
			StageScene scene=GameObject.Find("Scene").GetComponent<StageScene>();
			button.GetComponent<UIButton>().onClick.Add(new EventDelegate(scene,"OnPushPauseButton"));
			subMenuExplodeYesButton.onClick.Add(new EventDelegate(scene,"SelfDestruct"));
		} else if(Application.loadedLevelName=="StageSelect"||Application.loadedLevelName=="EventStageSelect"){
			UIButton but=button.GetComponent<UIButton>();
			but.onClick.Add(new EventDelegate(Pause));
		}
	}

	private System.Collections.IEnumerator Start()
	{
		// Sprites are taken from the sheet by name. If a name is missing, Array.IndexOf returns -1
		// and the indexing throws.
		Sprite[] pauseMenuSprites=Resources.LoadAll<Sprite>("Sprites/Stage/UI/cult_PAUSEBUTTON001");
		int len=pauseMenuSprites.Length;
		string[] names=new string[len];
		for(int i=0;i<len;i++)names[i]=pauseMenuSprites[i].name;
		buttonSpriteClose=pauseMenuSprites[Array.IndexOf(names,"cult_PAUSEBUTTON001_11")];
		buttonSpriteOpen=pauseMenuSprites[Array.IndexOf(names,"cult_PAUSEBUTTON001_10")];

		// display position when screen ratio changes
		UICamera.onScreenResize += OnScreenResize;
		OnScreenResize();

		while(Common.instance==null)yield return 0;
		// A stored value above zero means on: that channel is set to full volume, otherwise it is
		// muted, and the off-indicators show the result.
		bool playBGM=Common.instance.appData.PlayBGM>0?true:false;
		bool playSE=Common.instance.appData.PlaySE>0?true:false;
		SoundManager sm=FindObjectOfType<SoundManager>();
		if(sm==null)yield break;
		sm.volume.BGM=playBGM?1f:0f;
		sm.volume.SE=playSE?1f:0f;
		bgmOff.SetActive(!playBGM);
		seOff.SetActive(!playSE);
	}

	// display position when screen ratio changes
	private void OnScreenResize()
	{
		int w=Screen.width;
		int h=Screen.height;
		// This is the screen width in UI units for a height of 1136. For example, 1920x1080 gives
		// 1136*1920/1080 = 2019 with integer division, so the button goes to x = -1009, y = -576.
		int width=1136*w/h;

		TweenPosition tp=button.GetComponent<TweenPosition>();
		if(tp==null)tp=button.AddComponent<TweenPosition>();
		tp.from=button.transform.localPosition;
		tp.to=new Vector3(0-width/2,-576);
		// menuBase is shifted by the same offset as the button, so the menu keeps its place
		// relative to the button.
		Vector3 diffPosition=tp.to-tp.from;
		tp.duration=0;
		tp.PlayForward();

		tp=menuBase.GetComponent<TweenPosition>();
		if(tp==null)tp=menuBase.AddComponent<TweenPosition>();
		tp.from=menuBase.transform.localPosition;
		tp.to=menuBase.transform.localPosition+diffPosition;
		tp.duration=0;
		tp.PlayForward();
	}

	private void OnDestroy()
	{
		UICamera.onScreenResize -= OnScreenResize;
	}

	/// <summary>
	/// Does nothing in the Game scene. When set is true, an open menu is closed and the pause
	/// button is disabled unless Next is menuBase. When set is false, the button is enabled again
	/// only if Next is null.
	/// </summary>
	private void OnEventLayerChange(bool set)
	{
		if(Application.loadedLevelName=="Game")return;
		UIButton but=button.GetComponent<UIButton>();
		if(set){
			if(open)OnClick();
			if(GuiCameraLayerMaskManager.Next!=menuBase)but.isEnabled=false;
		} else if(GuiCameraLayerMaskManager.Next==null){
			but.isEnabled=true;
		}
	}

	private void OnClick()
	{
		// ignore while SelfDestruct or Giveup
		if(subMenuExplode.activeSelf||subMenuGiveup.activeSelf)return;
		// ignore fallThrough when opened
		UICamera.genericEventHandler=null;
		MainButton();
		lateUpdateFlag=true;
	}
	private void LateUpdate()
	{
		if(!lateUpdateFlag)return;
		UIButton but=button.GetComponent<UIButton>();
		UIButton.current=but;
		foreach(EventDelegate del in but.onClick){
			// UIButton.current points at the pause button so these handlers see it as the clicked
			// button. MainButton is skipped because OnClick already toggled the menu, and running
			// it again would undo that.
			if(del.methodName=="MainButton")continue;
			del.Execute();
		}
		UIButton.current=null;
		lateUpdateFlag=false;
	}

	// pause menu
	public void MainButton()
	{
		if(onMotion)return;
		Sprite spr=open?buttonSpriteClose:buttonSpriteOpen;
		buttonSprite.sprite2D=spr;
		shadow.SetActive(!open);
		menu.gameObject.SetActive(!open);
		// Closing draws out the entry pushed at the last opening. Opening pushes the menu and
		// makes this object the fall-through target for clicks that hit no widget.
		if(open)GuiCameraLayerMaskManager.DrawOut(eventLayerMaskStackId);
			else {
				eventLayerMaskStackId=GuiCameraLayerMaskManager.SetEventLayerMask(menu.gameObject);
				UICamera.fallThrough=gameObject;
			}
		open=!open;
	}

	// close all sub menu
	public void CloseAll()
	{
		if(subMenuExplode.activeSelf){
			button.SetActive(true);
			subMenuExplode.SetActive(false);
		}
		if(subMenuGiveup){
			button.SetActive(true);
			subMenuGiveup.SetActive(false);
		}
		// close pause menu
		if(open)MainButton();
	}

	public void Pause(){
		StageSelect_Popup popup=FindObjectOfType<StageSelect_Popup>();
		Map map=FindObjectOfType<Map>();
		if(popup!=null&&popup.IsActive)popup.IsActive=false;
		map.ToggleEvent();
	}

	public void ToggleMusic()
	{
		SoundManager sm=FindObjectOfType<SoundManager>();
		if(sm==null)return;
		if(sm.volume.BGM!=0)sm.volume.BGM=0;
			else sm.volume.BGM=0.8f;
		bgmOff.SetActive(!bgmOff.activeInHierarchy);
		// The saved flag is read from the indicator after the toggle: a shown indicator means off
		// and is stored as 0.
		Common.instance.appData.PlayBGM=bgmOff.activeInHierarchy?0:1;
		Common.instance.SaveAppData();
	}

	public void ToggleSE()
	{
		SoundManager sm=FindObjectOfType<SoundManager>();
		if(sm==null)return;
		if(sm.volume.SE!=0)sm.volume.SE=sm.volume.Voice=0;
			else sm.volume.SE=sm.volume.Voice=1f;
		seOff.SetActive(!seOff.activeInHierarchy);
		Common.instance.appData.PlaySE=seOff.activeInHierarchy?0:1;
		Common.instance.SaveAppData();
	}

	// sub menu
	public void SubMenu(bool show)
	{
		menu.gameObject.SetActive(!show);
		button.SetActive(!show);
	}

	public void Explode()
	{
		bool flag=!subMenuExplode.activeSelf;
		SubMenu(flag);
		subMenuExplode.SetActive(flag);
	}

	public void Giveup()
	{
		string scene=Application.loadedLevelName;
		if(scene=="Game"){
			bool flag=!subMenuGiveup.activeSelf;
			SubMenu(flag);
			subMenuGiveup.SetActive(flag);
		} else {
			GuiCameraLayerMaskManager.Dump();
			Common.instance.sceneChanger.start("MyPage",true);
		}
	}

	public void GiveupConfirm()
	{
		if(Application.loadedLevelName!="Game")return;
		StageScene scene=GameObject.Find("Scene").GetComponent<StageScene>();
		scene.FSM.ChangeState(Singleton.Instance<StageScene_Idle>());
		GuiCameraLayerMaskManager.Dump();
		// A shared EventFlag is removed so it applies once. The event-stage route is then tried
		// instead of StageSelect.
		bool eventFlag=Common.instance.getShared<bool>("EventFlag");
		if(eventFlag){
			Common.instance.removeShared("EventFlag");
			EventStageTunnel.TryGoBackToEventStage(gameObject);
		} else {
			Common.instance.sceneChanger.start("StageSelect",true);
		}
		// The give-up is logged after the scene change starts. Defeated enemies are total minus
		// remaining, so 12 total with 5 left logs 7.
		GamePlayLog.WriteHistoryPlay(scene.CurrentStage,GamePlayLog.PlayStatus.GiveUp,scene.TurnMax,scene.EnemyTotalCount-scene.EnemyLeftCount,scene.EnemyLeftCount,scene.Result.totalscore,Common.userData.currentBpSetId,Common.userData.UserHelp.bpSetId,scene.StageClearCondition.Value,scene.StageEntityList);
	}
}
