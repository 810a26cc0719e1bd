// Stand-in for NGUI's UI2DSpriteAnimation (outside library): steps the UI2DSprite through its frames, looping.
using UnityEngine;

public class UI2DSpriteAnimation : MonoBehaviour
{
	public Sprite[] frames;

	[SerializeField] int framerate = 20;

	int mIndex;
	float mElapsed;

	public int framesPerSecond { get { return framerate; } set { framerate = value; } }

	void Update()
	{
		// In this stub a negative framerate stops the animation, while NGUI plays the frames
		// backwards.
		if (frames == null || frames.Length < 2 || framerate <= 0) return;
		mElapsed += Time.unscaledDeltaTime;
		float step = 1f / framerate;
		if (mElapsed < step) return;
		int n = (int)(mElapsed / step);
		mElapsed -= n * step;
		mIndex = (mIndex + n) % frames.Length;
		apply();
	}

	public void ResetToBeginning()
	{
		mIndex = 0;
		mElapsed = 0f;
		apply();
	}

	void apply()
	{
		if (frames == null || frames.Length == 0) return;
		UI2DSprite sp = NGUITools.Get<UI2DSprite>(gameObject);
		if (sp != null) sp.sprite2D = frames[mIndex];
	}
}
