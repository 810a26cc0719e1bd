/*
 * Base for a slot that shows one UserBp. Setting Data redraws the level label, the level plate and
 * the avatar, and each subclass decides in empty how a slot without data looks. Child widgets are
 * found by name on first access and then cached. Exchange swaps data through the Data setter so
 * both slots redraw. The press methods tint the avatar sprite, and ClearTween puts it back to
 * white.
 */
using UnityEngine;

/// <summary>
/// おばけアイテム
/// </summary>
public abstract class BpItem : MonoBehaviour
{
    /// <summary>
    /// アイテム通常色
    /// </summary>
    protected static Color itemNormalColor = Color.white;
    /// <summary>
    /// アイテム押下色
    /// </summary>
    protected static Color itemPressedColor = new Color(183 / 255f, 163 / 255f, 123 / 255f);
    /// <summary>
    /// アイテムが色変化にかかる時間
    /// </summary>
    protected static float itemColorTransitionTime = 0.2f;

    private UI2DSprite sprite2D;
    private UILabel labelLevel;
    private UILabel labelLevelText;
    private UISprite spriteLevel;

    protected UserBp data;

    /// <summary>
    /// 2Dスプライトのプロパティ解決
    /// </summary>
    protected UI2DSprite Sprite2D
    {
        get
        {
            // Cached on first use. The child must exist, because if Find returns null the
            // GetComponent call throws.
            if (this.sprite2D == null) {
                this.sprite2D = transform.Find("Sprite2D_Avatar").GetComponent<UI2DSprite>();
            }
            return this.sprite2D;
        }
    }

    /// <summary>
    /// レベル情報ラベルのプロパティ解決
    /// </summary>
    protected UILabel LabelLevel
    {
        get
        {
            if (this.labelLevel == null) {
                this.labelLevel = base.transform.Find("Label_Level").GetComponent<UILabel>();
            }
            return this.labelLevel;
        }
    }

    /// <summary>
    /// レベル情報ラベルのテキスト「Lv」のプロパティ解決
    /// </summary>
    protected UILabel LabelLevelText
    {
        get
        {
            if (this.labelLevelText == null) {
                this.labelLevelText = base.transform.Find("Label_LevelText").GetComponent<UILabel>();
            }
            return this.labelLevelText;
        }
    }

    /// <summary>
    /// レベル情報スプライトのプロパティ解決
    /// </summary>
    protected UISprite SpriteLevel
    {
        get
        {
            if (this.spriteLevel == null) {
                this.spriteLevel = base.transform.Find("Sprite_Level").GetComponent<UISprite>();
            }
            return this.spriteLevel;
        }
    }

    /// <summary>
    /// おばけのデータ
    /// </summary>
    public virtual UserBp Data
    {
        get { return this.data; }
        set
        {
            // Every assignment redraws, even when the same value is assigned again.
            this.data = value;
            UpdateInfo();
        }
    }

    /// <summary>
    /// 表示情報の更新
    /// </summary>
    public virtual void UpdateInfo()
    {
        // The level widgets are updated first in both cases. An empty slot hides them and then
        // hands off to the subclass's empty.
        this.updateLevel();
        if (this.data == null) {
            this.empty();
        } else {
            Avatar.FillAvatar(Sprite2D, this.data.bpSetId);
        }
    }

    /// <summary>
    /// レベル表示の更新
    /// </summary>
    protected void updateLevel()
    {
        bool isVoid = (this.data == null);
        // All three level widgets are hidden together when there is no data and shown otherwise.
        LabelLevel.gameObject.SetActive(!isVoid);
        LabelLevelText.gameObject.SetActive(!isVoid);
        SpriteLevel.gameObject.SetActive(!isVoid);
        if (isVoid) return;

        LabelLevel.text = this.data.level.ToString();
        // A level at or above the master maxLevel shows the max plate: with maxLevel 50, level 50
        // shows levelplate_max and level 49 shows levelplate_normal.
        SpriteLevel.spriteName = (this.data.level >= this.data.data.maxLevel)
            ? "levelplate_max"
            : "levelplate_normal";
    }

    /// <summary>
    /// クリア表示
    /// </summary>
    protected abstract void empty();

    /// <summary>
    /// バトルおばけの選択可否
    /// </summary>
    public virtual bool canSelect()
    {
        return true; // 普通はおばけを持っていれば選択できる
    }

    /// <summary>
    /// バトルおばけの選択処理
    /// </summary>
    public virtual void Select()
    {
    }

    /// <summary>
    /// バトルおばけの選択解除
    /// </summary>
    public virtual void Deselect()
    {
        // 特に無
    }

    /// <summary>
    /// バトルおばけの選択処理後
    /// </summary>
    protected virtual void postSelect()
    {
    }

    /// <summary>
    /// おばけ交換の可否
    /// </summary>
    /// <param name="counterpart">相手のおばけアイテム</param>
    public virtual bool canExchange(BpItem counterpart)
    {
        return true; // 基本交換可能
    }

    /// <summary>
    /// おばけ交換処理
    /// </summary>
    /// <param name="counterpart">相手のおばけアイテム</param>
    public virtual void Exchange(BpItem counterpart)
    {
        // The swap goes through the Data property, so each side runs UpdateInfo. Swapping with an
        // empty slot moves the bp over and leaves this slot empty.
        var tmp = Data;
        Data = counterpart.Data;
        counterpart.Data = tmp;
    }

    /// <summary>
    /// おばけ交換後の処理
    /// </summary>
    protected virtual void postExchange()
    {
    }

    /// <summary>
    /// アイテム押下時の色変化開始処理
    /// </summary>
    public virtual void TweenColorOnPressDown()
    {
        // Starts a tint toward the pressed colour over itemColorTransitionTime seconds (0.2), and
        // TweenColorOnPressUp tints back toward white the same way.
        TweenColor.Begin(Sprite2D.gameObject, itemColorTransitionTime, itemPressedColor);
    }

    /// <summary>
    /// アイテムを離したときの色変化開始処理
    /// </summary>
    public virtual void TweenColorOnPressUp()
    {
        TweenColor.Begin(Sprite2D.gameObject, itemColorTransitionTime, itemNormalColor);
    }

    /// <summary>
    /// 色変化を止める（通常色に戻す）
    /// </summary>
    public void ClearTween()
    {
        // Any running colour tween is destroyed at once before white is forced, so the sprite is
        // not left partway through a tint.
        var tweenColor = Sprite2D.GetComponent<TweenColor>();
        if (tweenColor != null) {
            GameObject.DestroyImmediate(tweenColor);
        }
        Sprite2D.color = Color.white;
    }
}
