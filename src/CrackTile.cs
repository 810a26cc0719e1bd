/*
 * A floor tile that wears down under a placed entity. For each TurnEnd notification whose index
 * matches this tile, it takes 2 damage, or 1 when the FeatherWeight skill is held. Each hit
 * switches to the child sprite that matches the points left. At zero or below, it is marked
 * destroyed.
 */
using UnityEngine;
using System.Collections;

public class CrackTile : Tile
{
	private const int MAX_SPRITE_NUM = 7;
	private const int DEFAULT_HP = 6;
	public int Hp { get; set;}
	public bool UsedSkill { get; set;}
	private GameObject[] children;
	
	public override void Awake ()
	{
		this.Setup ();
	}
	
	public override void Start ()
	{
		NotificationCenter.DefaultCenter.AddObserver (this, "TurnEnd");
	}
	
	public override void Update ()
	{
	}
	
	public override void Setup ()
	{
		this.Hp = DEFAULT_HP;
		this.UsedSkill = BPSkill.HasSkill (BPSkill.Kinds.FeatherWeight);
		IsDestroyed = false;
		children = new GameObject[MAX_SPRITE_NUM];
		for (int i = 0; i < MAX_SPRITE_NUM; i++) {
			this.children [i] = transform.FindChild ("mode" + i).gameObject;
			this.children [i].SetActive (false);
		}
		// Sprites are the children mode0 to mode6, chosen as 7 - (Hp + 1): full Hp 6 shows mode0
		// and Hp 0 shows mode6.
		this.children [MAX_SPRITE_NUM - (this.Hp + 1)].SetActive (true);
	}
	
	public void Damage (int damage)
	{
		if (IsDestroyed) {
			return;
		}
		
		Debug.Log ("crack tile damage");
		// Hides the old sprite, then shows the new one; 2 damage at Hp 6 switches from mode0 to
		// mode2.
		this.children [MAX_SPRITE_NUM - (this.Hp + 1)].SetActive (false);
		this.Hp -= damage;
		this.children [MAX_SPRITE_NUM - (this.Hp + 1)].SetActive (true);
		
		if (this.Hp <= 0) {
			IsDestroyed = true;
			StartCoroutine (CoDestroy ());
		}
		SoundManager.Instance.PlaySE(49); // 崩れる床が削れる
	}
	
	private IEnumerator CoDestroy ()
	{
		//地面タイルは破壊エフェクトは無し
		yield break;
	}

	public void TurnEnd(NotificationCenter.Notification param) {
		//クラックタイルの位置だった場合
		var index = (int)param.data["index"];
		if (index == this.Index) {
			var damage = (this.UsedSkill) ? 1 : 2;
			this.Damage(damage);
		}
	}
}
