/*
 * A stage entity that, for hybrid, helper-BP and hybrid-BP kinds, borrows a pooled friend-icon
 * object in Setup and parents it under itself. Recycle stops the icon's tweens and restores its
 * original parent, position, scale and white color before base recycling, while OnDisable returns
 * the icon to the pool. Blink and StopBlink drive fade and scale tweens on this object, and
 * SetAlmighty switches kind and sprite.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class BP : StageEntity {

	private DataBp data = null;

	// フレンド候補
	private GameObject friendIcon = null;
	/// <summary>
	/// Captured from the pooled icon before reparenting, so Recycle can put it back as it came out
	/// of the pool.
	/// </summary>
	private Transform originalFriendIconParent = null;
	private Vector3 originalFriendIconPosition = Vector3.zero;
	private Vector3 originalFriendIconScale = Vector3.zero;

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();
	}

    public void OnDisable()
    {
        if (friendIcon)
        {
            iTween.Stop(this.gameObject);   // The game ended while fade is displaying.

            ObjectPool.Destroy(friendIcon);
            // Cleared so a later Recycle does not touch an icon already handed back to the pool.
            friendIcon = null;
        }
    }

	// ------------------------------------------------------------------------
	
	public override void Setup()
	{
		// Cleared first so a reused BP set up as another kind never keeps an earlier icon
		// reference.
		friendIcon = null;

		if (IsHybrid || Kind == Kinds.HelperBP || 
			Kind == Kinds.HybridBP) {
			friendIcon = ObjectPool.InstantiateResources("Prefabs/Stage/cult_EFFFRIEND001");
			originalFriendIconPosition = friendIcon.transform.localPosition;
			originalFriendIconScale = friendIcon.transform.localScale;
			originalFriendIconParent = friendIcon.transform.parent;
			friendIcon.transform.parent = transform;
			friendIcon.transform.localPosition = new Vector3(0.0f, 0.06f, -0.01f);
			friendIcon.transform.localRotation = new Quaternion();
		}
	}

	public override void Recycle()
	{
		if (friendIcon) {
			iTween.Stop(friendIcon);
			friendIcon.transform.parent = originalFriendIconParent;
			// Fade tweens on this object may have changed the child icon's alpha, so its color is
			// reset to opaque white.
			friendIcon.GetComponent<SpriteRenderer>().material.color = Color.white;
			friendIcon.transform.localPosition = originalFriendIconPosition;
			friendIcon.transform.localScale = originalFriendIconScale;
		}
		base.Recycle();
	}

	public void Blink()
	{
		// Both tweens ping-pong until StopBlink: alpha swings toward 0.3 every 0.15 s after a 0.15
		// s delay, and scale toward 1.15 every 0.3 s.
		iTween.FadeTo(gameObject, iTween.Hash(
			"time", 0.15f,
			"delay", 0.15f,
			"alpha", 0.3f,
			"looptype", iTween.LoopType.pingPong
		));
		iTween.ScaleTo(gameObject, iTween.Hash(
			"time", 0.3f,
			"scale", new Vector3(1.15f, 1.15f, 1.0f),
			"looptype", iTween.LoopType.pingPong
		));
	}

	public void StopBlink()
	{
		iTween.Stop(gameObject, "fade");
		iTween.FadeTo(gameObject, iTween.Hash(
			"time", 0.1f,
			"alpha", 1f
		));
		iTween.ScaleTo(gameObject, iTween.Hash(
			"time", 0.1f,
			"scale", new Vector3(1.0f, 1.0f, 1.0f)
		));
	}

	public void SetAlmighty()
	{
		Kind = Kinds.AlmightyBP;
		// Only the first sprite of the sheet is used; if none loads, the kind still changes but
		// the sprite stays as it was.
		var sprites = Resources.LoadAll<Sprite>("Sprites/cult_ITEM000D_BP");
		if (sprites.Length > 0)
		{
			SetSprite(sprites[0]);
		}
	}
}
