using UnityEngine;

/// <summary>
/// まっすぐ上へ飛ぶ弾（Prefabs/Stage/Bullets/NormalBullet, NormalBullet_L, Laser）。
/// 速さは Rigidbody に乗せるので、プールへ戻るとき BaseBullet.OnDisable が止める。
/// 画面の上（y 3）を越えると BaseBullet.Update が消す。
/// </summary>
public class NormalBullet : BaseBullet
{
	protected const float SPEED = 6.0f;

	public override void Awake()
	{
		// 軌跡のパーティクルを持つ子
		childName = "eff";
		base.Awake();
	}

	public override void Play()
	{
		base.Play();
		rigidbody.velocity = new Vector3(0, SPEED, 0);
	}
}
