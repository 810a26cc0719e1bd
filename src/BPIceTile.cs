/*
 * Holds one stage entity frozen under an ice tile. SetFreezeBP stores the entity, remembers its
 * kind and relabels it FreezeBP. Damage lowers the hit points, and at zero it puts the saved kind
 * back, removes the tile after a short effect, and updates the ice mission counters and the clear
 * condition. LevelUp adds one point and plays an effect and sound. All hit point changes go
 * through SetHP, which keeps the points and the sprite from TileManager in step.
 */
using UnityEngine;
using System.Collections;

public class BPIceTile : Tile
{
	/// <summary>
	/// iceTileのHP。マックスは４。BP化ボタンで１追加。
	/// </summary>
	private const int MAX_HP = 4;
	/// <summary>
	/// iceTileのHP
	/// </summary>
	private int hp;
	/// <summary>
	/// 凍りつけるBP
	/// </summary>
	private StageEntity freezeBP;
	/// <summary>
	/// 凍りつく前のBPの種類
	/// </summary>
	private StageEntity.Kinds freezeBPKind;

	public int HP {
		get {return hp;}
	}

	public StageEntity FreezeBP {
		get {return freezeBP;}
	}
	
	public override void Awake ()
	{
		// A new tile starts with one point, and LevelUp raises it toward MAX_HP.
		this.hp = 1;
		this.freezeBP = null;
		this.IsDestroyed = false;
		spriteRenderer = GetComponent<SpriteRenderer> ();
	}
	
	public override void Start ()
	{
	}
	
	public override void Update ()
	{
	}

	public void LevelUp()
	{
		// SetHP clamps the value, so at 4 points the count stays at 4 but the effect still plays.
		this.SetHP(this.hp + 1);
		StartCoroutine(this.CoLevelUp());
	}

	private IEnumerator CoLevelUp()
	{
		var eff = Utility.InstantiateResources("Effects/cult_EFFBOSSFIRE001");
		eff.transform.localPosition = this.transform.localPosition + new Vector3(0, 0, -0.1f);
		SoundManager.Instance.PlaySE(59);
		yield return new WaitForSeconds(1.0f);
		Destroy(eff);
	}

	public bool IsMaxHP()
	{
		// Exact equality is enough here because SetHP never lets hp go above MAX_HP.
		return (this.hp == MAX_HP);
	}
	
	public void SetHP(int hp)
	{
		this.hp = hp;
		if (this.hp > MAX_HP) this.hp = MAX_HP;
		// The sprite index is hp minus one, so points 1 to 4 show sprites 0 to 3. Zero or negative
		// points leave the current sprite as it is.
		if (hp > 0 && hp <= MAX_HP) {
			spriteRenderer.sprite = SingletonMonoBehaviour<TileManager>.Instance.GetBPIceSprite(this.hp - 1);
		}
	}

	public void SetFreezeBP(StageEntity se)
	{
		// A null entity is ignored, and any entity frozen earlier stays in place.
		if (se != null) {
			this.freezeBP = se;
			freezeBPKind = freezeBP.Kind;
			this.freezeBP.Kind = StageEntity.Kinds.FreezeBP;
		}
	}

	public void DestroyFreezeBP()
	{
		if (this.freezeBP != null) {
			// Only the frozen entity goes back to the object pool; the tile and its freezeBP
			// reference are left untouched.
			ObjectPool.Destroy(this.freezeBP.gameObject);
		}
	}

	public void Damage (int damage)
	{
		// After the first break, later hits return here, so the mission counters below are updated
		// only once per tile.
		if (this.IsDestroyed) return;
		Debug.Log ("BP Ice tile damage");
		this.hp -= damage;
		this.SetHP(this.hp);
		if (this.hp <= 0) {
			this.IsDestroyed = true;
			// Puts back the kind saved by SetFreezeBP, so the released entity acts as it did
			// before it was frozen.
			freezeBP.Kind = freezeBPKind;
			StartCoroutine (CoDestroy ());
			
			SingletonMonoBehaviour<StageBingo>.Instance.UpdateMission(StageBingo.MissionType.ICE_TILE, 1);
			SingletonMonoBehaviour<StageBingo>.Instance.UpdateMission(StageBingo.MissionType.EVENT_ICE_TILE, 1);
			NotificationCenter.DefaultCenter.PostNotification (this, "DecreaseClearConditionValue");
		} else {
			// The effect sits 0.2 nearer on z than the tile so that it draws over it.
			var pos = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, this.transform.localPosition.z - 0.2f);
			SingletonMonoBehaviour <StageEffect>.Instance.InvokeIceTile(pos);
		}
	}
	
	private IEnumerator CoDestroy ()
	{
		var pos = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, this.transform.localPosition.z - 0.2f);
		SingletonMonoBehaviour <StageEffect>.Instance.InvokeIceTile(pos);
		// Waits 0.3 s so the break effect shows before the tile object goes back to the pool.
		yield return new WaitForSeconds (0.3f);
		ObjectPool.Destroy (this.gameObject);
	}
}
