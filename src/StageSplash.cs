/*
 * Drives the splash panel shown before a stage, which presents the player's leader and two sub
 * BPs, the helper BP and the active skills, then reveals a start button. Awake looks up every
 * child widget by hierarchy path and hides the sections by pushing Player and Helper to x 1000 and
 * collapsing the others to zero scale. Setup repeats that hiding and fills the widgets from
 * Common.userData, UserBp and Common.masterData, so it can be called again for a new stage.
 * SlideIn then animates the sections into view and enables the start button. The button press is
 * forwarded to the StageScene state machine, and the panel hides itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageSplash : MonoBehaviour
{
	/// <summary>
	/// Position in the list returned by BPUtility.GetBPSpriteList used for every portrait here, so
	/// each list must hold at least ten sprites.
	/// </summary>
	private const int BP_SPRITE_L_INDEX = 9;

	private StageScene scene;
	private GameObject startButton;

	private UILabel playerName;
	private UILabel playerBpLeaderName;
	private UILabel playerBpSub1Name;
	private UILabel playerBpSub2Name;
	private UILabel playerBpLeaderLevel;
	private UILabel playerBpSub1Level;
	private UILabel playerBpSub2Level;
	private UI2DSprite playerBpLeaderSprite;
	private UI2DSprite playerBpSub1Sprite;
	private UI2DSprite playerBpSub2Sprite;
	private UI2DSprite playerBpLeaderRarity;
	private UI2DSprite playerBpSub1Rarity;
	private UI2DSprite playerBpSub2Rarity;
	private UILabel helperText;
	private UILabel helperBpLeaderLevel;
	private UI2DSprite helperBpLeaderSprite;
	private UI2DSprite helperBpLeaderRarity;
	private UILabel skillText;

	/// <summary>
	/// Each of these holds the level badge currently shown for its slot, either the "maximum" or
	/// the "normal" variant, so Setup can hide it before choosing again. They start as null.
	/// </summary>
	private GameObject leaderLvObject;
	private GameObject sub1LvObject;
	private GameObject sub2LvObject;
	private GameObject helperLvObject;

	private GameObject frameObj;
	private GameObject playerObj;
	private GameObject helperObj;
	private GameObject skillObj;
	private GameObject summonBpObj;
	
	void Awake()
	{
		scene = SingletonMonoBehaviour<StageScene>.Instance;
		startButton = transform.FindChild("StartButton").gameObject;
		startButton.SetActive( false );
		playerName = transform.FindChild("Frame/Sprite_playername/Label_playername").GetComponent<UILabel>();
		helperText = transform.FindChild("Helper/Sprite_helpBP/Label_helptext").GetComponent<UILabel>();
		playerBpLeaderSprite = transform.FindChild("Player/Sprite_playerBP/Sprite2D_playerBP1").GetComponent<UI2DSprite>();
		playerBpSub1Sprite = transform.FindChild("Player/Sprite_playerBP/Sprite2D_playerBP2").GetComponent<UI2DSprite>();
		playerBpSub2Sprite = transform.FindChild("Player/Sprite_playerBP/Sprite2D_playerBP3").GetComponent<UI2DSprite>();
		playerBpLeaderRarity = transform.FindChild("Player/Sprite_playerBP/Sprite_rare1/Sprite_rare").GetComponent<UI2DSprite>();
		playerBpSub1Rarity = transform.FindChild("Player/Sprite_playerBP/Sprite_rare2/Sprite_rare").GetComponent<UI2DSprite>();
		playerBpSub2Rarity = transform.FindChild("Player/Sprite_playerBP/Sprite_rare3/Sprite_rare").GetComponent<UI2DSprite>();
		playerBpLeaderName = transform.FindChild("Player/Sprite_playerBP/Label_BPname1").GetComponent<UILabel>();
		playerBpSub1Name = transform.FindChild("Player/Sprite_playerBP/Label_BPname2").GetComponent<UILabel>();
		playerBpSub2Name = transform.FindChild("Player/Sprite_playerBP/Label_BPname3").GetComponent<UILabel>();
		helperBpLeaderSprite = transform.FindChild("Helper/Sprite_helpBP/Sprite2D_helpBP").GetComponent<UI2DSprite>();
		helperBpLeaderRarity = transform.FindChild("Helper/Sprite_helpBP/Sprite_rare4/Sprite_rare").GetComponent<UI2DSprite>();
		skillText = transform.FindChild("Skill/Sprite_activeskill list/Label_skilltext").GetComponent<UILabel>();
		leaderLvObject = sub1LvObject = sub2LvObject = helperLvObject = null;
		frameObj = transform.FindChild( "Frame" ).gameObject;
		playerObj = transform.FindChild( "Player" ).gameObject;
		helperObj = transform.FindChild( "Helper" ).gameObject;
		skillObj = transform.FindChild( "Skill" ).gameObject;
		summonBpObj = transform.FindChild( "SummonBP" ).gameObject;
		playerObj.transform.localPosition = new Vector3( 1000, 0, 0 );
		helperObj.transform.localPosition = new Vector3( 1000, 0, 0 );
		skillObj.transform.localScale = new Vector3( 0, 0, 1 );
		// The frame's full size is 361 in x and y, the target used in CoSlideIn, so zero x and y
		// hide it while z keeps 361.
		frameObj.transform.localScale = new Vector3( 0, 0, 361 );
		summonBpObj.transform.localScale = new Vector3( 0, 0, 1 );
	}
	
	/// <summary>
	/// Yields once per frame until Common exists and both user and master data report ready, then
	/// ends. Nothing else in this class waits on it.
	/// </summary>
	IEnumerator Start()
	{
		while ( Common.instance == null || !Common.userData.IsInitialized || !Common.masterData.IsSetData )
		{
			yield return 0;
		}
	}
	
	void Update()
	{
	}
	
	#region Public methods,
	public void Setup()
	{
		playerObj.transform.localPosition = new Vector3( 1000, 0, 0 );
		helperObj.transform.localPosition = new Vector3( 1000, 0, 0 );
		skillObj.transform.localScale = new Vector3( 0, 0, 1 );
		frameObj.transform.localScale = new Vector3( 0, 0, 361 );
		summonBpObj.transform.localScale = new Vector3( 0, 0, 1 );

		// 名前.
		string name = Common.userData.Name;
		// An empty user name gets a fixed label. Any other name gets the suffix appended.
		playerName.text = ( name == string.Empty ? "あなたのオバケ" : name + "さんのオバケ" );

		// プレイヤーBP.
		int bpGrade = UserBp.Leader.rank;
		// UserBp.Leader is read without a null check here, so Setup requires a leader to be set.
		IList<Sprite> list = BPUtility.GetBPSpriteList( UserBp.Leader.bpSetId );
		playerBpLeaderSprite.sprite2D = list[BP_SPRITE_L_INDEX];
		DataBpSet dataBpSet = Common.masterData.GetDataBpSet( UserBp.Leader.bpSetId );
		playerBpLeaderName.text = dataBpSet.name;
		// Hiding the previous badge first matters. Otherwise a level change between the normal and
		// maximum variants would leave both badges visible after a second Setup.
		if ( leaderLvObject != null ) {
			leaderLvObject.SetActive( false );
		}
		if ( UserBp.Leader.level == dataBpSet.maxLevel ) {
			leaderLvObject = transform.FindChild( "Player/Sprite_playerBP/Sprite_Lv_maximum1" ).gameObject;
		} else {
			leaderLvObject = transform.FindChild( "Player/Sprite_playerBP/Sprite_Lv_normal1" ).gameObject;
		}
		leaderLvObject.SetActive( true );
		// The label is fetched from whichever badge was just activated, because each badge variant
		// has its own Label_number child.
		playerBpLeaderLevel = leaderLvObject.transform.FindChild( "Label_number" ).GetComponent<UILabel>();
		playerBpLeaderLevel.text = UserBp.Leader.level.ToString();
		playerBpLeaderRarity.transform.parent.gameObject.SetActive( true );
		RaritySprites.Fill( playerBpLeaderRarity, dataBpSet.grade );
		
		if ( UserBp.Sub1 != null ) {
			list = BPUtility.GetBPSpriteList( UserBp.Sub1.bpSetId );
			playerBpSub1Sprite.sprite2D = list[BP_SPRITE_L_INDEX];
			dataBpSet = Common.masterData.GetDataBpSet( UserBp.Sub1.bpSetId );
			playerBpSub1Name.text = dataBpSet.name;
			playerBpSub1Sprite.gameObject.SetActive( true );
			playerBpSub1Name.gameObject.SetActive( true );
			transform.FindChild( "Player/Sprite_playerBP/Sprite_BPname_base2" ).gameObject.SetActive( true );
			if ( sub1LvObject != null ) {
				sub1LvObject.SetActive( false );
			}
			if ( UserBp.Sub1.level == dataBpSet.maxLevel ) {
				sub1LvObject = transform.FindChild( "Player/Sprite_playerBP/Sprite_Lv_maximum2" ).gameObject;
			} else {
				sub1LvObject = transform.FindChild( "Player/Sprite_playerBP/Sprite_Lv_normal2" ).gameObject;
			}
			sub1LvObject.SetActive( true );
			playerBpSub1Level = sub1LvObject.transform.FindChild( "Label_number" ).GetComponent<UILabel>();
			playerBpSub1Level.text = UserBp.Sub1.level.ToString();
			playerBpSub1Rarity.transform.parent.gameObject.SetActive( true );
			RaritySprites.Fill( playerBpSub1Rarity, dataBpSet.grade );
		} else {
			playerBpSub1Sprite.gameObject.SetActive( false );
			playerBpSub1Name.gameObject.SetActive( false );
			transform.FindChild( "Player/Sprite_playerBP/Sprite_BPname_base2" ).gameObject.SetActive( false );
		}

		if ( UserBp.Sub2 != null ) {
			list = BPUtility.GetBPSpriteList( UserBp.Sub2.bpSetId );
			playerBpSub2Sprite.sprite2D = list[BP_SPRITE_L_INDEX];
			dataBpSet = Common.masterData.GetDataBpSet( UserBp.Sub2.bpSetId );
			playerBpSub2Name.text = dataBpSet.name;
			playerBpSub2Sprite.gameObject.SetActive( true );
			playerBpSub2Name.gameObject.SetActive( true );
			transform.FindChild( "Player/Sprite_playerBP/Sprite_BPname_base3" ).gameObject.SetActive( true );
			if ( sub2LvObject != null ) {
				sub2LvObject.SetActive( false );
			}
			if ( UserBp.Sub2.level == dataBpSet.maxLevel ) {
				sub2LvObject = transform.FindChild( "Player/Sprite_playerBP/Sprite_Lv_maximum3" ).gameObject;
			} else {
				sub2LvObject = transform.FindChild( "Player/Sprite_playerBP/Sprite_Lv_normal3" ).gameObject;
			}
			sub2LvObject.SetActive( true );
			playerBpSub2Level = sub2LvObject.transform.FindChild( "Label_number" ).GetComponent<UILabel>();
			playerBpSub2Level.text = UserBp.Sub2.level.ToString();
			playerBpSub2Rarity.transform.parent.gameObject.SetActive( true );
			RaritySprites.Fill( playerBpSub2Rarity, dataBpSet.grade );
		} else {
			playerBpSub2Sprite.gameObject.SetActive( false );
			playerBpSub2Name.gameObject.SetActive( false );
			transform.FindChild( "Player/Sprite_playerBP/Sprite_BPname_base3" ).gameObject.SetActive( false );
		}

		// ヘルパーBP.
		int helpGrade = Common.userData.UserHelp.leaderBp.rank;
		// The helper's displayed rank is capped at the player's leader rank. For example, helper
		// rank 5 with leader rank 3 shows "ランク3". The rarity shown below still uses the helper
		// set's own grade.
		if ( helpGrade > bpGrade ) {
			helpGrade = bpGrade;
		}
		string helpName = Common.userData.UserHelp.name;
		DataBpSet dataHelpSet = Common.masterData.GetDataBpSet( Common.userData.UserHelp.bpSetId );
		helperText.text = helpName + "さんの\n" + dataHelpSet.name + "（ランク" + helpGrade + "）\nの攻撃力が追加されます";
		list = BPUtility.GetBPSpriteList( Common.userData.UserHelp.bpSetId );
		helperBpLeaderSprite.sprite2D = list[BP_SPRITE_L_INDEX];

		if ( helperLvObject != null ) {
			helperLvObject.SetActive( false );
		}
		if ( Common.userData.UserHelp.leaderBp.level == dataHelpSet.maxLevel ) {
			helperLvObject = transform.FindChild( "Helper/Sprite_helpBP/Sprite_Lv_maximum" ).gameObject;
		} else {
			helperLvObject = transform.FindChild( "Helper/Sprite_helpBP/Sprite_Lv_normal" ).gameObject;
		}
		helperLvObject.SetActive( true );

		helperBpLeaderLevel = helperLvObject.transform.FindChild( "Label_number" ).GetComponent<UILabel>();
		helperBpLeaderLevel.text = Common.userData.UserHelp.leaderBp.level.ToString();
		helperBpLeaderRarity.transform.parent.gameObject.SetActive( true );
		RaritySprites.Fill( helperBpLeaderRarity, dataHelpSet.grade );
		
		// アクティブスキル.
		List<string> skillList = new List<string>();
		if ( UserBp.Leader != null ) {
			DataBpSkill dataBpSkill = Common.masterData.GetDataBpSkill( UserBp.Leader.skillId );
			if ( dataBpSkill != null ) {
				string str = dataBpSkill.name + "  Lv" + UserBp.Leader.skillLevel;
				skillList.Add( str );
			}
		}
		if ( UserBp.Sub1 != null ) {
			DataBpSkill dataBpSkill = Common.masterData.GetDataBpSkill( UserBp.Sub1.skillId );
			if ( dataBpSkill != null ) {
				string str = dataBpSkill.name + "  Lv" + UserBp.Sub1.skillLevel;
				skillList.Add( str );
			}
		}
		if ( UserBp.Sub2 != null ) {
			DataBpSkill dataBpSkill = Common.masterData.GetDataBpSkill( UserBp.Sub2.skillId );
			if ( dataBpSkill != null ) {
				string str = dataBpSkill.name + "  Lv" + UserBp.Sub2.skillLevel;
				skillList.Add( str );
			}
		}
		skillText.text = string.Empty;
		// Every line, including the last, ends with a newline. An empty list leaves the text
		// empty.
		foreach ( var s in skillList ) {
			skillText.text += s + "\n";
		}
	}

	public void OnPressStartButton()
	{
		// A press while the state machine is in any other state is ignored, and the panel stays
		// visible.
		if ( scene.FSM.IsInState( Singleton.Instance<StageScene_Splash>() ) ) {
			var state = scene.FSM.CurrentState as StageScene_Splash;
			state.OnPressButton();
			gameObject.SetActive( false );
		}
	}

	public void SlideIn()
	{
		StartCoroutine( CoSlideIn() );
	}
	
	/// <summary>
	/// Timeline from the call: the frame and summon icon grow from 0.2 s to 0.5 s. Player slides
	/// from x 1000 to 0 starting at 0.45 s, Helper at 0.55 s, and Skill scales up from 0.65 s. At
	/// about 1.1 s the cursor tween is loaded and the start button appears, so it cannot be pressed
	/// before the reveal ends.
	/// </summary>
	private IEnumerator CoSlideIn()
	{
		iTween.ScaleTo( frameObj
					  , iTween.Hash( "time", 0.3f
									, "delay", 0.2f
									, "x", 361.0f
									, "y", 361.0f
									, "easetype", iTween.EaseType.easeInOutExpo
									)
		);
		iTween.ScaleTo( summonBpObj
					  , iTween.Hash( "time", 0.3f
									, "delay", 0.2f
									, "x", 1.0f
									, "y", 1.0f
									, "easetype", iTween.EaseType.easeInOutExpo
									)
		);
		yield return new WaitForSeconds(0.45f);
		// Only x is animated, and the panel comes back from the x 1000 offset set in Awake and
		// Setup.
		iTween.MoveTo( playerObj
					 , iTween.Hash( "time", 0.4f
									, "x", 0.0f
									)
		);
		yield return new WaitForSeconds(0.1f);
		iTween.MoveTo( helperObj
					 , iTween.Hash( "time", 0.4f
									, "x", 0.0f
									)
		);
		yield return new WaitForSeconds(0.1f);
		iTween.ScaleTo( skillObj
					  , iTween.Hash( "time", 0.4f
									, "x", 1.0f
									, "y", 1.0f
									, "easetype", iTween.EaseType.easeInOutExpo
									)
		);
		yield return new WaitForSeconds(0.45f);
		TweenLoader.Load( summonBpObj, "UITweens/ornd cursor" );
		startButton.SetActive( true );
	}

	public void SlideOut()
	{
	}
	#endregion
}
