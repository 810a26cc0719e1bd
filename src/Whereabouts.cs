/*
 * Holds where a stage's avatar marker and name label are placed: the pointer direction, the sprite
 * flip, the text alignment and three local positions. Instances are built either from packed
 * values (a byte of three 2-bit fields, and ints holding two 16-bit coordinates) or from explicit
 * values. When no avatar position is given, it is the base position plus an offset chosen by
 * direction and flip. A static registry keyed by stage id hands out instances and falls back to
 * Default, and Lay applies one to the widgets under a transform.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ステージIDに対してアバターとテキストの場所を決定するクラス
/// </summary>
public class Whereabouts
{
    #region enum
    /// <summary>
    /// どっち向きの指？
    /// </summary>
    public enum AvatarDirection : byte {
        Down	= 0,
        Right	= 1,
        Up		= 2,
        Left	= 3
    }

    /// <summary>
    /// どっち向きの指だ？(垂直・水平・両方・無し)
    /// </summary>
    public enum AvatarFlip : byte
    {
        None            = 0,
        Horizontal      = 1,
        Vertical        = 2,
        Both            = 3
    }

    /// <summary>
    /// テキストのアラインメント設定
    /// </summary>
    public enum TextAlignment : byte {
        Left		= 0,
        Center		= 1,
        Right		= 2
    }
    #endregion

    #region properties
    public AvatarDirection Direction;
    public AvatarFlip Flip;
    public TextAlignment Alignment;
    public Vector2 BasePosition;
    public Vector2 AvatarPosition;
    public Vector2 TextPosition;
    #endregion

    #region constructor
    private Whereabouts() { }
    /// <summary>
    /// The avatar position is derived from BasePosition, Direction and Flip.
    /// </summary>
    public Whereabouts(byte zippedEnum, int zippedBasePos, int zippedTextPos) {
        unzip(zippedEnum, zippedBasePos, zippedTextPos);
        AvatarPosition = GetDefaultAvatarPosition(BasePosition, Direction, Flip);
    }

    /// <summary>
    /// The avatar position comes from its own packed int instead.
    /// </summary>
    public Whereabouts(byte zippedEnum, int zippedBasePos, int zippedTextPos, int zippedAvatarPos) {
        unzip(zippedEnum, zippedBasePos, zippedTextPos);
        AvatarPosition = unzipVec(zippedAvatarPos);
    }

    public Whereabouts(
        AvatarDirection direction,
        AvatarFlip flip,
        TextAlignment alignment,
        Vector2 basePos,
        Vector2 textPos
    ) {
        Vector2 avatarPos = GetDefaultAvatarPosition(basePos, direction, flip);
        initialize(direction, flip, alignment, basePos, textPos, avatarPos);
    }

    public Whereabouts(
        AvatarDirection direction,
        AvatarFlip flip,
        TextAlignment alignment,
        Vector2 basePos,
        Vector2 textPos,
        Vector2 avatarPos
    ) {
        initialize(direction, flip, alignment, basePos, textPos, avatarPos);
    }
    #endregion

    /// <summary>
    /// ステージ情報が無い場合の既定値.
    /// </summary>
    public static Whereabouts Default = new Whereabouts(
        AvatarDirection.Down,
        AvatarFlip.None,
        TextAlignment.Left,
        new Vector2(-20f, -54f),
        new Vector2(1f, -45f),
        new Vector2(-21f, -57f)
    );


    /// <summary>
    /// 特定ステージにおいて、Direction, Flipに対応したアバター位置オフセットを入れた配列.
    /// GetDefaultAvatarPosition(Vector2, AvatarDirection, AvatarFlip)から参照される.
    /// </summary>
    private static Vector2[] avatarOffset = new Vector2[] {
        new Vector2(-1f,  -3f),
        new Vector2( 1f,  -3f),
        new Vector2( 3f,  -1f),
        new Vector2( 0f,   0f),
        new Vector2( 0f,   0f),
        new Vector2( 0f,   0f),
        new Vector2(-3f,   2f),
        new Vector2(-3f,  -1f)
    };
    
    /// <summary>
    /// Stage id to placement, filled through Add and emptied with Clear.
    /// </summary>
    private static Dictionary<int, Whereabouts> info = new Dictionary<int, Whereabouts>();
    
    /// <summary>
    /// ステージの情報を返す、無ければ Default を返す
    /// </summary>
    /// <param name="stageId">ステージID</param>
    /// <returns>Stage Info</returns>
    public static Whereabouts Get(int stageId) {
        // Unknown ids get the shared Default instance. Its fields are public, so changing the
        // returned object changes the placement for every unregistered stage.
        return info.ContainsKey(stageId) ? info[stageId] : Default;
    }

    /// <summary>
    /// 辞書にステージ情報を登録
    /// </summary>
    /// <param name="stageId">ステージID</param>
    /// <param name="wa">WhereAbouts</param>
    public static void Add(int stageId, Whereabouts wa) {
        // Dictionary.Add throws ArgumentException if the stage id is already registered.
        info.Add(stageId, wa);
    }

    public static void Clear() {
        info.Clear();
    }

    /// <summary>
    /// Zip された情報を解凍, 初期化
    /// </summary>
    private void unzip(byte zippedEnum, int zippedBasePos, int zippedTextPos) {
        // Bits 5-4 hold Direction, bits 3-2 Flip and bits 1-0 Alignment; for example 0x36 gives
        // Left, Horizontal and Right.
        Direction   = (AvatarDirection)(byte)((zippedEnum & 0x30) >> 4);
        Flip        = (AvatarFlip)(byte)((zippedEnum & 0x0C) >> 2);
        Alignment   = (TextAlignment)(byte)(zippedEnum & 0x03);
        BasePosition= unzipVec(zippedBasePos);
        TextPosition= unzipVec(zippedTextPos);
    }
   
    /// <summary>
    /// Short 2つで Zip された 座標を解凍
    /// </summary>
    private static Vector2 unzipVec(int zipped) {
        // BitConverter uses the machine's byte order. On little-endian hardware, bytes 2-3 are the
        // high 16 bits and become x, and bytes 0-1 are the low half and become y, so 0x0005FFFE
        // gives (5, -2).
        byte[] raw = BitConverter.GetBytes(zipped);
        return new Vector2(
            (float)BitConverter.ToInt16(raw, 2),
            (float)BitConverter.ToInt16(raw, 0)
        );
    }

    /// <summary>
    /// The index starts at direction times two. A vertical flip toggles bits 2 and 0, and a
    /// horizontal flip toggles bit 0, so the index stays within 0 to 7. For Right with a vertical
    /// flip the index goes 2, then 6, then 7, giving offset (-3, -1). Down with no flip uses index
    /// 0, so base (-20, -54) yields (-21, -57), the same avatar position Default passes.
    /// </summary>
    public static Vector2 GetDefaultAvatarPosition(Vector2 basePosition, AvatarDirection direction, AvatarFlip flip) {
        bool hflip = ((byte)flip & (byte)AvatarFlip.Horizontal) > 0;
        bool vflip = ((byte)flip & (byte)AvatarFlip.Vertical) > 0;
        int offsetIndex = (byte)direction << 1;
        if(vflip) offsetIndex = negateBit(negateBit(offsetIndex, 2), 0);
        if(hflip) offsetIndex = negateBit(offsetIndex, 0);
        return basePosition + avatarOffset[offsetIndex];
    }
	
    /// <summary>
    /// Toggles bit n, the same as XOR with 1 &lt;&lt; n; value 2 with n 0 gives 3.
    /// </summary>
    private static int negateBit(int value, byte n) {
        int mask = 1 << n;
        return (value & ~mask) | (~value & mask);
    }
    
    private void initialize(
        AvatarDirection direction,
        AvatarFlip flip,
        TextAlignment alignment,
        Vector2 basePos,
        Vector2 textPos,
        Vector2 avatarPos
    ) {
        Direction           = direction;
        Flip                = flip;
        Alignment           = alignment;
        BasePosition        = basePos;
        TextPosition        = textPos;
        AvatarPosition      = avatarPos;
    }
	
	/// <summary>
	/// UserFriend に記録された情報に基づいて配置を決定
	/// </summary>
    public void Lay(Transform t, UserFriend uf) {
    	// Picks the three widgets by name from the direct children. All three must exist, since
    	// each is dereferenced below.
    	UISprite baseSprite = null;
        UI2DSprite avatar = null;
        UILabel nameLabel = null;
        foreach(Transform trans in t) {
       		string nameOfObject = trans.name;
       		if(nameOfObject == "Sprite_AvatarBase") {
	    		baseSprite = trans.GetComponent<UISprite>();
    		} else if(nameOfObject == "Sprite2D_Avatar") {
    			avatar = trans.GetComponent<UI2DSprite>();
    		} else if(nameOfObject == "Label_Name") {
    			nameLabel = trans.GetComponent<UILabel>();
    		} else continue;
    	}
        	
    	// Direction values 0 to 3 rotate the base by 0, 90, 180 or 270 degrees about z.
    	baseSprite.transform.localRotation = Quaternion.Euler(0f, 0f, (byte)(byte)Direction * 90);
        // The cast goes by numeric value, so None, Horizontal, Vertical and Both line up with
        // NGUI's Flip values 0 to 3.
        baseSprite.flip = (UIBasicSprite.Flip)Flip;
        baseSprite.transform.localPosition = BasePosition;
    	
        Avatar.FillAvatar(avatar, uf.bpSetId);
        avatar.transform.localPosition = AvatarPosition;
    	
    	// Adding 3 moves Left, Center and Right to NGUI's Pivot values 3, 4 and 5, which are the
    	// Left, Center and Right pivots.
    	nameLabel.pivot = (UIWidget.Pivot)(byte)(Alignment + 3);
    	nameLabel.text = uf.name;
    	nameLabel.transform.localPosition = TextPosition;
	}
	
    #region opearator
    /// <summary>
    /// Two nulls compare equal, and a null against a non-null compares unequal.
    /// </summary>
    public static bool operator == (Whereabouts wa1, Whereabouts wa2) {
        if((object)wa1 == null || (object)wa2 == null)
            return (object)wa1 == (object)wa2;
        
        // Unity's Vector2 == treats vectors within a tiny distance as equal, so positions compare
        // approximately.
        return wa1.Direction == wa2.Direction &&
        wa1.Flip == wa2.Flip &&
        wa1.Alignment == wa2.Alignment &&
        wa1.BasePosition == wa2.BasePosition &&
        wa1.AvatarPosition == wa2.AvatarPosition &&
        wa1.TextPosition == wa2.TextPosition;
    }

    public static bool operator != (Whereabouts wa1, Whereabouts wa2) {
        return !(wa1 == wa2);
    }
    #endregion
}
