// Stand-in for NGUI's TweenAlpha, TweenColor, TweenPosition, TweenRotation, TweenScale and TweenWidth (outside library): what each tween moves.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float mAlpha = 1f;

	// ウィジェットかパネルの alpha．どちらも無ければ値だけ持つ
	public float value
	{
		get
		{
			UIRect rect = NGUITools.Get<UIRect>(gameObject);
			return rect != null ? rect.alpha : mAlpha;
		}
		set
		{
			UIRect rect = NGUITools.Get<UIRect>(gameObject);
			if (rect != null) rect.alpha = value;
			mAlpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		return Finish(comp, duration);
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	Color mColor = Color.white;

	public Color value
	{
		// This stub tints only a UIWidget and otherwise just keeps the colour, while NGUI's
		// TweenColor also drives a light or a material.
		get
		{
			UIWidget w = NGUITools.Get<UIWidget>(gameObject);
			return w != null ? w.color : mColor;
		}
		set
		{
			UIWidget w = NGUITools.Get<UIWidget>(gameObject);
			if (w != null) w.color = value;
			mColor = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		return Finish(comp, duration);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion value { get { return transform.localRotation; } set { transform.localRotation = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = Quaternion.Euler(from * (1f - factor) + to * factor); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		return Finish(comp, duration);
	}
}

public class TweenWidth : UITweener
{
	public int from = 100;
	public int to = 100;

	public int value
	{
		// Without a UIWidget this stub reads the width as 0 and drops writes, unlike NGUI's
		// TweenWidth, which goes through a widget fetched by GetComponent.
		get { UIWidget w = NGUITools.Get<UIWidget>(gameObject); return w != null ? w.width : 0; }
		set { UIWidget w = NGUITools.Get<UIWidget>(gameObject); if (w != null) w.width = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.RoundToInt(from * (1f - factor) + to * factor); }

	public static TweenWidth Begin(UIWidget widget, float duration, int width)
	{
		TweenWidth comp = Begin<TweenWidth>(widget.gameObject, duration);
		comp.from = widget.width;
		comp.to = width;
		return Finish(comp, duration);
	}
}
