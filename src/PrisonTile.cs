/*
 * Cage tile that frees the entity stored by SetPrisoner when its single HP is knocked out. It
 * marks itself destroyed and reports the prisoner's level to the prison mission. Its coroutine
 * then turns the prisoner into a BP, moves it from the tile list to the entity list and places it
 * on the stage before removing the cage.
 */
using UnityEngine;
using System.Collections;

public class PrisonTile : Tile
{
    private int hp; // HP1			
    private StageEntity prisoner;

    public PrisonTile() {}


    public override void Awake()
    {
        hp = 1;
        prisoner = null;
    }

    public override void Start()
    {
    }

    public override void Update()
    {
    }

    // Damage to actual tile, not cage.
    public void Damage(int damage)
    {
        if (IsDestroyed)
            return;

        hp -= damage;

        if (hp <= 0)
        {
            IsDestroyed = true;

            // The coroutine runs up to its first yield here, so the prisoner is already converted
            // and placed before the mission update.
            StartCoroutine(CoDestroy());
            
            if( prisoner != null ) {
                var lv = prisoner.Lv;
                SingletonMonoBehaviour<StageBingo>.Instance.UpdateMission(StageBingo.MissionType.PRISON_TILE, 1, lv);
            }
        }
    }

    private IEnumerator CoDestroy()
    {
        var eff = ObjectPool.InstantiateResources("Effects/cult_EFFCAGE001");
        eff.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z - 0.2f);
        SoundManager.Instance.PlaySE(SoundManager.SEType.OPEN, false, 1);

        //Change to BP
        prisoner.Kind = StageEntity.Kinds.BP;
        SingletonMonoBehaviour<TileManager>.Instance.RemoveStageEntity(this);//Remove from tile list
        SingletonMonoBehaviour<TileManager>.Instance.AddStageEntity(prisoner); //Add to character list
        Singleton.Instance<StageScene_Game>().PlaceStageEntity(prisoner);

        // The effect and the cage remain for 0.7 s before both return to the pool.
        yield return new WaitForSeconds(0.7f);

        ObjectPool.Destroy(eff);
        ObjectPool.Destroy(gameObject);
    }

    public void SetPrisoner(StageEntity entity)
    {
        prisoner = entity;
    }
}
