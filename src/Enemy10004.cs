/*
 * Enemy variant whose behavior comes entirely from BaseEnemy. Its Start adds an HP gauge bound to
 * master values and subscribes to the notifications.
 */
using UnityEngine;

public class Enemy10004 : BaseEnemy
{
    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        moveTimer = 0.0f;
        posY = targetY = transform.position.y;

        // Gauge setup depends on Hp, MaxHp and HpBar being filled by Setup before Start.
        gauge = transform.FindChild("Gauge").GetComponent<Gauge>();
		gauge.Setup(Hp, MaxHp, HpBar);

        // The base start then sets moveTimer to 20 and takes posY and targetY from the current
        // height.
        base.Start();

        // TurnEnd, OnLockOn and the two line-state names are handled by BaseEnemy methods of those
        // names.
        NotificationCenter.DefaultCenter.AddObserver(this, "OnUseItem_TimeStop");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnLockOn");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnChangeState_Approach");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnChangeState_Kidnapping");
        NotificationCenter.DefaultCenter.AddObserver(this, "TurnEnd");
    }

    public override void Update()
    {
        base.Update();
    }

    public override void OnMouseUp()
    {
        base.OnMouseUp();
    }

    /// <summary>
    /// 接触判定
    /// 当たった宝と誘拐開始
    /// </summary>
    /// <param name="hit">Hit.</param>
    public override void OnTriggerEnter(Collider hit)
    {
        base.OnTriggerEnter(hit);
    }
}
