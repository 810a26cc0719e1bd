namespace AnimationOrTween
{
	/// <summary>
	/// Which way is the tween supposed to play?
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Reverse and Forward are negations of each other, and Toggle sits between them at zero.
		/// </summary>
		Reverse = -1,
		Toggle	= 0,
		Forward = 1,
	}

	/// <summary>
	/// What to do when a tween has finished playing.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// These values match Direction: -1 pairs with Reverse, 1 with Forward, 0 with neither.
		/// </summary>
		DisableAfterReverse = -1,	// Disable the game object if the tween was playing in reverse
		DoNotDisable		= 0,	// Do not disable the game object after the tween has finished playing
		DisableAfterForward = 1,	// Disable the game object if the tween is finished playing
	}

	/// <summary>
	/// Action to be performed when OnClick is used
	/// </summary>

	public enum EnableCondition
	{
		DoNothing = 0,			// Do nothing at all
		EnableThenPlay = 1,		// Enable the game object first, then play the animation
		IgnoreDisabledState = 2,	// Play the animation regardless of whether it's enabled or not
	}

	/// <summary>
	/// What triggers a UIPlayTween.
	/// </summary>

	public enum Trigger
	{
		OnClick,
		OnActivate,
	}
}
