/*
 * Cycles a UITexture through loaded images on a timer, using a material whose _Seperator value
 * moves between two textures to slide one image into the next. The first image supplied swaps in a
 * copy of the transition material and shows that image; each later switch starts a page-turn
 * coroutine and a delayed MoveNext on the UI root, which keeps the loop going. Images may arrive
 * in any order and empty slots are skipped. Stop puts originalMaterial on the target and halts
 * further moves.
 */
using UnityEngine;
using System.Collections;

public class SimpleAutoLoopCarousel : Carousel {
	private const string MAT_NAME = "Materials/SimpleAutoLoopCarouselMaterial";
	private static Material horizontalTransiveMat;

	private AnimationCurve curve;
	public AnimationCurve Curve;
	public static AnimationCurve DefaultCurve { get; private set; }

	private float interval;
	public float Interval;

	public const float DEFAULT_INTERVAL = 5.0f;

	private Material mat;
	private UIPanel pan;
	private Texture currentTexture;
	private bool onGoing;
	private Material originalMaterial;
	private bool stopped;
	private UIRoot root;
	private bool prepared;

	static SimpleAutoLoopCarousel() {
		// A linear curve from 0 to 1 maps elapsed progress straight to the separator.
		DefaultCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

		horizontalTransiveMat = Resources.Load<Material>(MAT_NAME);
	}

	public SimpleAutoLoopCarousel(UITexture target, int num)
		: base(target, num) {
		interval = DEFAULT_INTERVAL;
		curve = DefaultCurve;

		prepareTarget();
	}

	public SimpleAutoLoopCarousel(UITexture target, int num, float interval, AnimationCurve curve)
		: base(target, num) {
		this.interval = interval;
		this.curve = curve;

		prepareTarget();
	}

	public void Begin() {
		MoveNext();
	}

	public override void SetImage(Texture2D tex, int idx) {
		if (target == null)
			return;

		if (!isLegalIndex(idx))
			return;

		images[idx] = tex;
		// Only the first image supplied sets up the material and starts the loop; later ones just
		// fill their slot.
		if (!prepared) {
			prepared = true;
			target.mainTexture = tex;
			setMat();
			set(idx);
		}
	}

	public override void MoveNext() {
		if (stopped)
			return;

		// With one slot or fewer there is nothing to cycle.
		if (num <= 1)
			return;

		// Searches forward from crt, wrapping at num, for the next slot holding an image; with num
		// 4, crt 3 and only slot 1 filled it checks 0, then 1. After num steps it is back at crt,
		// so a lone image is shown again.
		int next = crt;
		int count = 0;
		bool found = false;
		do {
			++next;
			++count;
			if (next >= num) {
				next -= num;
			}
			if (images[next] != null) {
				found = true;
				break;
			}
		} while (count < num);

		if (found)
			set(next);
	}

	public override void Stop() {
		base.Stop();

		target.material = originalMaterial;

		stopped = true;
	}

	protected override void set(int idx) {
		if (!isLegalIndex(idx))
			return;

		// mat exists only after setMat, so nothing is shown before the first image.
		if (mat == null)
			return;

		Texture tex = images[idx];
		target.width = tex.width;
		target.height = tex.height;

		// The first image shown needs no transition.
		if (currentTexture == null) {
			setShaderProperties(tex, tex, 1.0f);
		} else {
			// A higher index counts as forward; wrapping round to a lower index counts as
			// backward, which swaps the two texture slots and the starting separator.
			bool forward = idx > crt;
			if (forward) {
				setShaderProperties(currentTexture, tex, 1.0f);
			} else {
				setShaderProperties(tex, currentTexture, 0.0f);
			}
			root.StartCoroutine(turnPage(forward));
		}

		crt = idx;
		currentTexture = tex;
		// Each set schedules the next MoveNext after interval seconds, and MoveNext does nothing
		// once stopped.
		root.StartCoroutine(new DelayedDelegate(interval, MoveNext));
	}

	private void prepareTarget() {
		if (target != null) {
			pan = NGUITools.FindInParents<UIPanel>(target.gameObject);
			// pan is refreshed on each transition frame and root runs the coroutines.
			root = NGUITools.FindInParents<UIRoot>(pan.gameObject);
		} else {
			originalMaterial = null;
			mat = null;
			pan = null;
			root = null;
		}

		onGoing = false;
		currentTexture = null;
		stopped = false;
		prepared = false;
	}

	private void setMat() {
		prepared = true;
		// The material is copied so this carousel's shader values stay apart from the shared
		// asset.
		target.material = new Material(horizontalTransiveMat);

		mat = target.material;
		setShaderProperties(defaultTexture, defaultTexture, 1.0f);
	}

	private void setShaderProperties(Texture main, Texture sub, float sep) {
		mat.SetTexture("_Sub1Tex", main);
		mat.SetTexture("_Sub2Tex", sub);
		mat.SetFloat("_Seperator", sep);
	}

	private IEnumerator turnPage(bool forward) {
		// If a transition is already running the new one returns at once, leaving the separator at
		// the value set in set.
		if (onGoing)
			yield break;

		onGoing = true;

		float len = 1.0f;

		float start = Time.realtimeSinceStartup;
		float t = 0;
		// Over one second of real time, unaffected by time scale, progress runs 0 to 1, reversed
		// for forward moves, and the curve maps it to the separator; with the default curve, 0.25
		// s into a forward move gives 0.75.
		do {
			t = Time.realtimeSinceStartup - start;
			float div = t / len;
			if (div > 1.0f)
				div = 1.0f;
			if (forward)
				div = 1.0f - div;
			float sep = curve.Evaluate(div);
			mat.SetFloat("_Seperator", sep);

			pan.Refresh();

			yield return null;
		} while (t <= len);

		onGoing = false;
	}
}
