using UnityEngine;
using System.Collections;

/// <summary>
/// 通信の実行部の基底．NetManager がキューの先頭の要求を Connect で渡し，IsComplete になるのを待つ．
/// 派生クラスは Connect で ConnectID / IsComplete = false / ResultCode を設定してからコルーチンで処理し，
/// どの道筋でも最後に IsComplete = true にする．
/// </summary>
public abstract class NetworkConnector : MonoBehaviour
{
	public int ConnectID { get; set; }
	public bool IsComplete { get; set; }
	public GameAPIResult.ResultCode ResultCode { get; set; }

	public abstract void Connect(int connectID, Hashtable requestInfo);
}
