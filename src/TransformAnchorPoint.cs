/*
 * Chains points so that moving one moves the others. Each LateUpdate a point sets its own local
 * position from the owner function, if any. It then places every registered follower at its own
 * position plus offset and has that follower propagate in turn, so a whole chain settles in one
 * frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ウィジェット領域の端を表す点．
/// Own で自分の位置を決める関数を持ち，Register で自分に付いてくる点（trigger）を登録する．
/// 毎フレーム自分の位置を決め直し，付いてくる点を自分の位置 + offset へ動かす．
/// </summary>
public class TransformAnchorPoint : MonoBehaviour
{
	private class Follower
	{
		public TransformAnchorPoint point;
		public Vector3 offset;
	}

	private Func<Vector3> owner;
	private List<Follower> followers = new List<Follower>();

	/// <summary>
	/// 自分の位置（親の座標系）を決める関数
	/// </summary>
	public void Own(Func<Vector3> owner)
	{
		this.owner = owner;
	}

	/// <summary>
	/// trigger を自分の位置 + offset に付いてこさせる
	/// </summary>
	public void Register(TransformAnchorPoint trigger, Vector3 offset)
	{
		Follower f = new Follower();
		f.point = trigger;
		f.offset = offset;
		this.followers.Add(f);
	}

	protected virtual void LateUpdate()
	{
		propagate();
	}

	protected void propagate()
	{
		Transform t = this.transform;
		if (this.owner != null)
		{
			t.localPosition = this.owner();
		}
		foreach (Follower f in this.followers)
		{
			// 別の領域の点なので，ワールド座標を介して相手の親の座標系に直す
			Vector3 world = t.parent.TransformPoint(t.localPosition + f.offset);
			Transform ft = f.point.transform;
			ft.localPosition = ft.parent.InverseTransformPoint(world);
			// If the follower has its own owner function, this call overwrites the position just
			// set above with the owner's result.
			f.point.propagate();
		}
	}
}
