/*
 * An enemy that shoots on a turn countdown: every TurnEnd notification lowers count, and when it
 * reaches zero the enemy asks TileManager for a normal tile and, if one exists, spawns an
 * EnemyBullet aimed at it and restarts the countdown at five turns. Start links the HP gauge and
 * registers for its notifications before any turn ends.
 */
using UnityEngine;

public class Enemy10100 : BaseEnemy
{
    const int START_ATTACK_TIMER = 2;   //出現した時のカウント
    const int ATTACK_TIMER = 5;         //出現した後のカウント
    int count;

    public Enemy10100()
    {
    }
    public override void Awake()
    {
        // Set before base.Awake, so the first shot comes after two turn ends, e.g. 2 → 1 → 0.
        count = START_ATTACK_TIMER;
        base.Awake();
    }
    public override void Start()
    {
        moveTimer = 0;
        posY = targetY = this.transform.position.y;

        gauge = transform.FindChild("Gauge").GetComponent<Gauge>();
        gauge.Setup(Hp, MaxHp, HpBar);


        base.Start();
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

    public override void OnMouseUp() {
        base.OnMouseUp();
    }

    public override void OnTriggerEnter(Collider hit) {
        base.OnTriggerEnter(hit);
    }


    public override void Attack(StageEntity target)
    {
        GameObject b = Utility.InstantiateResources("Prefabs/Stage/Bullets/EnemyBullet");
        b.transform.localPosition = transform.localPosition - new Vector3(0, 0, 1);
        b.GetComponent<EnemyBullet>().SetTarget(target);
    }

    public override void TurnEnd(NotificationCenter.Notification param)
    {
        count--;
        if(count <= 0)
        {
            StageEntity target = TileManager.Instance.SelectNormalTile();
            if (target == null)
            {
                // No tile to aim at: retry on the very next turn end instead of waiting a full
                // cycle.
                count = 1;
            }
            else
            {
                Attack(target);
                count = ATTACK_TIMER;
            }
        }

    }
}
