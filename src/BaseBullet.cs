/*
 * Each player shot is one of these pooled bullet objects, whose damage is set per shot and which
 * damages enemies it touches. Setup resets the per-shot state and derives the damage from the
 * leader, sub and helper units, the stat boost, skills, chain and combo. The physics trigger
 * applies that damage once per enemy and starts a fade-out for non-piercing shots. Awake has to
 * run before Setup, because Setup reads the scene and the particle system that Awake looks up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaseBullet : GameEntity {
	private const int BASE_ATTACK = 0;
    /// <summary>
    /// Set on the first hit of a non-piercing bullet, so later triggers in its fade-out window deal
    /// no damage.
    /// </summary>
    protected bool isHit;
    protected StageCamera stageCamera;
    protected StageScene stageScene;
    protected BulletManager bulletManager;
    protected GameObject targetObject;
    protected float elapsedTime;
    protected float delta;
    protected int frameCount;
    protected float comboRate;
    protected float chainRate;
    protected float BaseDamage = 10f;

    protected string childName;
    protected GameObject child;
    protected ParticleSystem particleSystem;

    public int BpId { get; set; }
    public int Level { get; set; }
    public float ChainBonus { get; set; }
    public float ComboBonus { get; set; }
    public int LaunchWait { get; set; }
    public int ChainWait { get; set; }
    public int BulletId { get; set; }
    public bool IsHoming { get; set; }
    public bool IsPierce { get; set; }
    public int Impact { get; set; }
    public bool IsBomb { get; set; }
    public int Ammo { get; set; }
    public int Attack { get; set; }

    /// <summary>
    /// Enemies this shot has already damaged, so a piercing bullet that stays inside a collider
    /// hits each enemy only once.
    /// </summary>
    private IList<BaseEnemy> hitEnemies;

    /// <summary>
    /// Looks up shared scene objects by name, and the child by childName, which a subclass must set
    /// before calling this.
    /// </summary>
    public virtual void Awake() {
		bulletManager = GameObject.Find("BulletManager").GetComponent<BulletManager>();
		stageCamera = GameObject.Find("MainCamera").GetComponent<StageCamera>();
        stageScene = GameObject.Find("Scene").GetComponent<StageScene>();
        child = transform.FindChild(childName).gameObject;
        if (child != null) {
            particleSystem = child.GetComponent<ParticleSystem>();
        }
    }

    public virtual void Start() {
    }

    /// <summary>
    /// While the bullet is at or above local y 3, this starts a FadeOut coroutine on every frame.
    /// </summary>
    public virtual void Update() {
		if (transform.localPosition.y >= 3f) {
			StartCoroutine(FadeOut());
		}
    }

    /// <summary>
    /// Moves the bullet back to the origin and stops it, so a bullet reused from the pool starts at
    /// rest.
    /// </summary>
    public virtual void OnDisable() {
        if (particleSystem != null) {
            particleSystem.Clear();
        }
        transform.localPosition = new Vector3(0, 0, 0);
        if (rigidbody != null) {
            rigidbody.velocity = new Vector3(0, 0, 0);
        }
    }

    /// <summary>
    /// Clears every per-shot field first because the instance is reused. The chain and combo rates
    /// are then left at 1 when the matching skill is missing.
    /// </summary>
    public virtual void Setup(DataBp dataBp, StageEntity.Kinds kind, int level, int chain, int combo) {
        targetObject = null;
		isHit = false;
        hitEnemies = new List<BaseEnemy>();
		ComboBonus = ChainBonus = 0;
		chainRate = comboRate = 1;
		LaunchWait = 0; ChainWait = 0;
    	BulletId = 0;
		elapsedTime = 0.0f; delta = 0.0f; frameCount = 0;
        Level = level;
        IsHoming = (dataBp.homing == 1) ? true : false;
        IsPierce = (dataBp.pierce == 0) ? false : true;
        IsBomb = (dataBp.bomb == 1) ? true : false;
        Impact = dataBp.impact;
        // The stage's attack stat acts as a per-mille boost further down; the Curse skill turns it
        // off.
        int baseAtk = (int)Common.userData.CurrentSpBase.atk;
        if (BPSkill.HasSkill(BPSkill.Kinds.Curse)) {
            baseAtk = 0;
        }

        // The table row read is level minus two: for example, level 3 gives bodLevel 2 and index
        // 1.
        int bodLevel = level - 1;
        int bodRank = UserBp.Leader.rank;
        int bodAttack = UserBp.Leader.dataBps[bodLevel-1].attack;
        int bodAmmo = UserBp.Leader.dataBps[bodLevel-1].ammo;
        if (UserBp.Sub1 != null) {
            int sub1Rank = UserBp.Sub1.rank;
            if (sub1Rank > bodRank) {
                sub1Rank = bodRank;
            }
            // A sub unit adds its attack only when its rank, capped at the leader's rank, reaches
            // bodLevel.
            if (bodLevel <= sub1Rank) {
                bodAttack += UserBp.Sub1.dataBps[bodLevel-1].attack;
            }
        }
        // Unlike Sub1, Sub2 adds nothing when its rank is below the leader's rank.
        if (UserBp.Sub2 != null && UserBp.Sub2.rank >= bodRank) {
            int sub2Rank = UserBp.Sub2.rank;
            if (sub2Rank > bodRank) {
                sub2Rank = bodRank;
            }
            if (bodLevel <= sub2Rank) {
                bodAttack += UserBp.Sub2.dataBps[bodLevel-1].attack;
            }
        }
        // The helper's leader unit adds attack by the same capped-rank rule.
        int helpRank = Common.userData.UserHelp.leaderBp.rank;
        if (helpRank > bodRank) {
            helpRank = bodRank;
        }
        if (bodLevel <= helpRank) {
            bodAttack += Common.userData.UserHelp.leaderBp.dataBps[bodLevel-1].attack;
        }
		
		float bodK;
		if (IsPierce) {
			bodK = Common.masterData.AtkPierceK;
		} else if (IsHoming) {
			bodK = Common.masterData.AtkHomingK;
		} else {
			bodK = Common.masterData.AtkNormalK;
		}
		// Attack is split across the ammo count by the power AtkE and then scaled by the pierce,
		// homing or normal factor. With AtkE 1, factor 1, bodAttack 200 and ammo 2 this gives 100,
		// and a baseAtk of 50 makes it 105.
		float attack = bodAttack / (float)System.Math.Pow(bodAmmo, Common.masterData.AtkE) * bodK;
		Attack = (int)(attack * (1 + (baseAtk / 1000.0f)));
        BaseDamage = Attack;

        // Helper shots deal 1.5 times damage and hybrid shots 1.2 times.
        if (kind == StageEntity.Kinds.HelperBP) {
            BaseDamage *= 1.5f;
        } else if(kind == StageEntity.Kinds.HybridBP) {
            BaseDamage *= 1.2f;
        }

        if (stageScene.IsFever) {
            BPSkill.Kinds skillKind = BPSkill.Kinds.IncreaseAttackFever;
            if (BPSkill.HasSkill(skillKind)) {
                int param = BPSkill.GetTotalParam(skillKind);
                BaseDamage *= (1 + param / 1000f);
            }
        }

        // Skill Effects
        float chains = (float)chain;
        float combos = (float)combo;
        BPSkill.Kinds bpsKind;
        bpsKind = BPSkill.Kinds.IncreaseAttackChain;
        if (BPSkill.HasSkill(bpsKind)) {
            int[] pararr = BPSkill.GetParamArray(bpsKind, true);
            int[] subpararr = BPSkill.GetSubParamArray(bpsKind);
            int totalAttackParam = 0;
            int idx = 0;
            foreach (int p in subpararr) {
                // Each threshold counts when chain plus 3 reaches it. With thresholds {5, 8},
                // params {10, 20} and chain 3, only 5 counts (6 ≥ 5), so chainRate is 1.10.
                if (p > 0 && chain + 3 >= p) {
                    totalAttackParam += pararr[idx];
                }
                idx++;
            }
            chainRate = (1 + totalAttackParam/100f);
        }
        bpsKind = BPSkill.Kinds.IncreaseAttackCombo;
        if (BPSkill.HasSkill(bpsKind)) {
            int[] pararr = BPSkill.GetParamArray(bpsKind, true);
            int[] subpararr = BPSkill.GetSubParamArray(bpsKind);
            int totalAttackParam = 0;
            int idx = 0;
            foreach (int p in subpararr) {
                // Same sum as for chain, but compared against the combo with no offset.
                if (p > 0 && combo >= p) {
                    totalAttackParam += pararr[idx];
                }
                idx++;
            }
            comboRate = (1 + totalAttackParam/100f);
        }

        // Thunderstroke is clearly different effects, so overwrite parameters
        if (BPSkill.HasSkill(BPSkill.Kinds.Thunderstroke) && stageScene.IsFever) {
            IsPierce = true;
            IsHoming = false;
        }
        // The raw chain and combo counts are stored as floats for the hit formula in
        // OnTriggerEnter.
        ChainBonus = chains;
        ComboBonus = combos;

        if (particleSystem != null) {
            particleSystem.enableEmission = true;
            particleSystem.Clear();
        }
    }

    /// <summary>
    /// Replaces the computed damage with a flat 100 and keeps the kind multiplier. It has to run
    /// after Setup, because Setup overwrites BaseDamage.
    /// </summary>
    public void SetFeverBullet(StageEntity.Kinds kind) {
        BaseDamage = 100f;
        if (kind == StageEntity.Kinds.HelperBP) {
            BaseDamage *= 1.5f;
        } else if (kind == StageEntity.Kinds.HybridBP) {
            BaseDamage *= 1.2f;
        }
    }

    public virtual void Play() {
        if (particleSystem != null) {
            particleSystem.Play();
        }
    }

    /// <summary>
    /// Called when some collider collide.
    /// </summary>
    /// <param name="hit">Hit.</param>
    public virtual void OnTriggerEnter(Collider hit) {
        // The isHit check stops any further damage from a non-piercing bullet after its first hit.
        if (hit.CompareTag("Enemy") && !isHit) {
            // ホーミングは指定したオブジェクト以外衝突判定を行わない
            if (IsHoming && targetObject != hit.gameObject) {
                return;
            }
            BaseEnemy hitEnemy = hit.GetComponent<BaseEnemy>();
            if (hitEnemies.Contains(hitEnemy)) {
                return;
            }
            hitEnemy.Blink();
            // Damage is BaseDamage × (1 + 0.3·chain) × chainRate × (1 + 0.5·(combo − 1)) ×
            // comboRate. With 100, chain 2, combo 3 and both rates 1, that is 100 × 1.6 × 2 = 320.
            // Combo 0 halves the damage.
            float atk = BaseDamage;
            atk = atk * (1 + ChainBonus*0.3f);
            atk = atk * chainRate;
            atk = atk * (1 + (ComboBonus-1)*0.5f);
            atk = atk * comboRate;
            if (ChainBonus > 0) {
                SingletonMonoBehaviour<StageEffect>.Instance.ShowIconOuch(hit.transform.localPosition);
                if (hitEnemy.IsBoss()) {
                    SoundManager.Instance.PlayVoice(6);
                }
            }
            string eff;
            // A combo of 2 or more picks the blue explosion, a chain of 1 or more the red one, and
            // a bomb replaces either.
            if (ComboBonus >= 2) {
                eff = "Effects/cult_EFFEXPLO001_BLUE";
            } else if (ChainBonus >= 1) {
                eff = "Effects/cult_EFFEXPLO001_RED";
            } else {
                eff = "Effects/cult_EFFEXPLO001";
            }
            if (IsBomb) {
                eff = "Effects/cult_EFFEXPLO002";
                Explode(hitEnemy);
            }
			// Piercing bullets stay live and keep hitting new enemies; every other bullet fades
			// out after this hit.
			if (!IsPierce) {
            	isHit = true;
				StartCoroutine("FadeOut");
			}
            hitEnemy.Damage((int)atk, Impact, eff);
            SoundManager.Instance.PlaySE(29);
            CameraEffect();
            hitEnemies.Add(hitEnemy);
		}
    }

    /// <summary>
    /// Strength is the truncated (chain + 1) × combo × Level, scaled more strongly during fever.
    /// With chain 1, combo 2 and level 3, the shake is 2 × 2 × 3 × 0.25 = 3. A combo of 0 gives no
    /// effect.
    /// </summary>
    protected void CameraEffect() {
        if (!stageScene.IsFever) {
            stageCamera.ShakeCamera(0.0f, ((int)(ChainBonus + 1) * (int)ComboBonus) * Level * 0.25f, 0.5f);
            stageCamera.BloomCamera(0.0f, ((int)(ChainBonus + 1) * (int)ComboBonus) * Level * 0.5f, 0.75f, Color.white);
        } else {
            stageCamera.ShakeCamera(0.0f, ((int)(ChainBonus + 1) * (int)ComboBonus) * Level * 0.5f, 0.5f);
            stageCamera.BloomCamera(0.0f, ((int)(ChainBonus + 1) * (int)ComboBonus) * Level * 1.5f, 0.75f, Color.white);
        }
    }

    public void Explode(BaseEnemy hitEnemy) {
        // Splash radius is 0.3 around the bullet; the enemy hit directly and the bullet itself are
        // skipped.
        Collider[] colliders = Physics.OverlapSphere(this.transform.position, 0.3f);
        foreach (Collider col in colliders) {
            if (col.gameObject == hitEnemy.gameObject
                    || col.gameObject == this.gameObject) {
                continue;
            }
            if (col.gameObject.CompareTag("Enemy")) {
                BaseEnemy enemy = col.GetComponent<BaseEnemy>();
                // Only enemies with a DamageCount of 0 take the 60% splash damage.
                if (enemy.DamageCount == 0) {
                    enemy.Damage((int)(BaseDamage * 0.6f), 0, "Effects/cult_EFFEXPLO001");
                    enemy.Blink();
                }
            }
        }
        SoundManager.Instance.PlaySE(36);
    }

    /// <summary>
    /// Stops emitting and ends all live particles at once, then returns the object to the pool
    /// after 2 seconds.
    /// </summary>
    public IEnumerator FadeOut() {
        if (particleSystem != null) {
            particleSystem.enableEmission = false;
            ParticleSystem.Particle[] particleList = new ParticleSystem.Particle[particleSystem.particleCount];
            particleSystem.GetParticles(particleList);
            for (int i = 0; i < particleList.Length; ++i) {
                // A zero lifetime makes each existing particle disappear on the next simulation
                // step.
                particleList[i].lifetime = 0;
            }
            particleSystem.SetParticles(particleList, particleSystem.particleCount);
        }
        yield return new WaitForSeconds(2f);
        ObjectPool.Destroy(gameObject);
    }
}
