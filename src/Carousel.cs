using UnityEngine;

/// <summary>
/// 対象の UITexture に num 枚の画像を順に見せるカルーセルの基底．
/// 画像は届いた順に SetImage で枠へ入り，set(idx) で idx 枚目を見せる．
/// </summary>
public abstract class Carousel
{
	protected UITexture target;
	protected int num;
	protected Texture2D[] images;
	protected int crt;						// 今見せている枠
	protected Texture defaultTexture;		// 画像が届く前に対象が持っていたテクスチャ

	public Carousel(UITexture target, int num)
	{
		this.target = target;
		this.num = num;
		this.images = new Texture2D[num];
		this.crt = 0;
		this.defaultTexture = target != null ? target.mainTexture : null;
	}

	protected bool isLegalIndex(int idx)
	{
		return 0 <= idx && idx < this.num;
	}

	public virtual void SetImage(Texture2D tex, int idx)
	{
		if (isLegalIndex(idx))
		{
			this.images[idx] = tex;
		}
	}

	/// <summary>
	/// 次の画像へ
	/// </summary>
	public abstract void MoveNext();

	/// <summary>
	/// 止める．届いた画像は手放す
	/// </summary>
	public virtual void Stop()
	{
		this.images = new Texture2D[this.num];
	}

	protected abstract void set(int idx);
}
