/*
 * A kidnappable treasure that enemies can carry upward and that can be released. Start spawns a
 * shadow, a hidden help icon and, for listed local goods ids, a steam or medal effect parented to
 * it. Each Update moves a released, unsnatched treasure back down to its start, then plays idle,
 * shakes the camera and shows thanks. A snatched treasure raises the kidnap alert from y 1.4, and
 * at 1.8 starts a check that posts GameEnd once bullets settle, if it is still snatched. OnDestroy
 * removes the shadow and the effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaseTreasure : GameEntity
{
	public int LocalGoodsId	{ get; set; }
	public bool IsSnatched { get; set; }
	public bool IsReleased { get; set; }

	/// <summary>
	/// Set when the game-end check starts so it runs once per kidnap; cleared again while the
	/// treasure moves back down.
	/// </summary>
	private bool isDead = false;                          // キドナッ判定

	private Vector3 startPosition;
	private GameObject shadow;
	private GameObject iconHelp;

	private GameObject effect = null;  // LocalGoodsIdに対応した演出


	protected float moveY = 0;
	protected float moveTimer = 0;

	private StageCamera stageCamera = null;
	private BulletManager bulletManager;

	void Awake()
	{
		this.IsSnatched = false;
		this.IsReleased = false;
		this.effect = null;

		stageCamera = Camera.main.GetComponent<StageCamera> ();
		// Needs a scene object named BulletManager, which the game-end check polls.
		bulletManager = GameObject.Find ("BulletManager").GetComponent<BulletManager> ();
	}

	/* ローカル素材ID 残す素材IDは全国版と同じで順番を連続させてない*/
	private enum EffectLocalGoodsId : int
	{
		Kanazawaramen = 3,	// 金沢ラーメンの素材id
		Toyamablack = 7,// 富山ブラックラーメンの素材id
		Misokatsudon = 12,// 名古屋味噌カツ丼の素材id
		Unadon = 13,// 愛知鰻丼の素材id
		Houtou = 16,// 山梨ほうとうの素材id
		Teuchisoba = 19,// 群馬手打ち蕎麦の素材id
		Koshihikari = 20,// 新潟魚沼コシヒカリの素材id
		Gold = 23,// ゴールドの素材id
	};

	// ローカル素材idに対応した演出
	private Dictionary<int,string> effDictionary = new Dictionary<int, string>
		{
			{(int)EffectLocalGoodsId.Kanazawaramen, "Effects/cult_EFFSTEAM001"},
			{(int)EffectLocalGoodsId.Toyamablack, "Effects/cult_EFFSTEAM001"},
			{(int)EffectLocalGoodsId.Misokatsudon, "Effects/cult_EFFSTEAM001"},
			{(int)EffectLocalGoodsId.Unadon, "Effects/cult_EFFSTEAM001"},
			{(int)EffectLocalGoodsId.Houtou, "Effects/cult_EFFSTEAM001"},
			{(int)EffectLocalGoodsId.Teuchisoba, "Effects/cult_EFFSTEAM001"},
			{(int)EffectLocalGoodsId.Koshihikari, "Effects/cult_EFFSTEAM001"},
			{(int)EffectLocalGoodsId.Gold, "Effects/cult_EFFMEISAN001"},	// 明山メダルの演出
		};


	void Start()
	{
		this.startPosition = transform.localPosition;
		
		// 影追加
		var effect = "Effects/cult_EFFSHADOW001";
		
		shadow = Utility.InstantiateResources(effect);  // 影エフェクト
		
		// The shadow is not parented, so it stays at y 0.14 under the start x, and OnDestroy
		// removes it separately.
		shadow.transform.localPosition = new Vector3(this.transform.localPosition.x, 0.14f, -1f);
		
		// 救助要請演出の調整
		iconHelp = Utility.InstantiateResources("Effects/cult_EFFHELP002");
		iconHelp.transform.localPosition = this.transform.localPosition + new Vector3(0.0f, 0.0f, -1f);
		
		iconHelp.transform.parent = this.gameObject.transform;
		
		iconHelp.SetActive(false);

		if( this.effect == null )
		{
			// Only ids present in the dictionary get an effect; any other id gets none.
			if(this.effDictionary.ContainsKey(LocalGoodsId))
			{
				this.effect = ObjectPool.InstantiateResources(this.effDictionary[LocalGoodsId]);
				
				// 演出ごとのサイズでオフセットをずらしている
				float offsetY = 0.0f;
				// Subtracting offsetY moves steam 0.26 above the treasure and the medal effect
				// 0.08 above it, and both are placed 1.5 lower in z.
				if(effDictionary[LocalGoodsId] == "Effects/cult_EFFSTEAM001")
				{
					offsetY = -0.26f;
				}
				else
				{
					offsetY = -0.08f;
				}
				this.effect.transform.localPosition = this.transform.localPosition - new Vector3(0.0f, offsetY, 1.5f);
				this.effect.transform.parent = this.transform;
			}
		}
	}
	
	void Update()
	{
		
		if( !IsSnatched && IsReleased )                     // 救出した場合
		{
			// 元の位置へ戻る
			transform.Translate(0, -0.01f * Time.deltaTime / 0.016666668f, 0);
			// Any overshoot is snapped back to the start, and clearing IsReleased keeps the
			// arrival effects to one run.
			if( transform.localPosition.y < this.startPosition.y )
			{
				transform.localPosition = this.startPosition;
				
				IsReleased = false;
				
				// cult_kidnaped_chara004はanimation.が一つしか保存してなくて、
				// GetComponent<Animation>()が通らないので、
				// transform.FindChild("root")にgameObjectを渡してrootの子のanimationを獲得する
				var anim = GetComponent<Animation>();
				if ( !anim.enabled) anim = transform.FindChild("root").gameObject.GetComponent<Animation>();
				if( anim.GetClipCount() > 0 )  anim.Play("Idle000");
				
				stageCamera.ShakeCamera(0.0f, 0.4f, 0.25f);
				StartCoroutine( CoEffectThanks(transform.localPosition + new Vector3(0, 0.4f, -1)) );
			}
			
			// Runs every frame on the way down, keeping the help icon and alert off and letting a
			// later kidnap start the end check again.
			isDead = false;
			
			this.iconHelp.SetActive(false);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnAlertKidnap_Off");
		}
		
		if(IsSnatched && !isDead )
		{
			// Local y thresholds: the end check starts once at 1.8. From 1.4 the icon shows and
			// the alert posts every frame, but the voice plays only when the icon switches on.
			if( this.transform.localPosition.y >= 1.8f )
			{
				StartCoroutine( CheckGameEnd() );
				isDead = true;
			}
			
			if( this.transform.localPosition.y >= 1.4f )
			{
				if(! this.iconHelp.activeSelf) 
				{
					SoundManager.Instance.PlayVoice(23, 1);
				}
				this.iconHelp.SetActive(true);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnAlertKidnap_On");
			}
		}		
	}
	
	void OnDestroy()
	{
		// 影エフェクト削除
		if(shadow != null)
		{
			Destroy(shadow);
		}
		
		// 演出オブジェクトも削除
		if( this.effect != null )
		{
			Destroy(this.effect);
		}
	}

	/// <summary>
	/// 攻撃停止までチェック
	/// </summary>
	/// <returns></returns>
	private IEnumerator CheckGameEnd()
	{
		// Each wait is capped in frames, not in time, so the real limit depends on the frame rate.
		int breakCount = 0;
		while( bulletManager.HasWaitBullet() ) {
			breakCount++;
			if (breakCount >= 150) { 
				break; //5秒
			}
			yield return 0;
		}
		breakCount = 0;
		while( bulletManager.HasActiveBullet() ) {
			breakCount++;
			if (breakCount >= 300) { 
				break; //10秒
			}
			yield return 0;
		}		
		
		// A release during the waits cancels the game end.
		if( !IsSnatched ) yield break;	// 終わってた場合

		NotificationCenter.DefaultCenter.PostNotification(this, "GameEnd");
		yield break;
	}

	// 助けた時の演出
	public void HelpEffect(Vector3 pos) 
	{
		StartCoroutine( CoEffect(pos) );
	}
	
	// 助けた時の演出
	public IEnumerator CoEffect(Vector3 pos) 
	{
		var eff = Utility.InstantiateResources("Effects/cult_EFFHELP001");
		
		eff.transform.localPosition = pos;
		
		SoundManager.Instance.PlayVoice(22, 1);
		
		// Destroying this treasure within the 3 seconds stops the coroutine before it destroys the
		// effect.
		yield return new WaitForSeconds(3);
		
		Destroy(eff);
		yield break;
	}

	public IEnumerator CoEffectThanks(Vector3 pos)
	{
		var eff = Utility.InstantiateResources("Effects/cult_EFFTHANKS001");
		
		eff.transform.localPosition = pos;
		// Range(0, 10) yields 0 to 9, so voice 27 plays on 0 to 5 (6 in 10) and voice 25
		// otherwise.
		if (Random.Range(0, 10) <= 5) {
			SoundManager.Instance.PlayVoice(27, 1);
		} else {
			SoundManager.Instance.PlayVoice(25, 1);
		}

		yield return new WaitForSeconds(3);
		
		Destroy(eff);
		yield break;		
	}
}
