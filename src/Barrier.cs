/*
 * A barrier with 10 hits by default: each enemy contact costs one hit, and the enemy is blinked
 * and damaged even on the final hit.
 */
using UnityEngine;

/// <summary>
/// バリア
/// </summary>
public class Barrier : GameEntity
{
	private int hp;
	
	void Awake()
	{
		this.hp = 10;
	}
	
	void Start()
	{
		
	}
	
	void Update()
	{
		
	}
	
	void OnTriggerEnter(Collider hit)
	{
		if(! hit.CompareTag("Enemy")) {
			return;
		}
		
		this.hp--;
		
		if( this.hp <= 0 )
		{
			this.collider.enabled = false;
			Destroy(this.gameObject);
		}
		
		var enemy = hit.GetComponent<BaseEnemy>();
        enemy.Blink();
		enemy.Damage(1000, 10, "Effects/cult_EFFHIT001");
	}

	public void SetHP(int hp)
	{
		this.hp = hp;	
	}
}
