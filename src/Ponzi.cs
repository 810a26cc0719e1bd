/*
 * Drives the friend-invitation UI, a cluster of windows: the invite top window, the bonus popup,
 * the share tools, the contacts warning, code entry, the adoption bonus and the bond window. Awake
 * wires their buttons, and each handler hands control on by hiding one window and showing the
 * next. Show may first run PonziBonusChecker and the bonus popup loop before checkTail opens the
 * top window. Entering a code runs codeOkCommu, then the adoption and bond windows, ending in
 * Friend.SearchSearch and BondCommuDone. Server calls are coroutines that poll gameAPI.IsLoading
 * and read results with PopResultCode.
 */
using UnityEngine;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public class Ponzi : WindowCluster
{
    //
    // private fields
    //

    private const int MOTIVATION_BP_ID = 2007;

    // register prefab
    static Ponzi()
    {
        // The static constructor records this type's prefab path in UniversalConstants.PrefabIndex
        // before any member of the class is used.
        UniversalConstants.PrefabIndex[typeof(Ponzi)] = "Prefabs/UI/Ponzi";
    }

	// 
	// public interfaces
	//

    public static Ponzi Inst()
    {
        return WindowCluster.Get<Ponzi>();
    }

    private void Awake()
	{
		// Each Window wraps a named child of this object; every Find in Awake needs that child to
		// exist, because Find returns null and the following GetComponent or Window call would
		// then fail.
		Transform ponzi = base.transform;
		main			= new Window(this, ponzi.Find("Invite"));
		inviteBonus		= new Window(this, ponzi.Find("InviteBonus"));
		tools			= new Window(this, ponzi.Find("Tools"));
		facebook		= new Window(this, ponzi.Find("Facebook"));
		contacts		= new Window(this, ponzi.Find("ContactsWarning"));
		code			= new Window(this, ponzi.Find("Code"));
		adopt			= new Window(this, ponzi.Find("AdoptionBonus"));
		bond			= new Window(this, ponzi.Find("Bond"));
		// One delegate serves both the tools Copy button and the code Paste button; CopyPaste
		// reads the clicked button's component to choose the direction.
		EventDelegate delCopyPaste	= new EventDelegate(CopyPaste);

        Transform t = main.Transform;
		((t.Find("Button_Close").GetComponent<UIButton>())).onClick.Add
			(new EventDelegate(InviteClose));

		((t.Find("Button_Invite").GetComponent<UIButton>())).onClick.Add
			(new EventDelegate(InviteTools));

		((t.Find("Button_Code").GetComponent<UIButton>())).onClick.Add
			(new EventDelegate(delegate() {
				FlyingMessage.Push (Localization.Get ("FlyingMsgInviteCode"));
				main.Hide(); code.Show();
			}));

		// invite bonus window

		t = inviteBonus.Transform;

		UIButton collect = t.Find("Button_Collect").GetComponent< UIButton >();
		collect.onClick.Add( new EventDelegate( Collect ) );

		t = tools.Transform;

		UIButton copy		= t.Find("Button_Copy").GetComponent< UIButton >();
		UIButton twitter	= t.Find("Button_Twitter").GetComponent< UIButton >();
		UIButton facebookButton	= t.Find("Button_Facebook").GetComponent< UIButton >();
		UIButton line		= t.Find("Button_LINE").GetComponent< UIButton >();
		UIButton sms		= t.Find("Button_SMS").GetComponent< UIButton >();
		UIButton mail		= t.Find("Button_Mail").GetComponent< UIButton >();
		UIButton close		= t.Find("Button_Close").GetComponent< UIButton >();

		copy.		onClick.Add( delCopyPaste );
		twitter.	onClick.Add( new EventDelegate( ToolsTwitter ) );
		facebookButton.	onClick.Add( new EventDelegate( ToolsFacebook ) );
		line.		onClick.Add( new EventDelegate( ToolsLine ) );
		sms.		onClick.Add( new EventDelegate( ToolsSMS ) );
		mail.		onClick.Add( new EventDelegate( ToolsMail ) );
		// Closing the tools window retrieves the flying message pushed when it opened and returns
		// to the top window.
		close.		onClick.Add( new EventDelegate( delegate() {
			FlyingMessage.Retrieve();
			tools.Hide();
			main.Show();
		}));

		// contacts warning window doesn't change
		t = contacts.Transform;

		UIButton yes = t.Find("Button_Yes").GetComponent< UIButton >();
		UIButton no  = t.Find("Button_No").GetComponent< UIButton >();

		yes.onClick.Add( new EventDelegate( ContactsWarningYes  ) );
		// Declining only closes the warning and releases the layer clenched for it; the stored SMS
		// or mail action is not run.
		no.onClick.Add( new EventDelegate( delegate() {
			releaseLayer();
			contacts.Hide();
		}));

		// code doesn't change
		t = code.Transform;

        UIButton ok = t.Find("Button_OK").GetComponent<UIButton>();
        ok.onClick.Add( new EventDelegate( CodeOK ) );
        
		UIButton paste	= t.Find("Button_Paste").GetComponent< UIButton >();
		UIButton close2	= t.Find("Button_Close").GetComponent< UIButton >();

		paste.	onClick.Add( delCopyPaste );
		close2.	onClick.Add( new EventDelegate( delegate() {
			FlyingMessage.Retrieve();
			code.Hide(); main.Show();
		}));

		// adopt
		t = this.adopt.Transform;
		UIButton close3 = t.Find("Button_Close").GetComponent<UIButton>();
		UIButton ok2 = t.Find("Button_OK").GetComponent<UIButton>();
		// Close and OK share one delegate, so dismissing the adoption window either way continues
		// to the bond lookup.
		EventDelegate finAdopt = new EventDelegate(AdoptionBonusOK);
		close3.onClick.Add(finAdopt);
		ok2.onClick.Add(finAdopt);

		// bond doesn't change
		t = this.bond.Transform;

		UIButton close4	= t.Find("Button_Close").GetComponent< UIButton >();
		UIButton ok3			= t.Find("Button_OK").GetComponent< UIButton >();
		// Closing the bond window hides the window that led to it (adoption normally, code entry
		// in examination mode), returns to the top window and releases the bond layer.
		close4.onClick.Add( new EventDelegate(delegate() {
			bond.Hide();
			if( !Common.masterData.IsExamination )
				adopt.Hide();
			else
				code.Hide();
			main.Show();
			releaseLayer();
			FlyingMessage.Retrieve();
		}));
		ok3.onClick.Add( new EventDelegate(BondOK) );

		// In examination mode the gauge, poster and message parts of the top window and the
		// content sprites of the tools window are hidden, the remaining children move to fixed
		// local positions, and both frame sprites get new heights.
		if( Common.masterData.IsExamination )
		{
			string[] toBeRemoved;
			// change main window
			t = this.main.Transform;
			toBeRemoved = new string[] {
				"Label_Gauge",
				"Label_Message1",
				"Label_Message2",
				"Label_Message3",
				"Sprite2D_Poster",
				"Sprite_Bar1",
				"Sprite_Bar2",
				"Sprite_Gauge",
				"Sprite_GaugeBase",
				"Sprite_PosterBase"
			};
			foreach( string key in toBeRemoved )
				t.Find( key ).gameObject.SetActive( false );

            var newPosition = new Dictionary<string, Vector3>()
            {
			    { "Button_Close",		new Vector3(248f,	162f)	},
			    { "Button_Code",		new Vector3(0f,		-96f)	},
			    { "Button_Invite",		new Vector3(0f,		30f)	},
			    { "Label_Code",			new Vector3(0f,		-96f)	},
			    { "Label_Invite",		new Vector3(0f,		30f)	},
			    { "Sprite_CodeBase",	new Vector3(0f,		-96f)	},
			    { "Sprite_Frame",		new Vector3(0f,		210f)	},
			    { "Sprite_InviteBase",	new Vector3(0f,		 30f)	},
			    { "Sprite_Title",		new Vector3(0f,		144f)	}
            };
			foreach( string key in newPosition.Keys )
				t.Find( key ).localPosition = newPosition[ key ];
			(t.Find("Sprite_Frame").GetComponent<UISprite>()).height = 417;

			// change tools window
			t = this.tools.Transform;
			toBeRemoved = new string[] {
				"Sprite_Content",
				"Sprite_ContentText"
			};
			foreach( string key in toBeRemoved )
				t.Find( key ).gameObject.SetActive( false );

			UILabel msg3 = t.Find("Label_Message3").GetComponent< UILabel >();
			// Drops the label's last line; the text must contain a newline, since LastIndexOf
			// returns -1 otherwise and Substring throws.
			msg3.text = msg3.text.Substring( 0, msg3.text.LastIndexOf( '\n' ) );

            newPosition = new Dictionary<string, Vector3>()
            {
			    { "Button_Close",		new Vector3(247f,	365f)	},
			    { "Button_Copy",		new Vector3(173f,   217f)	},
			    { "Button_Facebook",	new Vector3(0f,		6f)		},
			    { "Button_LINE",		new Vector3(0f,		-89f)	},
			    { "Button_Mail",		new Vector3(0f,		-277f)	},
			    { "Button_SMS",			new Vector3(0f,		-184f)	},
			    { "Button_Twitter",		new Vector3(0f,		101f)	},
			    { "Label_Code",			new Vector3(-246f,	220f)	},
			    { "Label_Copy",			new Vector3(172f,	213f)	},
			    { "Label_Facebook",		new Vector3(22f,	6f)		},
			    { "Label_Invited",		new Vector3(145f,	-343f)	},
			    { "Label_InvitedText",	new Vector3(-176f,	-343f)	},
			    { "Label_LINE",			new Vector3(22f,	-89f)	},
			    { "Label_Mail",			new Vector3(22f,	-277f)	},
			    { "Label_Message1",		new Vector3(0f,		286f)	},
			    { "Label_Message2",		new Vector3(2f,		164f)	},
			    { "Label_Message3",		new Vector3(0f,		-375f)	},
			    { "Label_SMS",			new Vector3(22f,	-184f)	},
			    { "Label_Twitter",		new Vector3(22f,	101f)	},
			    { "Splitter",			new Vector3(0f,		-359f)	},
			    { "Sprite_Facebook",	new Vector3(-151f,	6f)		},
			    { "Sprite_Frame",		new Vector3(0f,		412f)	},
			    { "Sprite_LINE",		new Vector3(-151f,	-89f)	},
			    { "Sprite_Mail",		new Vector3(-151f,	-277f)	},
			    { "Sprite_SMS",			new Vector3(-151f,	-184f)	},
			    { "Sprite_Title",		new Vector3(0f,		345f)	},
			    { "Sprite_Twitter",		new Vector3(-151f,	101f)	},
			    { "Sprite_UrlBase",		new Vector3(-76f,	219f)	}
            };
			foreach( string key in newPosition.Keys )
				t.Find( key ).localPosition = newPosition[ key ];
			(t.Find("Sprite_Frame").GetComponent<UISprite>()).height = 897;
		}
	}

	private void Start()
	{
		UILabel inviteLabel = facebook.Transform.Find("Label_Content").GetComponent<UILabel>();
		
		// The Facebook window text is formatted once, with the invite code known when Start runs.
		inviteLabel.text = string.Format( Localization.Get("FriendInvite"), Common.userData.InviteCode );
	}

	// from main menu
	public void Show(	bool inviteCalledFromFriend = false )
    {
		// Remembers whether the friend screen was the caller, so that closing returns there and
		// checkTail closes it; the bonus check then decides what appears first.
		inviteCalledFromOutside	= !inviteCalledFromFriend;
		StartCoroutine( checkInviteBonusAvailable() );
	}

	public void InviteClose()
	{
		// Hides the top window, releases the layer clenched in checkTail and, when the friend
		// screen was the caller, shows that screen again.
		main.Hide ();
        releaseLayer();
        FlyingMessage.Retrieve();
        if (!inviteCalledFromOutside)
            Friend.Inst().Show();
    }

	public void InviteTools()
	{
		// A stored code is usable when it is non-empty and TimeZone.IsValidWithinDays accepts its
		// generation time for 5 days; otherwise a new one is published before the tools window
		// opens.
		bool haveValidCode = (!string.IsNullOrEmpty(Common.userData.InviteCode)) && (TimeZone.IsValidWithinDays(Common.userData.InviteCodeGeneratedAt, 5));

        if (haveValidCode)
			updateInviteCodeDisplay();
		else
			StartCoroutine( inviteToolsCommu() );

        // The invite count is written at once, even while a publish request started above is still
        // running.
        UILabel count = tools.Transform.Find("Label_Invited").GetComponent<UILabel>();
        count.text = Common.userData.InviteSuccessCount.ToString();
    }

	private IEnumerator inviteToolsCommu()
	{
		int publishInviteCodeConnectID = Common.instance.gameAPI.PublishInviteCode();
		
		// Waits one frame at a time while any API request is loading; a failed publish leaves the
		// top window showing and the tools window closed.
		while (Common.instance.gameAPI.IsLoading)
			yield return null;
		
		if( Common.instance.gameAPI.PopResultCode( publishInviteCodeConnectID ) != GameAPIResult.ResultCode.SUCCEEDED )
			yield break;

		updateInviteCodeDisplay();
	}

	private void updateInviteCodeDisplay()
	{
		main.Hide ();
		UILabel inviteCode = tools.Transform.Find("Label_Code").GetComponent< UILabel >();
		inviteCode.text = Common.userData.InviteCode;
		tools.Show();
		FlyingMessage.Push (Localization.Get ("FlyingMsgInvite"));
	}

	// from code window
	public void CodeOK()
	{
		StartCoroutine( codeOkCommu() );
	}

	private IEnumerator codeOkCommu()
	{
		UILabel codeInput	= code.Transform.Find("Input_Code/Label").GetComponent< UILabel >();
		// The code must be exactly 9 characters; any 9-digit number fits in an int (at most
		// 999,999,999), but text with non-digits makes int.Parse throw.
		if (codeInput.text.Length != 9)
			yield break;
		int invitationCode		= int.Parse( codeInput.text );

		int confirmInviteCodeConnectID = Common.instance.gameAPI.ConfirmInviteCode( invitationCode );
		while (Common.instance.gameAPI.IsLoading)
			yield return 0;
		
		GameAPIResult.ResultCode rc = Common.instance.gameAPI.PopResultCode( confirmInviteCodeConnectID );
		if( rc != GameAPIResult.ResultCode.SUCCEEDED )
		{
			// A failed confirm still pops one friend entry, as the success path does, unless
			// naturalError rejects the code (timeout, unknown, maintenance, version-up).
			if( naturalError( rc ) )
				Common.userData.PopUserFriend();
			yield break;
		}

		// The popped friend becomes inviter, which stepInBondCommu, the examination branch below
		// and BondOK read later.
		inviter = Common.userData.PopUserFriend();

		// Outside examination mode the adoption window appears and the crystal display refreshes
		// if a StatusControllerNGUI exists; the inviter lookup waits for AdoptionBonusOK.
		if( !Common.masterData.IsExamination )
		{
            code.Hide();
			adopt.Show();
			StatusControllerNGUI status = FindObjectOfType<StatusControllerNGUI>();
			if( status != null )
				status.UpdateCrystalWithEffect();
		}
		else
		{
			// get user info here.
			int connectId = Common.instance.gameAPI.SearchFriend( inviter.friendId );
			while( Common.instance.gameAPI.IsLoading )
				yield return 0;
			
			rc = Common.instance.gameAPI.PopResultCode( connectId );
			if( rc != GameAPIResult.ResultCode.SUCCEEDED )
			{
				if( naturalError( rc ) )
					Common.userData.PopUserFriend();
				code.Hide();
				main.Show();
				FlyingMessage.Retrieve();
				yield break;
			}
			
			inviter = Common.userData.PopUserFriend();
			inviter.FillForm( bond.Transform );
			
			// The bond window gets its own layer, released by BondCommuDone or by the bond Close
			// button.
			clenchLayer( bond ); bond.Show();
			FlyingMessage.Retrieve();
			FlyingMessage.Push (Localization.Get ("FlyingMsgBond"));
		}
	}

	// from something invite succeed related window
	public void AdoptionBonusOK()
	{
		StartCoroutine( stepInBondCommu() );
	}

	/// <summary>
	/// Looks up the inviter stored by codeOkCommu and fills the bond window from the friend entry
	/// that the lookup yields; a failed lookup returns to the top window.
	/// </summary>
	private IEnumerator stepInBondCommu()
	{
		int id = Common.instance.gameAPI.SearchFriend( inviter.friendId );
		while( Common.instance.gameAPI.IsLoading )
			yield return null;
		
		var code = Common.instance.gameAPI.PopResultCode( id );
		if( code != GameAPIResult.ResultCode.SUCCEEDED )
		{
			if( naturalError( code ) )
				Common.userData.PopUserFriend();
			adopt.Hide();
			main.Show();
			FlyingMessage.Retrieve();
			yield break;
		}
		
		UserFriend uf = Common.userData.PopUserFriend();
		uf.FillForm( bond.Transform );
		
        clenchLayer(bond); bond.Show();
		FlyingMessage.Retrieve();
		FlyingMessage.Push (Localization.Get ("FlyingMsgBond"));
	}

	// mutual bond relationship inviter
	public void BondOK()
	{
		// Hands the inviter stored by codeOkCommu to the friend screen's search.
		Friend.Inst().SearchSearch(inviter);
	}

	public void BondCommuDone()
	{
		bond.Hide();
		if( !Common.masterData.IsExamination )
			adopt.Hide();
		else
			code.Hide();
        // Two releases: one for the layer clenched for the bond window, one for the layer clenched
        // for the top window in checkTail.
        releaseLayer();
        releaseLayer();
	}

	//
	// invite bonus
	//

	private IEnumerator checkInviteBonusAvailable()
	{
		// Examination mode, or more than 15 successful invites, skips the server check and goes
		// straight to the top window; exactly 15 still runs the check.
		if( Common.masterData.IsExamination || Common.userData.InviteSuccessCount > 15 )
		{
			checkTail();
			yield break;
		}

		yield return StartCoroutine( PonziBonusChecker.Inst.Check() );

		// When a bonus is pending, the friend screen closes first, and showInviteBonus tells
		// checkTail not to close it again.
		if( PonziBonusChecker.Inst.Has )
		{
			showInviteBonus	= true;
			Friend.Inst().Close();
			yield return StartCoroutine( ShowInviteBonusResult( true ) );
		}
		else
			checkTail(); // no bonus
	}

	public IEnumerator ShowInviteBonusResult( bool inside )
	{
		// Clears the checker's flag first, so the next Show asks the server again.
		PonziBonusChecker.Inst.Consume();
		if( Common.masterData.IsExamination )
		{
			if( inside )
				checkTail();
			yield break;
		}

		offer();
		// Waits until the popup is closed and every pending bonus is collected; Collected
		// decrements InviteSuccessFlag and reopens the popup while the flag stays positive.
		while( inviteBonus.Active || Common.userData.InviteSuccessFlag > 0 )
			yield return 0;

		Common.instance.gameAPI.GetUserBp( MOTIVATION_BP_ID, true, null );

		// inside is true when called from checkInviteBonusAvailable; only then does the top window
		// follow.
		if( inside )
			checkTail();
	}

	private void checkTail()
	{
		updateInviteGauge();

		// For friend-screen calls, the screen is closed here unless checkInviteBonusAvailable
		// already closed it for the bonus popup; that flag is reset for the next Show.
		if( !inviteCalledFromOutside )
		{
			if( showInviteBonus )
				showInviteBonus = false;
			else
				Friend.Inst().Close(); // came from main menu status section, not from popup
		}

		// The layer clenched here is released by InviteClose or BondCommuDone.
		clenchLayer( main );
		updateInviteGauge();
		main.Show();
		FlyingMessage.Push (Localization.Get("FlyingMsgInviteTop"));
	}

	private void offer()
	{
		int			bn			= Common.userData.InviteSuccessFlag;
		int			cn			= Common.userData.InviteSuccessCount;
		// Bonus size from pending flag bn and invite count cn: bn 3 gives 5; bn 2 gives 10 if cn
		// is at least 15, else 5; any other bn gives 15 if cn is at least 15, 10 if at least 10,
		// else 5. For example, bn 1 with cn 12 gives 10, and bn 2 with cn 15 gives 10.
		inviteBonusDone			= (bn == 3)	? 5 : (bn == 2) ? ((cn - 10 >= 5) ? 10 : 5) : ((cn - 5 >= 10 )? 15 : ((cn - 5 >= 5) ? 10 : 5));
		Transform	i			= inviteBonus.Transform;
		UILabel		bonusTitle		= i.Find("Label_Title").GetComponent< UILabel >();
		UILabel		bonusMessage	= i.Find("Label_Message").GetComponent< UILabel >();

		bonusTitle.		text	= string.Format( Localization.Get("InviteBonusTitle"),		inviteBonusDone );
		bonusMessage.	text	= string.Format( Localization.Get("InviteBonusMessage"),	inviteBonusDone );
		inviteBonus.			Show();
		// Each offer clenches a layer, and Collected releases one per collection.
		clenchLayer( 			inviteBonus );
	}

	public void Collect()
	{
		// Builds the bonus for MOTIVATION_BP_ID with fetching turned off, assigns it and plays its
		// effect; Collected runs when the effect calls back.
		BpBonus bonus = Bonus.New( 5, MOTIVATION_BP_ID, 1 ) as BpBonus;
		bonus.AutoFetch			= false;
		bonus.ShowEffectCallBack= Collected;
		bonus.Assign();
		bonus.ShowEffect();
	}

	public void Collected()
	{
		releaseLayer();
		// With InviteSuccessFlag 2, the first collection leaves 1, so the popup is silently hidden
		// and offered again; the second leaves 0, the popup hides and ShowInviteBonusResult stops
		// waiting.
		--Common.userData.InviteSuccessFlag;
		if( Common.userData.InviteSuccessFlag > 0 )
		{
			inviteBonus.SilentHide();
			offer();
		}
		else
			inviteBonus.Hide();
	}

	private void updateInviteGauge()
	{
		Transform	t			= main.Transform;
		UILabel		bonusGauge	= t.Find("Label_Gauge").GetComponent< UILabel >();
		UISprite	gaugeBar	= t.Find("Sprite_Gauge").GetComponent< UISprite >();
		int			inviteCount	= Common.userData.InviteSuccessCount;

		// Below 15 invites the label shows how many more reach the next multiple of 5: 7 invites
		// gives 5 - 2 = 3 with the further-bonus text, and 0 gives 5 with the first text. At 15 or
		// more the count is shown and the bar is clamped full.
		if( inviteCount < 15 )
		{
			int request	= 5 - inviteCount % 5;
			string msg	= (inviteCount < 5) ? Localization.Get("InviteBonusTemptation") : Localization.Get("InviteBonusFurtherTemptation");
			bonusGauge.text	= string.Format( msg, request );
		}
		else
		{
			bonusGauge.text = string.Format( Localization.Get("InviteBonusYourSinHasWon"), inviteCount );
			inviteCount = 15;
		}
		// The bar scales by count / 15 on x, so 7 invites gives about 0.47.
		gaugeBar.transform.localScale = new Vector3( 1.0f * inviteCount / 15.0f, 1.0f );
	}

	// tools button handlers
    public void CopyPaste()
    {
        // The clicked button's CopyPaste component decides between copy and paste, so every button
        // wired here needs one.
        CopyPaste c = UIButton.current.gameObject.GetComponent<CopyPaste>();

        if (c.doCopy)
            c.Copy();
        else
            c.Paste();
    }

    public void ToolsFacebook()
    {
    }

    public void ToolsTwitter()
    {
        SendSNSMessage s = new SendSNSMessage();
		s.SendTwitterInvite();
    }

    public void ToolsLine()
    {
        SendSNSMessage s = new SendSNSMessage();
		s.SendLineInvite();
    }

    public void ToolsSMS()
    {
		// On the first SMS or mail use, the current method is stored from the stack trace and the
		// contacts warning is shown; ContactsWarningYes sets ContactsWarning and invokes the
		// stored method again, which then opens the URL.
		if( !Common.userData.ContactsWarning )
		{
			contactsCallback	= new StackTrace().GetFrame(0).GetMethod();
			clenchLayer( contacts ); contacts.Show();
		}
		else
        	Application.OpenURL( "sms:?body=" + string.Format(Localization.Get(Common.masterData.IsExamination ? "FriendInviteSMSSnowWhite" : "FriendInviteSMS"), Common.userData.InviteCode) );
    }

    public void ToolsMail()
    {
		if( !Common.userData.ContactsWarning )
		{
			contactsCallback	= new StackTrace().GetFrame(0).GetMethod();
			clenchLayer( contacts ); contacts.Show();
		}
		else
        	Application.OpenURL( "mailto:?subject=" + Localization.Get("PostInviteMailSubject") + "&body=" + string.Format(Localization.Get(Common.masterData.IsExamination ? "FriendInviteSnowWhite" : "FriendInvite"), Common.userData.InviteCode) );
    }

    public void Facebook()
    {
    }

	public void ContactsWarningYes()
	{
		contacts.Hide(); releaseLayer();
		Common.userData.ContactsWarning = true;
		// Invoked on this instance with no arguments, matching the parameterless ToolsSMS and
		// ToolsMail.
		contactsCallback.Invoke( this, null );
	}

	private bool naturalError( GameAPIResult.ResultCode rc )
    {
        // True for any code except timeout, unknown, maintenance and version-up; only then do
        // callers pop a friend entry after a failure.
        return rc != GameAPIResult.ResultCode.TIME_OUT
            && rc != GameAPIResult.ResultCode.UNKNOWN
            && rc != GameAPIResult.ResultCode.MAINTENANCE
            && rc != GameAPIResult.ResultCode.VERSION_UP;
    }

	//
	// private properties
	//

	private Window main;
	private Window inviteBonus;
	private Window tools;
    private Window facebook;
	private Window contacts;
	private Window code;
	private Window adopt;
	private Window bond;

	/// <summary>
	/// Set in Show: true unless the friend screen opened the invite.
	/// </summary>
	private bool inviteCalledFromOutside;
	/// <summary>
	/// Set when the bonus popup closed the friend screen, and cleared by checkTail.
	/// </summary>
	private bool showInviteBonus;
	/// <summary>
	/// The method to run again once the contacts warning is accepted.
	/// </summary>
	private MethodBase contactsCallback;
	/// <summary>
	/// Friend popped after a successful code, read by the adoption, bond and BondOK steps.
	/// </summary>
	private UserFriend inviter;
	/// <summary>
	/// Bonus size last computed by offer; -1 until then.
	/// </summary>
	private int inviteBonusDone = -1;
}
