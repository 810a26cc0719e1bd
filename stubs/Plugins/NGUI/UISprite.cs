// Stand-in for NGUI's UISprite and UIAtlas (outside library): the sprite holds its atlas and sprite name; no rendering.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}
