using UnityEngine;

/// <summary>
/// ステージ上のエンティティ（盤面のピース・タイル、敵、弾、宝、バリア）の基底クラス
/// </summary>
public class GameEntity : MonoBehaviour
{
}
