// Stand-in for NGUI's UIRect, UIWidget and UIBasicSprite (outside library): hold size, colour, depth, alpha and pivot; no rendering.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public Transform target;
		public int absolute;
	}

	// アンカーは値を持つだけ（レイアウト計算はしない）
	public AnchorPoint bottomAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;
	[SerializeField] int mDepth;
	[SerializeField] Material mMaterial;
	[SerializeField] Texture mTexture;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int width { get { return mWidth; } set { mWidth = value; } }
	public int height { get { return mHeight; } set { mHeight = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public virtual Material material { get { return mMaterial; } set { mMaterial = value; } }
	public virtual Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

	public void SetDimensions(int w, int h)
	{
		mWidth = w;
		mHeight = h;
	}

	/// <summary>
	/// Local rectangle the widget covers (x0, y0, x1, y1), placed around the transform by the pivot.
	/// </summary>
	public Vector4 drawingDimensions
	{
		get
		{
			int p = (int)mPivot;
			float px = (p % 3) * 0.5f;
			float py = 1f - (p / 3) * 0.5f;
			float x0 = -px * mWidth;
			float y0 = -py * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	/// <summary>
	/// Fits the box collider, if any, to the widget's rectangle.
	/// </summary>
	public void ResizeCollider()
	{
		BoxCollider box = collider as BoxCollider;
		if (box == null) return;
		Vector4 d = drawingDimensions;
		box.center = new Vector3((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f, box.center.z);
		box.size = new Vector3(d.z - d.x, d.w - d.y, box.size.z);
	}

	// 画像はすべて中身のない代用品なので，ピクセルに合わせる大きさが無い（大きさはそのまま）
	public void MakePixelPerfect() { }
}

public abstract class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	[SerializeField] Flip mFlip = Flip.Nothing;

	public Flip flip { get { return mFlip; } set { mFlip = value; } }
}
