/*
 * Base component for a rectangular region whose four edges are child transforms named Anchor_Top,
 * Anchor_Left, Anchor_Bottom and Anchor_Right, looked up on Awake. Top, Left, Bottom and Right
 * read those children's local positions as integers and write them back, rechecking an anchor that
 * is a PassiveTransformAnchorPoint after each write. Dock finds the edge of this zone that faces
 * the given side and passes it to target.Register. Register attaches that edge as a trigger to the
 * target's anchor on that side, with an offset of the given distance pointing outward.
 */
using UnityEngine;
using System;

/// <summary>
/// 上下左右のアンカーで範囲を表すウィジェット領域の抽象クラス
/// </summary>
public abstract class WidgetZone : MonoBehaviour
{
	/// <summary>
	/// These values index the anchor and offset arrays in Dock and Register, so their order must
	/// stay Top, Left, Bottom, Right.
	/// </summary>
	public enum DockFrom
	{
		Top = 0,
		Left = 1,
		Bottom = 2,
		Right = 3,
	}

	protected TransformAnchorPoint topAnchor;
	protected TransformAnchorPoint leftAnchor;
	protected TransformAnchorPoint bottomAnchor;
	protected TransformAnchorPoint rightAnchor;


	public int Top
	{
		// Convert.ToInt32 rounds half to even: y = 10.5 reads as 10 and 11.5 reads as 12.
		get { return Convert.ToInt32(this.topAnchor.transform.localPosition.y); }
		set
		{
			// Writing replaces the whole local position, so x and z become 0; the same holds for
			// the other three setters on their free axes.
			this.topAnchor.transform.localPosition = new Vector3(0f, value);
			if (this.topAnchor is PassiveTransformAnchorPoint)
			{
				(this.topAnchor as PassiveTransformAnchorPoint).Check();
			}
		}
	}

	public int Left
	{
		get { return Convert.ToInt32(this.leftAnchor.transform.localPosition.x); }
		set
		{
			this.leftAnchor.transform.localPosition = new Vector3(value, 0f);
			if (this.leftAnchor is PassiveTransformAnchorPoint)
			{
				(this.leftAnchor as PassiveTransformAnchorPoint).Check();
			}
		}
	}

	public int Bottom
	{
		get { return Convert.ToInt32(this.bottomAnchor.transform.localPosition.y); }
		set
		{
			this.bottomAnchor.transform.localPosition = new Vector3(0f, value);
			if (this.bottomAnchor is PassiveTransformAnchorPoint)
			{
				(this.bottomAnchor as PassiveTransformAnchorPoint).Check();
			}
		}
	}

	public int Right
	{
		get { return Convert.ToInt32(this.rightAnchor.transform.localPosition.x); }
		set
		{
			this.rightAnchor.transform.localPosition = new Vector3(value, 0f);
			if (this.rightAnchor is PassiveTransformAnchorPoint)
			{
				(this.rightAnchor as PassiveTransformAnchorPoint).Check();
			}
		}
	}


	protected void Awake()
	{
		findDefaultAnchorObjects();
	}


	/// <summary>
	/// 指定方向の反対側のアンカーを，対象の領域へドッキングさせる
	/// </summary>
	public void Dock(WidgetZone target, DockFrom direction, float distance)
	{
		// Picks the opposite edge: direction Top (0) takes this zone's bottom anchor, and Left
		// takes its right anchor. A missing anchor makes the call do nothing.
		TransformAnchorPoint trigger = new TransformAnchorPoint[] { this.bottomAnchor, this.rightAnchor, this.topAnchor, this.leftAnchor }[(int)direction];
		if (trigger == null) { return; }

		target.Register(trigger, direction, distance);
	}


	/// <summary>
	/// 指定方向のアンカーへ，トリガーとなるアンカーを登録
	/// </summary>
	public void Register(TransformAnchorPoint trigger, DockFrom direction, float distance)
	{
		int index = (int)direction;
		// Here the index picks the target's own edge on that side, and a missing one is skipped.
		TransformAnchorPoint anchor = new TransformAnchorPoint[] { this.topAnchor, this.leftAnchor, this.bottomAnchor, this.rightAnchor }[index];
		if (anchor == null) { return; }

		// Offsets point away from the zone: Top gives (0, +d), Left (-d, 0), Bottom (0, -d), Right
		// (+d, 0). Dock(target, Bottom, 20) registers this zone's top anchor on the target's
		// bottom anchor with offset (0, -20).
		Vector3 offset = new Vector3[]
		{
			new Vector3(0f, distance),
			new Vector3(-distance, 0f),
			new Vector3(0f, -distance),
			new Vector3(distance, 0f)
		}[index];
		anchor.Register(trigger, offset);
	}


	protected void findDefaultAnchorObjects()
	{
		findAnchorObject(ref this.topAnchor, "Anchor_Top");
		findAnchorObject(ref this.leftAnchor, "Anchor_Left");
		findAnchorObject(ref this.bottomAnchor, "Anchor_Bottom");
		findAnchorObject(ref this.rightAnchor, "Anchor_Right");
	}


	protected void findAnchorObject(ref TransformAnchorPoint anchor, string name)
	{
		// Transform.Find with a plain name searches direct children only. A missing child leaves
		// the field as it was.
		Transform t = this.transform.Find(name);
		if (t != null)
		{
			anchor = t.GetComponent<TransformAnchorPoint>();
		}
	}
}
