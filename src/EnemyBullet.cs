/*
 * An enemy projectile steers toward a target tile. Once it reaches the tile, it plays a fire
 * effect, turns the tile to ice and unlocks the board lock. Movement runs in fixed 1/60-second
 * steps, up to four per frame.
 */
using UnityEngine;
using System.Collections;

public class EnemyBullet : GameEntity {
	
	protected BulletManager bulletManager;
	private StageEntity targetTile;

	private bool isHit;
	private int count;
	private float speed;
	private float delta;
	private GameObject child;

	// Use this for initialization
	void Awake() {
        child = transform.FindChild("child").gameObject;
		Setup();
	}

	void Start() {
	}
	
	// Update is called once per frame
	void Update() {
		// FPS Control
        delta += Time.deltaTime; 
        int frame = (int)(delta / (1.0f / 60.0f));
        delta -= (frame * (1.0f / 60.0f));
        if (frame < 1) {
            frame = 1;
            delta = 0;
        }
        if (frame > 4) {
            frame = 4;
            delta = 0;
        }
        for (int i = 0; i < frame; i++) {
            if (targetTile != null && !isHit) {
                Vector3 dist = targetTile.transform.localPosition - transform.localPosition;
                // Landing happens once the bullet's y reaches or passes the tile's y.
                if (dist.y >= 0) {
                    isHit = true;
                    Land();
                    return ;
                }
                dist.z = 0;
                // add Force
                Vector3 forceVector;
                // The first three steps push away from the tile, and after that it pulls toward
                // the tile at speed.
                if (count <= 2) {
                    forceVector = -dist.normalized * 0.5f;
                } else {
                    forceVector = dist.normalized * speed;
                }
                rigidbody.AddForce(forceVector);
            }
            count++;
        }
    }

    public void Setup() {
		isHit = false;
		speed = 10f;
		delta = 0.0f;
		rigidbody.velocity = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// A null target sends the bullet straight back to the pool.
    /// </summary>
    public void SetTarget(StageEntity target) {
        targetTile = target;
        if (targetTile == null) {
            ObjectPool.Destroy(gameObject);
        }
    }
    
    private void Land() {
        Destroy(child);
        StartCoroutine(CoLand());
    }

    /// <summary>
    /// The tile turns to ice 0.3 seconds after impact, and both objects are removed 0.7 seconds
    /// later.
    /// </summary>
    private IEnumerator CoLand() {
        string prefabName = "Effects/cult_EFFBOSSFIRE001";
        GameObject eff = Utility.InstantiateResources(prefabName);
        eff.transform.localPosition = targetTile.transform.localPosition;
        SoundManager.Instance.PlaySE(59);
        yield return new WaitForSeconds(0.3f);
        SingletonMonoBehaviour<TileManager>.Instance.ChangeIceTile(targetTile.Index, Tile.Ids.Ice1);
        SingletonMonoBehaviour<LockObject>.Instance.Unlock(false);
        SoundManager.Instance.PlaySE(44);
        yield return new WaitForSeconds(0.7f);
        Destroy(eff);
        Destroy(gameObject);
    }
}
