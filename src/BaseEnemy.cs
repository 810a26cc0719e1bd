/*
 * Drives one enemy that descends its line toward treasure, grabs the treasure on contact, and
 * climbs away with it while taking hits until its HP runs out. Each turn, Move shifts a target
 * height, and Update eases toward it in fixed 1/60-second steps through CtrlNormal or CtrlDamage,
 * chosen by ctrlmode. State changes spread through NotificationCenter posts to enemies sharing a
 * LineId, handled by OnChangeState_Approach and OnChangeState_Kidnapping. Setup fills HP and
 * speeds from master data and has to run before Start, which reads them. A time-stop flag, polled
 * from ItemManager every frame, freezes both movement and animation.
 */
using UnityEngine;
using System.Collections;

public class BaseEnemy : GameEntity {

    /// <summary>
    /// Multiplier applied to the per-turn step while StageScene reports fever; for example, a step
    /// of -0.05 becomes -0.015.
    /// </summary>
    private const float FEVER_ENEMY_SPEED_RATE = 0.3f;

    protected float defaultMoveY;

    protected float moveY;
    /// <summary>
    /// Fixed steps left to reach targetY. CtrlNormal divides the remaining distance by it, so 30
    /// spreads one turn's move over half a second at 60 steps per second.
    /// </summary>
    protected float moveTimer;
    protected float posY;
    /// <summary>
    /// Height the enemy eases toward. Move shifts it each turn, and Damage pushes it back.
    /// </summary>
    protected float targetY;

    protected float treasurePosY;
    protected float targetTreasureY;
    /// <summary>
    /// Treasure height minus enemy height at the moment of capture, kept so the treasure rides at
    /// the same relative height.
    /// </summary>
    protected float treasureOfsY;

    public enum State
    {
        Approach,     // 接近
        Kidnapping    // 拉致
    }
    protected State state;

    public enum CtrlMode
    {
        Normal,      // 通常
        Damage,      // ダメージ
        Dead         // 死亡
    }
    protected CtrlMode ctrlmode;

    /// <summary>
    /// Per-turn speeds from Setup. moveDown is negative (downward), moveUp is positive, and
    /// moveKnockback scales the impulse of a hit.
    /// </summary>
    private float moveDown;
    private float moveUp;
    private float moveKnockback;

    private bool isTimeStop;
    /// <summary>
    /// Previous frame's time-stop flag, compared in Update to catch the frame the stop ends.
    /// </summary>
    private bool isTimeStopOld;

    protected Gauge gauge;

    public BaseTreasure targetTreasure;

    private GameObject lockonEffect;
    private bool isLockOn;

    private Animation animation;
    private StageScene stageScene;
    private ItemManager itemManager;

    /// <summary>
    /// Real time not yet consumed, carried between frames toward the next fixed step.
    /// </summary>
    private float delta;

    public int UniqueId { get; set; }
    public int EnemyId { get; set; }
    public int Hp { get; set; }
    public int MaxHp { get; set; }
    public int HpBar { get; private set; }
    public int LineId { get; set; }
    public bool IsDead { get; private set; }

    public int RewardScore { get; set; }
    public int RewardExp { get; set; }
    public int RewardGold { get; set; }
    
    /// <summary>
    /// Local y at death, negated when the enemy died while carrying treasure.
    /// </summary>
    public float deadHeight {get; set;}
    
    /// <summary>
    /// Counts hits that got through; hits taken while already dead are not counted.
    /// </summary>
    public int DamageCount{get; private set;}
    
    public virtual void Awake()
    {
        targetTreasure = null;
        lockonEffect = null;
        delta = 0.0f;
        DamageCount = 0;

        state = State.Approach;
        IsDead = false;

        // Awake requires an object named "Scene" holding a StageScene, plus an ItemManager
        // somewhere in the scene.
        animation = GetComponent<Animation>();
        stageScene = GameObject.Find("Scene").GetComponent<StageScene>();
        itemManager = FindObjectOfType<ItemManager>();
    }

    public virtual void Start()
    {
        defaultMoveY = moveY;
        // Starts the descent speed from moveDown, which Setup must already have filled.
        moveY = moveDown;
        moveTimer = 20.0f;

        posY = targetY = transform.position.y;

        transform.Translate(new Vector3(0f, FEVER_ENEMY_SPEED_RATE, 0f));

        // Both flags start equal, so the first Update sees no false stop-to-run transition. An
        // enemy spawned during a stop starts frozen.
        isTimeStopOld = isTimeStop = itemManager.IsTimeStop;
        if (isTimeStop)
        {
            animation.Stop();
        }
    }

    public virtual void Update()
    {
        isTimeStopOld = isTimeStop;
        isTimeStop = itemManager.IsTimeStop;

        // Runs only on the frame the time stop ends, restarting the animation that was stopped
        // below.
        if (!isTimeStop && isTimeStopOld)//true→false
        {
            animation.Play();
        }

        if (isTimeStop)
        {
            animation.Stop();
            // Returning before delta grows means no catch-up steps pile up during the stop.
            return;
        }
        delta += Time.deltaTime;

        // Turns elapsed time into whole 1/60-second steps and keeps the remainder; for example,
        // delta 0.04 gives count 2 and leaves about 0.0067.
        int count = (int)(delta / 0.016666668f);
        delta -= (count * 0.016666668f);

        if (count < 1)
        {
            // A short frame still runs one step and drops its partial time, so at more than 60
            // frames per second the enemy moves faster than real time.
            count = 1;
            delta = 0;
        }
        if (count > 4) //最大4コマまでしか進ませない
        {
            // Long frames are capped at four steps and their extra time is dropped, so after a
            // hitch the enemy falls behind instead of jumping.
            count = 4;
            delta = 0f;
        }


        for (int i = 0; i < count; ++i)
        {

            // Each step dispatches on ctrlmode. Dead goes through CtrlDamage(1), which eases the
            // enemy and then deactivates it.
            switch (ctrlmode)
            {
                case CtrlMode.Normal:
                    CtrlNormal();
                    break;
                case CtrlMode.Damage:
                    CtrlDamage(0);
                    break;
                case CtrlMode.Dead:
                    CtrlDamage(1);
                    break;
            }
        }

    }

    public virtual void OnDisable()
    {
        // Stops iTween tweens on this object and its children whenever it is disabled, including
        // on death.
        iTween.Stop(gameObject, true);
    }

    /// <summary>
    /// 接触判定
    /// 当たった宝と誘拐開始
    /// </summary>
    /// <param name="hit">Hit.</param>
    public virtual void OnTriggerEnter(Collider hit)
    {
        // No state check is needed here, because Kidnap itself refuses treasure that is already
        // snatched or released.
        if (hit.CompareTag("Treasure"))
        {
            BaseTreasure treasure = hit.gameObject.GetComponent<BaseTreasure>();
            Kidnap(treasure);
        }
    }

    public virtual void OnTriggerStay(Collider hit)
    {
        // Keeps retrying the grab while this enemy is approaching empty-handed, for treasure that
        // stays inside the trigger.
        if (targetTreasure == null && state == State.Approach)
        {
            if (hit.CompareTag("Treasure"))
            {
                BaseTreasure treasure = hit.gameObject.GetComponent<BaseTreasure>();

                if (!treasure.IsSnatched && !treasure.IsReleased)
                {
                    Kidnap(treasure);
                }
            }
        }

    }
    
    public virtual void OnMouseUp()
    {
        // Posts this enemy's own GameObject under "target", which OnLockOn later compares against.
        NotificationCenter.DefaultCenter.PostNotification(this, "OnUseLockOnSelected",
            new System.Collections.Hashtable(){
                {"target", gameObject}
            });
    }

    /// <summary>
    /// エネミーマスターから情報を設定
    /// </summary>
    public void Setup()
    {
        DataEnemy enemy = Common.masterData.GetDataEnemy(EnemyId);
        
        Hp = MaxHp = enemy.maxHp;
        HpBar = enemy.hpBar;
        // Master speeds are in hundredths; for example, moveDown 5 gives -0.05 per turn, negated
        // so that descent is downward.
        moveDown = -(enemy.moveDown / 100.0f);
        moveUp = (enemy.moveUp / 100.0f);
        moveKnockback = (enemy.moveKnockBack / 100.0f);

        var bonusUpRate = 0.0f;
        var bonusDownRate = 0.0f;

        // Skill totals are percentages summed into one rate per direction. MeisanGetsHeavy lowers
        // only the climb rate.
        if (BPSkill.HasSkill(BPSkill.Kinds.EnemySpeedUp))
        {
            var increaseParam = BPSkill.GetTotalParam(BPSkill.Kinds.EnemySpeedUp);
            bonusUpRate += increaseParam;
            bonusDownRate += increaseParam;
        }

        if (BPSkill.HasSkill(BPSkill.Kinds.EnemySpeedDown))
        {
            var decreaseParam = BPSkill.GetTotalParam(BPSkill.Kinds.EnemySpeedDown);
            bonusUpRate -= decreaseParam;
            bonusDownRate -= decreaseParam;
        }

        if (BPSkill.HasSkill(BPSkill.Kinds.MeisanGetsHeavy))
        {
            bonusUpRate -= BPSkill.GetTotalParam(BPSkill.Kinds.MeisanGetsHeavy);
        }

        // Applies each rate proportionally; for example, moveUp 0.04 with a net +25 becomes 0.05,
        // and with -25 becomes 0.03.
        moveUp += moveUp * (bonusUpRate / 100.0f);
        moveDown += moveDown * (bonusDownRate / 100.0f);

        RewardScore = enemy.rewardScore;
    }

    public virtual void Attack(StageEntity target)
    {

    }

    public State GetCurrentState()
    {
        return this.state;
    }

    public bool IsBoss()
    {
        // Boss ids end in 100 within each block of 10000; for example, 10100 is a boss and 10001
        // is not.
        return (EnemyId % 10000) == 100;
    }


    /// <summary>
    /// 宝を誘拐
    /// 共通部分
    /// </summary>
    /// <param name="treasure">Treasure.</param>
    public void Kidnap(BaseTreasure treasure)
    {
        // Setting IsSnatched first makes other enemies' trigger checks skip this treasure.
        if (!treasure.IsSnatched && !treasure.IsReleased)
        {
            treasure.IsSnatched = true;

            // アニメーションがあるかどうか
            var anim = treasure.GetComponent<Animation>();
            if (!anim.enabled)
            {
                // When the treasure's own Animation is disabled, the Animation on its child "root"
                // is used instead.
                anim = treasure.transform.FindChild("root").gameObject.GetComponent<Animation>();
            }
            if (anim.GetClipCount() > 0)
            {
                anim.Play("Damage000");
            }


            targetTreasure = treasure;
            Vector3 help;
            help = treasure.transform.localPosition;
            help.y += 0.2f;
            help.z -= 1.0f;
            treasure.HelpEffect(help);//宝の上に？を表示


            //宝の高さオフセットを求める
            treasureOfsY = treasure.transform.localPosition.y - transform.localPosition.y;
            // The treasure target starts at the enemy target plus the offset, so both shift by the
            // same step each turn.
            targetTreasureY = targetY + treasureOfsY;

            // Zeroing the timer halts any easing in progress until Move sets a new target.
            moveTimer = 0.0f;

            this.state = State.Kidnapping;
            // Registered enemies on this LineId switch to Kidnapping through
            // OnChangeState_Kidnapping.
            NotificationCenter.DefaultCenter.PostNotification(this, "OnChangeState_Kidnapping",
                    new System.Collections.Hashtable(){
                        {"lineId", this.LineId}
                    });
        }
    }

    /// <summary>
    /// ダメージ
    /// </summary>
    /// <param name="damage">Damage.</param>
    /// <param name="impact">衝撃.</param>
    /// <param name="hitEffectName">ヒットエフェクト名.</param>
    public void Damage(int damage, int impact, string hitEffectName)
    {
        // Hits after death are ignored, so the death handling below runs once.
        if (this.ctrlmode == CtrlMode.Dead)
        {
            return;
        }

        DamageCount++;

        Hp -= damage;

		if (gauge) 
		{
			gauge.Number = Hp;
		}

        // A second hit during a knockback cancels the physics and pins the target at the current
        // height.
        if (state != State.Kidnapping && ctrlmode == CtrlMode.Damage)
        {
            //重力を落とす
            rigidbody.useGravity = false;
            //慣性をオフに
            rigidbody.velocity = new Vector3(0.0f, 0.0f, 0.0f);

            this.posY = this.targetY = this.transform.position.y;
        }

        if (state == State.Approach)
        {
            // During Approach, moveY holds the negative descent step, so subtracting it pushes the
            // target back up by one turn's move.
            this.targetY -= moveY;
        }

        // Gives both the damage easing and the death easing 20 fixed steps.
        this.moveTimer = 20.0f;

        // During a time stop the hit clip is skipped, since Update keeps the Animation stopped.
        if (!isTimeStop)
        {
            Animation anim = this.GetComponent<Animation>();
            anim.CrossFade("hit", 0.1f);
        }

        GameObject e = Utility.InstantiateResources(hitEffectName);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnAddActiveEffect",
                new System.Collections.Hashtable(){
                        {"eff", e.GetComponent<ParticleSystem>()}
                });

        if (Hp <= 0)
        {
            deadHeight = transform.localPosition.y;
            if(state == State.Kidnapping){
                deadHeight *= -1.0f;
            }
            this.ctrlmode = CtrlMode.Dead;

            // Update returns early while time is stopped, so the death sequence finishes here at
            // once instead of waiting for time to resume.
            if (isTimeStop)
            {
                moveTimer = 0.0f;
                CtrlDamage(1);
            }

            // Adds 2.0 to targetY, which the Dead-mode CtrlNormal steps then ease toward before
            // deactivation.
            targetY -= -2.0f;//落す
            
            e.transform.localPosition = transform.localPosition;
            // ReleaseTreasure's notification also returns every enemy on this line to Approach.
            ReleaseTreasure();
            FinishLockOn();

            DrawDropItem();

            GameObject Dead = Utility.InstantiateResources("Effects/cult_EFFDEAD001");
            Dead.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y+0.2f, transform.localPosition.z-0.2f);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnAddActiveEffect",
                    new System.Collections.Hashtable(){
                            {"eff", Dead.GetComponent<ParticleSystem>()}
                    });
            
            // A knockback strength of 0.08 or less picks the first death sound; anything above
            // picks the second.
            if(moveKnockback <= 0.08f)
            {
                SoundManager.Instance.PlaySE(37, false, 1);
            }else{
                SoundManager.Instance.PlaySE(38, false, 1);
            }
            
            int seId; 	//ボイスNoを格納
            // Random.Range(0, 10) returns 0 to 9, so bosses play voice 7 nine times in ten and
            // voice 8 otherwise.
            if (IsBoss())
            {
                /* 9/10の確率でデビルボイスを再生 */
                if (Random.Range(0, 10) < 9)
                {
                    seId = 7;
                }
                else
                {
                    seId = 8;
                }

                SoundManager.Instance.PlayVoice(seId, 1);
            }
            else
            {
                if (Random.Range(0, 10) <= 5)
                {
                    seId = 1;
                }
                else
                {
                    seId = 2;
                }
            }
        }
        else
        {
            ctrlmode = CtrlMode.Damage;

            // The impulse applies only to a non-boss, non-kidnapping enemy outside a time stop,
            // with strength moveKnockback times impact.
            if (state != State.Kidnapping && !isTimeStop && !IsBoss())
            {
                rigidbody.useGravity = true;
                rigidbody.AddForce(0,moveKnockback * impact,0, ForceMode.Impulse);
            }
            
            e.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + 0.05f, transform.localPosition.z - 0.2f);
        }
    }

    /// <summary>
    /// 移動処理
    /// ターン更新に実行する
    /// </summary>
    public void Move()
    {
        if (stageScene.IsFever)
        {
            moveY = defaultMoveY * FEVER_ENEMY_SPEED_RATE;
        }
        float rateByFever = stageScene.IsFever ? FEVER_ENEMY_SPEED_RATE : 1;

        // Each turn moves targetY by one step, and a timer of 30 spreads that step over 30 fixed
        // steps. While kidnapping, the treasure target moves by the same step.
        switch (state)
        {
            case State.Approach:
                moveY = (moveDown * rateByFever);
                targetY += moveY;
                moveTimer = 30.0f;
                break;
            case State.Kidnapping:
                moveY = (moveUp * rateByFever);
                targetY += moveY;
                targetTreasureY += moveY;
                moveTimer = 30.0f;
                break;
        }
    }

    /// <summary>
    /// ターン終了する時
    /// </summary>
    /// <param name="param">Parameter.</param>
    /// 全てのエネミーが呼ぶ
    public virtual void TurnEnd(NotificationCenter.Notification param)
    {
        // Runs when the TurnEnd notification fires at the end of each turn.
        Move();
    }
    
    /// <summary>
    /// エネミーが接近状態に変更
    /// </summary>
    /// <param name="param">Parameter.</param>
    /// 全てのエネミーが呼ぶ
    public void OnChangeState_Approach(NotificationCenter.Notification param)
    {
        // A null notification applies the change to every receiving enemy; otherwise it applies
        // only to enemies on the posted lineId.
        if (param != null)
        {
            var lineId = (int)param.data["lineId"];
            if (this.LineId == lineId)
            {
                // Zeroing moveTimer stops the current easing, so the next Move starts fresh.
                this.moveTimer = 0.0f;
                this.state = State.Approach;
            }
        }
        else
        {
            this.moveTimer = 0.0f;
            this.state = State.Approach;
        }
    }
    
    /// <summary>
    /// エネミーが誘拐状態に変更
    /// </summary>
    /// <param name="param">Parameter.</param>
    /// 全てのエネミーが呼ぶ
    public void OnChangeState_Kidnapping(NotificationCenter.Notification param)
    {
        // Mirrors OnChangeState_Approach, but sets the Kidnapping state.
        if (param != null)
        {
            var lineId = (int)param.data["lineId"];
            if (this.LineId == lineId)
            {
                this.moveTimer = 0.0f;
                this.state = State.Kidnapping;
            }
        }
        else
        {
            this.moveTimer = 0.0f;
            this.state = State.Kidnapping;
        }
    }

    public void OnLockOn(NotificationCenter.Notification param)
    {
        // A null notification only moves an existing marker back onto this enemy.
        if (param == null)
        {
            if (lockonEffect != null)
            {
                lockonEffect.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z - 3);
            }
            return;
        }

        // data["target"] holds the GameObject posted from OnMouseUp.
        if (gameObject == (GameObject)param.data["target"])
        {

            if (lockonEffect != null)
            {
                lockonEffect.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z - 3);
                return;
            }

            // Destroys any marker left under this name, so only one named lock-on effect exists at
            // a time. Naming the new marker lets the next lookup find it.
            var obj = GameObject.Find("cult_EFFLOCKON001");
            if (obj != null)
            {
                Destroy(obj);
            }

            lockonEffect = Utility.InstantiateResources("Effects/cult_EFFLOCKON001");
            lockonEffect.name = "cult_EFFLOCKON001";

            lockonEffect.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z - 3);
            isLockOn = true;
        }
        else
        {
            // An enemy that is not the target drops its marker.
            FinishLockOn();
        }
    }
    
    private void FinishLockOn()
    {
        if (lockonEffect != null)
        {
            Destroy(lockonEffect);
            lockonEffect = null;
            isLockOn = false;
        }
    }

    public void Blink()
    {

    }

    /// <summary>
    /// 通常時制御
    /// </summary>
    /// 
    public void CtrlNormal()
    {
        // Both branches ease toward targetY over moveTimer steps; for example, a distance of 0.3
        // with timer 30 moves 0.01 per step. Recomputing from the current position each step
        // absorbs any drift.
        if (state == State.Approach)
        {
            posY = transform.position.y;

            if (moveTimer > 0.0f)
            {
                float pos = (targetY - posY) / moveTimer;
                transform.Translate(new Vector3(0.0f, pos, 0.0f));

                // The lock-on marker moves by the same amount, so it stays on the enemy.
                if (isLockOn && lockonEffect != null)
                {
                    lockonEffect.transform.Translate(new Vector3(0.0f, pos, 0.0f));
                }

                moveTimer -= 1.0f;
            }

        }
        else
        {
            posY = transform.position.y;

            if (moveTimer > 0.0f)
            {
                float pos = (targetY - posY) / moveTimer;
                transform.Translate(new Vector3(0.0f, pos, 0.0f));
                if (isLockOn && lockonEffect != null)
                {
                    lockonEffect.transform.Translate(new Vector3(0.0f, pos, 0.0f));
                }


                if (targetTreasure)
                {
                    treasurePosY = targetTreasure.transform.localPosition.y;

                    // The treasure eases toward targetTreasureY over the same remaining steps, so
                    // it arrives together with the enemy.
                    float posTreasure = (targetTreasureY - treasurePosY) / moveTimer;

                    targetTreasure.transform.Translate(new Vector3(0.0f, posTreasure, 0.0f));
                }

                moveTimer -= 1.0f;
            }
        }
    }


    /// <summary>
    /// ダメージ制御
    /// </summary>
    /// <param name="deadflg">Deadflg.</param>
    public void CtrlDamage(int deadflg)
    {
        // A living, non-kidnapping enemy runs the physics knockback. Otherwise it eases the way
        // CtrlNormal does.
        if (deadflg == 0 && state != State.Kidnapping)
        {
            moveTimer -= 1.0f;

            Vector3 v = rigidbody.velocity;
            // Once the upward impulse turns into a fall, the knockback ends at its peak.
            if (v.y < 0)
            {
                moveTimer = 0.0f;

            }


            if (state == State.Kidnapping && targetTreasure)//追加
            {
                var treasurePos = transform.position.y + treasureOfsY;
                var pos = treasurePos - targetTreasure.transform.localPosition.y;

                targetTreasure.transform.Translate(new Vector3(0.0f, pos, 0.0f));
            }

        }
        else
        {
            CtrlNormal();
        }

        // When the timer runs out, a dead enemy is deactivated and CheckGameClear is posted; a
        // living one returns to Normal.
        if (moveTimer <= 0.0f)
        {
            if (deadflg == 1)
            {
                FinishLockOn();
                IsDead = true;
                gameObject.SetActive(false);
                NotificationCenter.DefaultCenter.PostNotification(this, "CheckGameClear");
            }

            Animation anim = this.GetComponent<Animation>();
            anim.CrossFade("idle", 0.3f);

            this.ctrlmode = CtrlMode.Normal;
            //重力を元に戻す
            rigidbody.useGravity = false;
            //慣性をオフに
            rigidbody.velocity = new Vector3(0.0f, 0.0f, 0.0f);

            // Later moves start from wherever the knockback left the enemy.
            posY = targetY = transform.position.y;//落とした場所から
        }
    }

    /// <summary>
    /// 宝を放す
    /// </summary>
    public void ReleaseTreasure()
    {
        // IsReleased stays set, so the snatch checks stop any enemy from grabbing this treasure
        // again.
        if (targetTreasure)
        {
            targetTreasure.IsSnatched = false;
            targetTreasure.IsReleased = true;
            targetTreasure = null;

            NotificationCenter.DefaultCenter.PostNotification(this, "OnChangeState_Approach",
                    new System.Collections.Hashtable(){
                            {"lineId", this.LineId}
                    });
        }
    }
	
	/// <summary>
	/// ドロップアイテム出現処理
	/// </summary>
	public void DrawDropItem()
    {
        // DropBpManager decides by UniqueId whether this enemy drops an item and which one. The
        // chosen id is posted as OnSetDropItem.
        if (SingletonMonoBehaviour<DropBpManager>.Instance.DrawEnemyDrop(UniqueId))
        {
            // 出現確定
        	DropItem item = Utility.InstantiateResourcesComponent<DropItem>("Prefabs/DropItem", false);
        	item.transform.localPosition = this.transform.localPosition;
			DropItem.Ids dropId = SingletonMonoBehaviour<DropBpManager>.Instance.DrawItemDrop(UniqueId);
			item.SetSprite( dropId );
        	item.Jump();
            NotificationCenter.DefaultCenter.PostNotification(this, "OnSetDropItem",
                    new System.Collections.Hashtable(){
                            {"drop_item_id", dropId}
                    });
        }
	}

}
