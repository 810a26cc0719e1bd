/*
 * Wraps a window's root Transform and shows or hides it with a UI tween, tracking it in
 * ActiveWindowList and raising WindowShowEvent or WindowHideEvent when the tween ends. Show(bool)
 * ignores calls while a tween runs, ends running UITween performers, and blocks GUI events on the
 * window for the tween's duration. The performer's completion callback lifts the block and clears
 * tweening; on hide it also deactivates the object and resets scale and alpha. SilentShow applies
 * the same end state at once, without a tween, and fires events only when asked.
 */
using System;
using UnityEngine;

public class Window
{
  private const string TWEEN_IN = "UITWeens/window_framein_anim";
  private const string TWEEN_OUT = "UITWeens/window_frameout_anim";

  private IWindowContainer master;
  private Transform root;
  private bool tweening;

  private Window()
  {
  }

  public Window( IWindowContainer master, Transform root )
  {
    this.master = master;
    this.root = root;

    this.tweening = false;
  }

  public GameObject GameObject { get { return this.root.gameObject; } }
  public Transform Transform { get { return this.root; } }

  public bool Tweening { get { return this.tweening; } }

  public bool Active { get { return GameObject.activeInHierarchy; } }

  public void Show() { this.Show( true ); }
  public void Hide() { this.Show( false ); }

  public void Show( bool show )
  {
    // Calls made mid-tween are dropped: a Hide during a show tween has no effect.
    if( this.tweening ) { return; }

    Performer[] performers = this.root.GetComponents<Performer>();
    foreach( Performer p in performers )
    {
      if( p.ProgramType == Performer.Type.UITween ) { p.End(); }
    }

    // Showing activates the object first so the tween can play. Hiding unregisters at once, but
    // the object stays active until the tween finishes.
    if( show ) { this.GameObject.SetActive( true ); ActiveWindowList.Register( this ); }
    else { ActiveWindowList.Unregister( this ); }

    // The returned id is captured by the callback so that exactly this mask is released.
    int troubleId = GuiCameraLayerMaskManager.SetEventLayerMask( this.GameObject, GuiCameraLayerMaskManager.Mask.None );

    this.tweening = true;
    Performer performer = Performer.AddInstantly( this.GameObject, show ? TWEEN_IN : TWEEN_OUT, Performer.Type.UITween );
    performer.Act = () =>
    {
      GuiCameraLayerMaskManager.DrawOut( troubleId );
      this.tweening = false;

      if( show )
      {
        if( this.WindowShowEvent != null ) { this.WindowShowEvent( this ); }
      }
      else
      {
        this.GameObject.SetActive( false );
        // Scale and alpha are reset to 1 so the next show starts from a normal frame.
        this.forceNormal();

        if( this.WindowHideEvent != null ) { this.WindowHideEvent( this ); }
      }
    };
  }

  public void SilentShow() { this.SilentShow( true ); }
  public void SilentHide() { this.SilentShow( false ); }
  public void SilentShow( bool show, bool fireEvent = false )
  {
    // This runs regardless of the tweening flag.
    this.GameObject.SetActive( show ); this.forceNormal();

    if( show )
    {
      ActiveWindowList.Register( this );

      if( fireEvent && this.WindowShowEvent != null ) { this.WindowShowEvent( this ); }
    }
    else
    {
      ActiveWindowList.Unregister( this );

      if( fireEvent && this.WindowHideEvent != null ) { this.WindowHideEvent( this ); }
    }
  }

  private void forceNormal()
  {
    this.root.localScale = Vector3.one;
    // Alpha is reset only when the root carries a UIPanel.
    UIPanel up = this.root.GetComponent<UIPanel>();
    if( up != null ) { up.alpha = 1.0f; }
  }

  public delegate void WindowStateDelegate( Window window );
  public event WindowStateDelegate WindowShowEvent;
  public event WindowStateDelegate WindowHideEvent;
}
