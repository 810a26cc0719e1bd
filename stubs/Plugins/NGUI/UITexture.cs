// Stand-in for NGUI's UITexture (outside library): holds its texture and UV rectangle; no rendering.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Rect uvRect { get { return mRect; } set { mRect = value; } }
}
