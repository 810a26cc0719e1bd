/*
 * Base for roulette windows, with a main and a result window wired in Awake. enhance plays a timed
 * upgrade animation that advances the frame and spinner textures to their next numbered versions.
 * AssignBonuses creates and assigns Bonus objects from server data, and tail plays their effects
 * before showing the result. Subclasses supply Tail and ResultClose and call these steps.
 */
using UnityEngine;

using System;
using System.Collections;

public abstract class Roulette : WindowCluster
{
	//
	// properties
	//

	protected Window	main;
	protected Window	result;

	protected Bonus[]	bonuses;

	//
	// methods
	//

	protected Roulette()
	{

	}

	public virtual void Awake()
	{
		Transform t			= base.transform;
		main				= new Window( this, t.Find("Main") );
		result				= new Window( this, t.Find("Result") );

		t = result.Transform;
		UIButton ok = t.Find("Button_OK").GetComponent< UIButton >();
		ok.onClick.Add( new EventDelegate( ResultClose ) );
	}

	protected void Setup( UserBonus ub )
	{
		Transform obj	= result.Transform;
		Transform spr	= null;

		// Only bonus types 3, 4 and 5 select an object, and the final SetActive needs one of them.
		// Type 4 loads the item atlas and picks the sprite named by UniversalConstants.ItemIcon
		// for the bonus.
		if( ub.bonusType == 3 )
			spr			= obj.Find( "Sprite_Common" );
		else if(ub.bonusType == 4)
		{
			spr				= obj.Find("Sprite2D_Item");
			UI2DSprite ui2dsprite = spr.GetComponent< UI2DSprite >();
			Sprite[] sprites = Resources.LoadAll< Sprite >( "Sprites/cult_ITEMS" );
			ui2dsprite.sprite2D = Array.Find< Sprite >( sprites, delegate( Sprite s ) { return s.name == UniversalConstants.ItemIcon[ub.bonus]; } );
		}
		else if( ub.bonusType == 5 )
			spr			= obj.Find( "Texture_BP" );

		spr.gameObject.SetActive( true );
	}

	protected IEnumerator enhance()
	{
        // Input is blocked for the animation by pushing the layer-mask id, undone by the
        // releaseLayer at the end, and the switch button is disabled meanwhile.
        eventLayerStackIdStack.Push(
            GuiCameraLayerMaskManager.SetEventLayerMask( base.gameObject, GuiCameraLayerMaskManager.Mask.None )
        );
		Transform t				= main.Transform;
		UIButton  btn			= t.Find("Button_Switch").GetComponent<UIButton>();
		btn.isEnabled			= false;
		UITexture frame			= t.Find("Texture_Frame").GetComponent<UITexture>();
		UITexture spinner		= t.Find("Texture_Roulette").GetComponent<UITexture>();
		string fTxtName			= frame.  mainTexture.name;
		string sTxtName			= spinner.mainTexture.name;

		fTxtName				= step( fTxtName );
		sTxtName				= step( sTxtName );

		GameObject enhanceText	= t.Find("Sprite_Enhance").		gameObject;
		GameObject enhanceMark	= t.Find("Sprite_EnhanceMark").	gameObject;
		GameObject bp1			= t.Find("Sprite2D_BP1").		gameObject;
		GameObject bp2			= t.Find("Sprite2D_BP2").		gameObject;

		enhanceText.			SetActive( true );
		GameObject thdEff		= UnityEngine.Object.Instantiate( Resources.Load< GameObject >( "Effects/cult_EFFThunder" ) ) as GameObject;
		thdEff.transform.parent	= t.parent;
		thdEff.transform.localPosition	= new Vector3( 0.0f, 500.0f, 0.0f );

		// Half a second for the thunder effect, then the textures swap, then another half second
		// while the text fades.
		yield return new WaitForSeconds( 0.5f );

		frame.  mainTexture		= Resources.Load<Texture>( "Sprites/" + fTxtName );
		spinner.mainTexture		= Resources.Load<Texture>( "Sprites/" + sTxtName );
		bp1.					SetActive( true );
		bp2.					SetActive( true );
		enhanceMark.			SetActive( true );
		frame.MakePixelPerfect();

		TweenAlpha.Begin( enhanceText, 0.5f, 0.0f );

		yield return new WaitForSeconds( 0.5f );

		enhanceText.SetActive( false );
		UnityEngine.Object.Destroy( thdEff );
		btn.isEnabled			= true;
		releaseLayer();
	}

	private string step( string name )
	{
		// Treats the last two characters as a number and adds one, so "frame03" becomes "frame04"
		// and "frame99" becomes "frame100". Shorter names, or names not ending in digits, make
		// Substring or int.Parse throw.
		int			index	= name.Length - 2;
		string		pre		= name.Substring( 0, index );
		int			post	= int.Parse( name.Substring(index) );

		++post;
		return pre + post.ToString( "D2" );
	}

	protected void AssignBonuses<T>(System.Collections.Generic.IList<T> list) where T : UserBonus
	{
		int bonusCount = list.Count;
		bonuses = new Bonus[bonusCount];
		// Each bonus is assigned as it is created, before tail shows any effect.
		for (int i = 0; i < bonusCount; ++i)
		{
			T userBonus = list[i];
			Bonus bonus = Bonus.New(userBonus);
			bonus.Assign();
			bonuses[i] = bonus;
		}
	}

	public virtual void Tail()
	{

	}

	protected IEnumerator tail()
	{
		// Releases one layer before the effects play; each BP bonus must stop being Busy before
		// the next effect starts, and the result window then gets a new layer.
		releaseLayer();

		foreach( Bonus bonus in bonuses )
		{
			bonus.ShowEffect();

			if( bonus is BpBonus )
			{
				BpBonus bb = bonus as BpBonus;
				while( bb.Busy )
					yield return null;
			}
		}

		clenchLayer( result );
		result.Show();
		
		SoundManager.Instance.PlaySE(SEIndex.ROULETTE_WIN);
	}

	public virtual void ResultClose()
	{

	}
}
