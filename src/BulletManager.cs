/*
 * The bullet manager launches player shots and tracks the enemy that shots are aimed at. LockOn
 * re-picks the target every 21 calls, preferring a kidnapping enemy over the nearest one. It keeps
 * a user-chosen target, received by notification, until that target becomes inactive. LaunchBullet
 * and LaunchFeverBullet run a coroutine that waits on combo and chain, picks a prefab and sound,
 * and creates a formation of pooled bullets set by the ammo count. waitCount is raised around
 * every wait so HasWaitBullet can report shots that are still pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletManager : MonoBehaviour {
    /// <summary>
    /// The current target; it stays in place between re-checks and is replaced on each re-check
    /// unless the user chose it.
    /// </summary>
    private GameObject lockOnTarget;
    private bool userLockOnSelected;
	/// <summary>
	/// Set to 20 so the first LockOn call picks a target at once.
	/// </summary>
	private int checkFrame;
    /// <summary>
    /// Count of launch coroutines that are waiting right now; each Push is paired with a Pop after
    /// its wait.
    /// </summary>
    private int waitCount;

    private StageScene stageScene;

	// Use this for initialization
	private void Awake() {
        waitCount = 0;
		checkFrame = 20;
		stageScene = GameObject.Find("Scene").GetComponent<StageScene>();
	}

	void Start() {
		// Notifications are delivered to the method with this name, OnUseLockOnSelected.
		NotificationCenter.DefaultCenter.AddObserver(this, "OnUseLockOnSelected");
	}

	// Update is called once per frame
	void Update() {
	}

	private void PopWaitCount() {
		waitCount--;
	}

	private void PushWaitCount() {
		waitCount++;
	}

	public bool HasWaitBullet() {
		return waitCount > 0;
	}

	/// <summary>
	/// Searches the scene each call for any active object tagged Bullet.
	/// </summary>
	public bool HasActiveBullet() {
		GameObject[] bullets = GameObject.FindGameObjectsWithTag("Bullet");
		foreach (GameObject go in bullets) {
			if (go.activeInHierarchy) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Re-evaluates on every 21st call: a check resets the counter to 0, and the next 20 calls only
	/// count up. On the calls in between, the target's OnLockOn is given null.
	/// </summary>
	public void LockOn() {
		if (checkFrame >= 20) {
			if (userLockOnSelected == false) {
				this.lockOnTarget = GetTargetEnemyObject();
			} else {
				// A user-chosen target is kept until it becomes inactive, then automatic selection
				// takes over again.
				if (lockOnTarget.activeInHierarchy == false) {
					this.lockOnTarget = GetTargetEnemyObject();
					userLockOnSelected = false;
				}
			}
			if (lockOnTarget != null) {
				NotificationCenter.DefaultCenter.PostNotification(this, "OnLockOn", new Hashtable() { { "target", lockOnTarget } });
			}
			checkFrame = 0;
		} else {
            if (lockOnTarget != null) {
                lockOnTarget.GetComponent<BaseEnemy>().OnLockOn(null);
            }
			checkFrame++;
		}
	}

    public GameObject GetTargetEnemyObject() {
		GameObject result = null;
		// 逃げ始めた敵を優先して狙う
		result = GetRiskiestEnemyObject();
		if (result == null) {
			result = GetNearestEnemyObject();
		}
		return result;
	}

	public GameObject GetCurrentLockOnTarget() {
		return lockOnTarget;
	}

    /// <summary>
    /// Compares the signed y offset from the manager, so the enemy with the lowest y wins,
    /// including ones below the manager.
    /// </summary>
    public GameObject GetNearestEnemyObject() {
		GameObject result = null;
		float nearest = Mathf.Infinity;
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		foreach (GameObject bullet in enemies) {
			float distance = bullet.transform.localPosition.y - transform.localPosition.y;
			if (distance < nearest) {
				nearest = distance;
				result = bullet;
			}
		}
		return result;
	}

	public GameObject GetRiskiestEnemyObject() {
		GameObject result = null;
		// Starts at 0, so only enemies at or above the manager's y can be picked.
		float riskiest = 0f;
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		foreach (GameObject enemy in enemies) {
			BaseEnemy enemyObject = enemy.GetComponent<BaseEnemy>();
			if (enemyObject == null) {
				Debug.Log("null");
			} else {
				// Only enemies that are alive, hold a treasure target and are in the Kidnapping
				// state count; the farthest one up wins.
				if (enemyObject.targetTreasure == null) continue;
				if (enemyObject.Hp <= 0) continue; 
				if (enemyObject.GetCurrentState() != BaseEnemy.State.Kidnapping) continue;
				float distance = enemy.transform.localPosition.y - transform.localPosition.y;
				// 同じ距離だと一番最後に判定したやつが取れられる
				if (distance >= riskiest) {
					riskiest = distance;
					result = enemy;
				}
			}
		}
		return result;
	}

    /// <summary>
    /// Adopts the posted target and marks it as user-selected, so LockOn keeps it until it goes
    /// inactive.
    /// </summary>
    public void OnUseLockOnSelected(NotificationCenter.Notification param) {
		if (param == null) return;
		if (param.data["target"] != null) {
			this.lockOnTarget = param.data["target"] as GameObject;
			this.userLockOnSelected = true;
		}
	}

    public void LaunchBullet(DataBp dataBp, int x, int y, StageEntity.Kinds kind, int level, int chain, int combo) {
        StartCoroutine(CoLaunchBullet(dataBp, x, y, kind, level, chain, combo));
	}

	public void LaunchFeverBullet(int x, int y) {
		// Fever shots use a fixed single non-homing, non-piercing unit at level 2 with no chain or
		// combo, so they keep the FlameArrow prefab.
		DataBp db = new DataBp(0);
		db.ammo = 1;
		db.pierce = 0;
		db.impact = 0;
		db.bomb = 0;
		db.attack = 10;
		db.homing = 0;
		StartCoroutine(CoLaunchBullet(db, x, y, StageEntity.Kinds.BP, 2, 0, 0, true));
	}

	private IEnumerator CoLaunchBullet(DataBp dataBp, int x, int y, StageEntity.Kinds kind, int level, int chain, int combo, bool isFever = false) {
        // Higher combos fire later: combo 3 waits (3 − 1) × 0.5 = 1 second. A combo of 1 or less
        // fires at once.
        float LAUNCH_WAIT = (combo - 1) * 0.5f;
        if (LAUNCH_WAIT > 0) {
            PushWaitCount();
            yield return new WaitForSeconds(LAUNCH_WAIT);
            PopWaitCount();
        }

        int ammo = dataBp.ammo;
		float[] xs = StageConfig.CELL_XS;
		float[] ys = StageConfig.CELL_YS;

		bool isPierce = false;
		// Thunderstroke during fever turns every non-fever shot into a laser, whatever the unit's
		// pierce value.
		if (isFever == false && BPSkill.HasSkill(BPSkill.Kinds.Thunderstroke) && stageScene.IsFever) {
			isPierce = true;
		}

		// デフォルトはFlameArrow
		string prefabName = "Prefabs/Stage/Bullets/FlameArrow";
		int launchSE = 23;

		// The choice is made in steps and later steps win: fever or normal first, then homing,
		// then piercing. A piercing homing unit therefore fires lasers.
		if (isFever == false) {
			prefabName = "Prefabs/Stage/Bullets/NormalBullet";
			launchSE = 23;
			if (combo >= 2) {
				prefabName = "Prefabs/Stage/Bullets/NormalBullet_L";
				launchSE = 26;
			}
		}

		bool isHoming = (dataBp.homing == 1) ? true : false;
		if (isHoming == true) {
			prefabName = "Prefabs/Stage/Bullets/HomingBullet";
			launchSE = 24;
			if (combo >= 2) {
				prefabName = "Prefabs/Stage/Bullets/HomingBullet_L";
				launchSE = 27;
			}
		}

		if (isPierce == false) {
			isPierce = (dataBp.pierce == 0) ? false : true;
		}
		if (isPierce == true) {
			prefabName = "Prefabs/Stage/Bullets/Laser";
			launchSE = 25;
			if (combo >= 2) {
				prefabName = "Prefabs/Stage/Bullets/Laser";
				launchSE = 28;
			}
		}

		// Each ammo value sets a formation; values outside 1–6 create no bullet. When chain > 0,
		// charge effects appear and the shot waits 0.5 seconds. BulletId is set to 1 on the
		// bullets marked here, and the rest keep the 0 set by Setup.
		if (ammo == 1) {
			// A hybrid unit with one ammo fires a pair 0.18 apart, like ammo 2, and plays a charge
			// sound of its own.
			if (kind == StageEntity.Kinds.HybridBP) {
				if (chain > 0) {
					StartCoroutine(CoChargeEffect(new Vector3(xs[x] + 0.18f, ys[y], -1.2f)));
					StartCoroutine(CoChargeEffect(new Vector3(xs[x] - 0.18f, ys[y], -1.2f)));
				    if (combo >= 2) {
						SoundManager.Instance.PlaySE(34);
				    } else {
				    	SoundManager.Instance.PlaySE(31);
				    }
				    PushWaitCount();
					yield return new WaitForSeconds(0.5f);
					PopWaitCount();
				}
				BaseBullet be1 = CreateBullet(prefabName, new Vector3(xs[x] + 0.18f, ys[y], -1.2f), dataBp, kind, level, chain, combo);
				be1.BulletId = 1;
				BaseBullet be2 = CreateBullet(prefabName, new Vector3(xs[x] - 0.18f, ys[y], -1.2f), dataBp, kind, level, chain, combo);
				be2.BulletId = 1;
			} else {
				if (chain > 0) {
					StartCoroutine(CoChargeEffect(new Vector3(xs[x], ys[y], -1.2f)));
					PushWaitCount();
					yield return new WaitForSeconds(0.5f);
					PopWaitCount();
				}
				BaseBullet be = CreateBullet(prefabName, new Vector3(xs[x], ys[y], -1.2f), dataBp, kind, level, chain, combo);
				be.BulletId = 1;
			}
		} else if (ammo == 2) {
			if (chain > 0) {
				StartCoroutine(CoChargeEffect(new Vector3(xs[x] + 0.18f, ys[y], -1.2f)));
				StartCoroutine(CoChargeEffect(new Vector3(xs[x] - 0.18f, ys[y], -1.2f)));
				PushWaitCount();
				yield return new WaitForSeconds(0.5f);
				PopWaitCount();
			}
			BaseBullet be1 = CreateBullet(prefabName, new Vector3(xs[x] + 0.18f, ys[y], -1.2f), dataBp, kind, level, chain, combo);
			be1.BulletId = 1;
			BaseBullet be2 = CreateBullet(prefabName, new Vector3(xs[x] - 0.18f, ys[y], -1.2f), dataBp, kind, level, chain, combo);
			be2.BulletId = 1;
		} else if (ammo == 3) {
			if (chain > 0) {
				StartCoroutine(CoChargeEffect(new Vector3(xs[x], ys[y], -1.2f)));
				PushWaitCount();
				yield return new WaitForSeconds(0.5f);
				PopWaitCount();
			}
			BaseBullet be = CreateBullet(prefabName, new Vector3(xs[x], ys[y], -1.2f), dataBp, kind, level, chain, combo);
			be.BulletId = 1;
			// Neighbour columns are added only inside columns 0–4; at x = 0, only the centre and
			// the right column fire.
			if (x - 1 >= 0) {
				CreateBullet(prefabName, new Vector3(xs[x - 1], ys[y], -1.2f), dataBp, kind, level, chain, combo);
			}
			if (x + 1 <= 4) {
				CreateBullet(prefabName, new Vector3(xs[x + 1], ys[y], -1.2f), dataBp, kind, level, chain, combo);
			}
		} else if (ammo == 4) {
			if (chain > 0) {
				StartCoroutine(CoChargeEffect(new Vector3(xs[x] + (0.18f * 2), ys[y], -1.2f)));
				StartCoroutine(CoChargeEffect(new Vector3(xs[x] + 0.18f, ys[y], -1.2f)));
				StartCoroutine(CoChargeEffect(new Vector3(xs[x] - 0.18f, ys[y], -1.2f)));
				StartCoroutine(CoChargeEffect(new Vector3(xs[x] - (0.18f * 2), ys[y], -1.2f)));
				PushWaitCount();
				yield return new WaitForSeconds(0.5f);
				PopWaitCount();
			}
			BaseBullet bel1 = CreateBullet(prefabName, new Vector3(xs[x] - (0.18f * 2), ys[y], -1.2f), dataBp, kind, level, chain, combo);
			bel1.BulletId = 1;
			BaseBullet bel2 = CreateBullet(prefabName, new Vector3(xs[x] - 0.18f, ys[y], -1.2f), dataBp, kind, level, chain, combo);
			bel2.BulletId = 1;
			BaseBullet ber1 = CreateBullet(prefabName, new Vector3(xs[x] + (0.18f * 2), ys[y], -1.2f), dataBp, kind, level, chain, combo);
			ber1.BulletId = 1;
			BaseBullet ber2 = CreateBullet(prefabName, new Vector3(xs[x] + 0.18f, ys[y], -1.2f), dataBp, kind, level, chain, combo);
			ber2.BulletId = 1;
		} else if (ammo == 5) {
			if (chain > 0) {
				StartCoroutine(CoChargeEffect(new Vector3(xs[x], ys[y], -1.2f)));
				PushWaitCount();
				yield return new WaitForSeconds(0.5f);
				PopWaitCount();
			}
			// One bullet per column across all five columns in row y; only the one in the unit's
			// own column gets BulletId 1.
			for (int i = 0; i < 5; ++i) {
				BaseBullet b5 = CreateBullet(prefabName, new Vector3(xs[i], ys[y], -1.2f), dataBp, kind, level, chain, combo);
				if (i == x) {
					b5.BulletId = 1;
				}
			}
		} else if (ammo == 6) {
			// Six points in a ring around the cell, starting at the top and going clockwise; the
			// first gets BulletId 1.
			float[] xofs = { 0.0f, 0.24f, 0.24f, 0.0f, -0.24f, -0.24f };
			float[] yofs = { 0.28f, 0.2f, -0.2f, -0.28f, -0.2f, 0.2f };
			if (chain > 0) {
				StartCoroutine(CoChargeEffect(new Vector3(xs[x], ys[y], -1.2f)));
				PushWaitCount();
				yield return new WaitForSeconds(0.5f);
				PopWaitCount();
			}
			for (int i = 0; i < 6; ++i) {
				BaseBullet b6 = CreateBullet(prefabName, new Vector3(xs[x] + xofs[i], ys[y] + yofs[i], -1.2f), dataBp, kind, level, chain, combo);
				if (i == 0) {
					b6.BulletId = 1;
				}
			}
		}

		// SE
		if (isFever == false) {
			SoundManager.Instance.PlaySE(launchSE);
	        // The level sound is added to the launch sound; levels outside 2–6 use the level-2
	        // sound.
	        switch (level) {
	            case 2: SoundManager.Instance.PlaySE(18); break;
	            case 3: SoundManager.Instance.PlaySE(19); break;
	            case 4: SoundManager.Instance.PlaySE(20); break;
	            case 5: SoundManager.Instance.PlaySE(21); break;
	            case 6: SoundManager.Instance.PlaySE(22); break;
	            default: SoundManager.Instance.PlaySE(18); break;
	        }
    	}
    }

	/// <summary>
	/// Shows a pooled charge effect at the given spot for one second, independent of the launch
	/// coroutine.
	/// </summary>
	private IEnumerator CoChargeEffect(Vector3 pos) {
		const string prefabName = "Effects/cult_EFFCHARGE001";
		GameObject effCharge = ObjectPool.InstantiateResources(prefabName);
		effCharge.transform.localPosition = pos;
		yield return new WaitForSeconds(1.0f);
		ObjectPool.Destroy(effCharge);
	}

	private BaseBullet CreateBullet(string prefabName, Vector3 pos, DataBp dataBp, StageEntity.Kinds kind, int level, int chain, int combo) {
		// Fever bullets are detected only by their prefab name.
		bool isFeverBullet = prefabName.Equals("Prefabs/Stage/Bullets/FlameArrow");
		BaseBullet bullet = ObjectPool.InstantiateResourcesComponent<BaseBullet>(prefabName, false);
		bullet.transform.localPosition = pos;
		// Setup has to come before SetFeverBullet so the fever damage override is not overwritten.
		bullet.Setup(dataBp, kind, level, chain, combo);
		if (isFeverBullet) {
			bullet.SetFeverBullet(kind);
		}
		bullet.Play();
		return bullet;
	}
}
