/*
 * Bullet that takes the current lock-on target when fired. While that target is active, each frame
 * it steers straight toward it at SPEED.
 */
using UnityEngine;

/// <summary>
/// ロックオン中の敵を追う弾（Prefabs/Stage/Bullets/HomingBullet, HomingBullet_L）。
/// BaseBullet はホーミング弾を targetObject 以外には当てないので、撃った時のロックオン相手を targetObject にする。
/// 相手が消えたらまっすぐ上へ抜ける。
/// </summary>
public class HomingBullet : NormalBullet
{
	public override void Play()
	{
		base.Play();
		targetObject = bulletManager.GetCurrentLockOnTarget();
	}

	public override void Update()
	{
		if (targetObject != null && targetObject.activeInHierarchy)
		{
			Vector3 to = targetObject.transform.position - transform.position;
			// Ignores depth so that steering stays in the screen plane.
			to.z = 0;
			rigidbody.velocity = to.normalized * SPEED;
		}
		base.Update();
	}
}
