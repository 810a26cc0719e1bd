// Stand-in for NGUI's UIWidgetContainer, UIButtonColor and UIButton (outside library): a click runs onClick; states tint the target widget and swap its sprite name.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Hover, Pressed, Disabled }

	// 色を変える対象．空なら自分
	public GameObject tweenTarget;
	public Color disabledColor = Color.grey;

	protected State mState = State.Normal;
	Color mDefaultColor = Color.white;
	bool mInitDone;

	public Color defaultColor
	{
		get { init(); return mDefaultColor; }
		set
		{
			init();
			mDefaultColor = value;
			if (mState == State.Normal) SetState(State.Normal, true);
		}
	}

	protected void init()
	{
		if (mInitDone) return;
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = NGUITools.Get<UIWidget>(tweenTarget);
		if (w != null) mDefaultColor = w.color;
		OnInit();
	}

	protected virtual void OnInit() { }

	public virtual void SetState(State state, bool instant)
	{
		init();
		mState = state;
		UIWidget w = NGUITools.Get<UIWidget>(tweenTarget);
		if (w != null) w.color = state == State.Disabled ? disabledColor : mDefaultColor;
	}
}

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] string mNormalSprite;
	[SerializeField] string mHoverSprite;
	[SerializeField] string mPressedSprite;
	[SerializeField] string mDisabledSprite;

	public string normalSprite { get { init(); return mNormalSprite; } set { init(); mNormalSprite = value; if (mState == State.Normal) setSprite(value); } }
	public string hoverSprite { get { return mHoverSprite; } set { init(); mHoverSprite = value; if (mState == State.Hover) setSprite(value); } }
	public string pressedSprite { get { return mPressedSprite; } set { init(); mPressedSprite = value; if (mState == State.Pressed) setSprite(value); } }
	public string disabledSprite { get { return mDisabledSprite; } set { init(); mDisabledSprite = value; if (mState == State.Disabled) setSprite(value); } }

	/// <summary>
	/// A button takes clicks while it is enabled and its collider, if any, is enabled.
	/// Turning it off disables the collider (or, without one, the button) and shows the disabled state.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider c = collider;
			return c == null || c.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider c = collider;
			if (c != null) c.enabled = value;
			else enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	protected override void OnInit()
	{
		UISprite sp = NGUITools.Get<UISprite>(tweenTarget);
		if (sp != null && string.IsNullOrEmpty(mNormalSprite)) mNormalSprite = sp.spriteName;
	}

	public override void SetState(State state, bool instant)
	{
		base.SetState(state, instant);
		switch (state)
		{
		case State.Normal: setSprite(mNormalSprite); break;
		case State.Hover: setSprite(mHoverSprite); break;
		case State.Pressed: setSprite(mPressedSprite); break;
		case State.Disabled: setSprite(mDisabledSprite); break;
		}
	}

	void setSprite(string name)
	{
		UISprite sp = NGUITools.Get<UISprite>(tweenTarget);
		if (sp != null && !string.IsNullOrEmpty(name)) sp.spriteName = name;
	}

	/// <summary>
	/// The click message: runs onClick with current set to this button.
	/// </summary>
	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = null;
		}
	}
}
