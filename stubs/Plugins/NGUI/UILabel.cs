// Stand-in for NGUI's UILabel (outside library): holds its text and text settings; no rendering.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] int mSpacingX;

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
	public int spacingX { get { return mSpacingX; } set { mSpacingX = value; } }
}
