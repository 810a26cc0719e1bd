/*
 * Represents one pooled piece on a board five columns wide, holding its cell index, kind and state
 * flags, and animating itself with iTween tweens and coroutines. Awake caches the renderer and the
 * starting color, position and scale. Recycle resets the flags, writes those cached values back
 * and returns the object to ObjectPool, so Awake must have run before any path reaches Recycle.
 * Merge, Evolution and Fall end in Recycle, Merge and Evolution by chaining through iTween
 * "oncomplete" callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageEntity : GameEntity
{
	public enum Kinds
	{
		Tile,
		BonusTileX2,
		BonusTileX3,
		IceTile,
		PrisonTile,
		TreasureTile_1,
		TreasureTile_2,
		BeltConveyorTile,
		MoleTile,
		JibakunTile,
		CrackTile,
		DesertTile,
		FreezerTile,
		Freezer2Tile,
		BPIceTile,
		BP,
		HelperBP,
		HybridBP,
		AlmightyBP,
		Prisoner,
		FreezeBP,
		// 空きマス（何も置かれていないタイル）
		EnemyBP = Tile,
		/// <summary>
		/// Both aliases share value 0 with Tile, so a comparison with Kind cannot tell EnemyBP,
		/// NormalTile and Tile apart.
		/// </summary>
		NormalTile = Tile,
	}

	protected SpriteRenderer spriteRenderer;
	Color originalColor;
	Vector3 originalPosition;
	Vector3 originalScale;

	public int Id { get; set; }
	public Kinds Kind { get; set; }
	public int Index { get; set; }
	/// <summary>
	/// Index is laid out row by row in five columns. For example, Index 12 gives X 2 and Y 2. After
	/// Recycle sets Index to -1, C# truncating division gives X -1 and Y 0.
	/// </summary>
	public int X { get { return Index % 5; } }
	public int Y { get { return Index / 5; } }
	public int Lv { get; set; }
	public bool IsHybrid { get; set; }
	public bool IsEmpty { get; set; }
	public bool IsChecked { get; set; }
	public bool IsMerge { get; set; }

	public virtual void Awake()
	{
		IsMerge = false;
		spriteRenderer = GetComponent<SpriteRenderer>();
		originalColor = spriteRenderer.color;
		originalPosition = transform.localPosition;
		originalScale = transform.localScale;
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}
	
	public virtual void Setup()
	{
	}

	public void SetSprite( Sprite sprite )
	{
		spriteRenderer.sprite = sprite;
	}

	/// <summary>
	/// True only for these four kinds. Prisoner, FreezeBP and the tile kinds are all false.
	/// </summary>
	public bool IsBP()
	{
		return ( Kind == StageEntity.Kinds.BP
			  || Kind == StageEntity.Kinds.HelperBP
			  || Kind == StageEntity.Kinds.HybridBP
			  || Kind == StageEntity.Kinds.AlmightyBP );
	}

	/// <summary>
	/// Only tweens of type "move" count. A running scale, fade or shake tween does not make this
	/// true.
	/// </summary>
	public bool IsMoving()
	{
		foreach ( var t in GetComponents<iTween>() ) {
			if ( t.type == "move" ) {
				return true;
			}
		}
		return false;
	}

	public virtual void Recycle()
	{
		Index = -1;
		IsHybrid = false;
		IsEmpty = false;
		IsChecked = false;
		iTween.Stop( gameObject, true );
		if ( spriteRenderer != null ) {
			spriteRenderer.material.color = originalColor;
		}
		transform.localPosition = originalPosition;
		transform.localScale = originalScale;
		ObjectPool.Destroy( gameObject );
	}

	/// <summary>
	/// An object that is inactive in the hierarchy is left as it is. One already moving is recycled
	/// at once. Otherwise it slides to pos while fading out over 0.5 s, and iTween then calls
	/// merge_0 by name.
	/// </summary>
	public void Merge( int type, int index, Vector3 pos )
	{
		if ( gameObject.activeInHierarchy ) {
			if ( IsMoving() ) {
				merge_0();
				return;
			}

			iTween.MoveTo( gameObject, iTween.Hash( "time", 0.5f
												  , "position", pos
												  , "oncomplete", "merge_0"
			) );
			iTween.FadeTo( gameObject, iTween.Hash( "time", 0.5f
												  , "alpha", 0.0f
			) );
		}
	}

	void merge_0()
	{
		IsMerge = false;
		Recycle();
	}

	public void Jump( Vector3 pos, float t = 0.2f )
	{
		iTween.MoveTo( gameObject, iTween.Hash( "time", t
											  , "position", pos
		) );
	}

	public void Appear()
	{
		iTween.ShakeScale( gameObject, iTween.Hash( "time", 0.3f
												  , "amount", new Vector3(2.5f, 2.5f, 1.0f)
		) );
		iTween.FadeFrom( gameObject, iTween.Hash( "time", 0.5f
												, "a", 0.0f
		) );
	}

	/// <summary>
	/// Three steps run in a chain. First a 0.5 s shake plus growth to 1.2× scale, then evolution_0,
	/// then evolution_1 recycles. If the first scale has finished, evolution_0 grows from 1.2 to
	/// 1.68 times the starting scale.
	/// </summary>
	public void Evolution()
	{
		iTween.ShakeRotation( gameObject, iTween.Hash( "time", 0.5f
													 , "z", 45.0f
													 , "oncomplete", "evolution_0"
		) );
		iTween.ScaleTo( gameObject, iTween.Hash( "time", 0.5f
											   , "scale", transform.localScale*1.2f
		) );
	}
	
	void evolution_0()
	{
		iTween.ScaleTo( gameObject, iTween.Hash( "time", 0.8f
											   , "delay", 0.3f
											   , "scale", transform.localScale*1.4f
		) );
		iTween.FadeTo( gameObject, iTween.Hash( "time", 0.8f
											  , "delay", 0.3f
											  , "a", 0.0f
											  , "oncomplete", "evolution_1"
		) );
	}
	
	void evolution_1()
	{
		Recycle();
	}

	public void Roll( Vector3 pos )
	{
		iTween.MoveTo( gameObject, iTween.Hash( "time", 0.8f
											  , "position", pos
		) );
		iTween.RotateFrom( gameObject, iTween.Hash( "time", 0.8f
												  , "z", -120.0f
												  , "islocal", true
		) );
	}

	/// <summary>
	/// Same column means vertical, with a larger Y (a lower row) giving Down. Any other X
	/// difference is horizontal, so diagonal neighbors count as Left or Right. Identical cells give
	/// Up.
	/// </summary>
	public void Approach( StageEntity entity )
	{
		string direct = string.Empty;
		if ( entity.X == X ) {
			if ( entity.Y > Y ) {
				direct = "Down";
			} else {
				direct = "Up";
			}
		} else if ( entity.X > X ) {
			direct = "Right";
		} else {
			direct = "Left";
		}
		StartCoroutine( CoApproach( direct ) );
	}

	/// <summary>
	/// Does nothing while a move tween is running. Otherwise it nudges 0.03 toward the target over
	/// t0 (about 0.133 s) and swings back past rest by 0.01125 over t1 (about 0.167 s). It then
	/// nudges 0.03 again and settles at the starting coordinate over t2 (about 0.267 s).
	/// </summary>
	IEnumerator CoApproach( string direct )
	{
		if ( IsMoving() ) {
			yield break;
		}
		
		float baseTime = 0.033333335f; // = 2 / 60 [sec/flame]
		float t0 = 4 * baseTime;
		float t1 = 5 * baseTime;
		float t2 = 8 * baseTime;
		float baseMove = 0.03f;
		float x = transform.localPosition.x;
		float y = transform.localPosition.y;
		if ( direct == "Up" ) {
			iTween.MoveTo( gameObject, iTween.Hash( "time", t0
												  , "y", y + baseMove
			) );
			yield return new WaitForSeconds( t0 );
			iTween.MoveTo( gameObject, iTween.Hash( "time", t1
												  , "y", y - baseMove * 0.375f )
			);
			yield return new WaitForSeconds( t1 );
			iTween.MoveTo( gameObject, iTween.Hash( "time", t0
												  , "y", y + baseMove
			) );
			yield return new WaitForSeconds( t0 );
			iTween.MoveTo( gameObject, iTween.Hash( "time", t2
												  , "y", y
			) );
		} else if ( direct == "Down" ) {
			iTween.MoveTo( gameObject, iTween.Hash( "time", t0
												  , "y", y - baseMove
			) );
			yield return new WaitForSeconds( t0 );
			iTween.MoveTo( gameObject, iTween.Hash( "time", t1
												  , "y", y + baseMove * 0.375f
			) );
			yield return new WaitForSeconds( t1 );
			iTween.MoveTo( gameObject, iTween.Hash( "time", t0
												  , "y", y - baseMove
			) );
			yield return new WaitForSeconds( t0 );
			iTween.MoveTo( gameObject, iTween.Hash( "time", t2
												  , "y", y
			) );
		} else if ( direct == "Left" ) {
			iTween.MoveTo( gameObject, iTween.Hash( "time", t0
												  , "x", x - baseMove
			) );
			yield return new WaitForSeconds( t0 );
			iTween.MoveTo( gameObject, iTween.Hash( "time", t1
												  , "x", x + baseMove * 0.375f
			) );
			yield return new WaitForSeconds( t1 );
			iTween.MoveTo( gameObject, iTween.Hash( "time", t0
												  , "x", x - baseMove
			) );
			yield return new WaitForSeconds( t0 );
			iTween.MoveTo( gameObject, iTween.Hash( "time", t2
												  , "x", x
			) );
		} else if ( direct == "Right" ) {
			iTween.MoveTo( gameObject, iTween.Hash( "time", t0
												  , "x", x + baseMove
			) );
			yield return new WaitForSeconds( t0 );
			iTween.MoveTo( gameObject, iTween.Hash( "time", t1
												  , "x", x - baseMove * 0.375f
			) );
			yield return new WaitForSeconds( t1 );
			iTween.MoveTo( gameObject, iTween.Hash( "time", t0
												  , "x", x + baseMove
			) );
			yield return new WaitForSeconds( t0 );
			iTween.MoveTo( gameObject, iTween.Hash( "time", t2
												  , "x", x
			) );
		} else {
			Debug.LogError( "Unexpected direct name" );
			yield break;
		}
	}

	public void GoToHeaven( int score, int lv )
	{
		StartCoroutine( goToHeaven( score, lv ) );
	}

	IEnumerator goToHeaven( int score, int lv )
	{
		// All three effects spawn at the piece's position moved by -3 on z. The piece itself is
		// not moved or recycled here.
		Vector3 pos = transform.localPosition + new Vector3( 0, 0, -3 );
		SingletonMonoBehaviour<StageEffect>.Instance.InvokeJobutsu( pos );
		SingletonMonoBehaviour<StageEffect>.Instance.InvokeScorePopup( pos, score, lv );
		SingletonMonoBehaviour<StageEffect>.Instance.InvokeGold( pos );

		// ポップといわゆるスコア、お宝のパーティクルスタートを呼ぶ.
		SoundManager.Instance.PlayVoice( 63, 1 );	// 驚き２
		yield break;
	}

	/// <summary>
	/// The object snaps to src immediately, and the move to dst starts after a 0.2 s delay and
	/// lasts 0.2 s.
	/// </summary>
	public void Flow( Vector3 src, Vector3 dst )
	{
		transform.localPosition = src;
		StartCoroutine( CoFlow( dst ) );
	}

	IEnumerator CoFlow( Vector3 pos )
	{
		// A running move and any pending coroutine animation, such as CoApproach or CoFall, are
		// cancelled so that they cannot pull the piece away from the new target.
		if ( IsMoving() ) {
			iTween.Stop( gameObject, "move" );
			StopAllCoroutines();
		}
		iTween.MoveTo( gameObject, iTween.Hash( "time", 0.2f
											  , "delay", 0.2f
											  , "position", pos
		) );
		yield break;
	}

	public void Fall()
	{
		StartCoroutine( CoFall() );
	}

	IEnumerator CoFall()
	{
		// After the fall's 1 s move the object goes back to the pool through Recycle, so
		// its index, flags, color and transform are reset here.
		yield return new WaitForSeconds( 0.2f );
		Vector3 pos = transform.localPosition;
		// Sinks 0.15 in y and sets z to 0.1 over 1 s. The wait below matches that duration.
		iTween.MoveTo( gameObject, iTween.Hash( "time", 1.0f
											  , "y", pos.y - 0.15f
											  , "z", 0.1f
		) );
		yield return new WaitForSeconds( 1.0f );
		Recycle();
	}

	/// <summary>
	/// Like Flow without animation, this cancels move tweens and coroutines, then places the piece
	/// directly at pos.
	/// </summary>
	public void Skip( Vector3 pos )
	{
		if ( IsMoving() ) {
			iTween.Stop( gameObject, "move" );
			StopAllCoroutines();
		}
		transform.localPosition = pos;
	}

}
