// Stand-in for NGUI's UI2DSprite (outside library): holds its Unity sprite; no rendering.
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
	[SerializeField] Sprite mSprite;

	public Sprite sprite2D { get { return mSprite; } set { mSprite = value; } }
}
