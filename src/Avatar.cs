/// <summary>
/// アバター取扱い
/// </summary>
public class Avatar : ConstantSprites
{
	private static Avatar inst;

	static Avatar()
	{
		// One shared instance is built before the class is first used, so the sprite file is
		// loaded once.
		inst = new Avatar();
	}

	/// <summary>
	/// 内容物を読み込んでイロイロする
	/// </summary>
	public Avatar()
	{
		load(UniversalConstants.AvatarSpritesFilePath);

		defaultKey = "2011";
	}

	/// <summary>
	/// 有名人顔画像設定
	/// </summary>
	public static void FillAvatar(UnityEngine.Transform t, int bpSetId)
	{
		var form = t.Find("Sprite2D_Avatar");
		// If there is no Sprite2D_Avatar child, the call does nothing.
		if (form == null) {
			return;
		}
		var sprite2D = form.GetComponent<UI2DSprite>();
		FillAvatar(sprite2D, bpSetId);
	}

	/// <summary>
	/// 有名人顔画像設定
	/// </summary>
	public static void FillAvatar(UI2DSprite sprite2D, int bpSetId)
	{
		// The bp set ID is turned into its decimal string, which is used as the sprite key.
		inst.fillSprite(sprite2D, bpSetId.ToString());
	}
}
