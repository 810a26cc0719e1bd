using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// リクエスト管理。
/// </summary>
[Serializable]
public class RequestQueue
{
	private List<Hashtable> requestQueue;
	private List<Hashtable> errorRequest;
	private bool usingFlag;

	public RequestQueue() {
		this.requestQueue = new List<Hashtable>();
		this.errorRequest = new List<Hashtable>();
	}

	/// <summary>
	/// リクエストキューが空かどうか。
	/// </summary>
	public bool empty {
		get {
			return requestQueue.Count == 0;
		}
	}

	/// <summary>
	/// エラー要求のリクエスト数。
	/// </summary>
	public int errorCount {
		get {
			return errorRequest.Count;
		}
	}

	/// <summary>
	/// 先頭要素を処理中にしたい場合はtrueを指定する。
	/// </summary>
	public bool use {
		get {
			return usingFlag;
		}

		set {
			// The flag can only turn on while a request is queued, so being in use always means
			// the front entry is the one being processed.
			usingFlag = value && !empty;
		}
	}

	/// <summary>
	/// キューの先頭を返す。
	/// </summary>
	public Hashtable front {
		get {
			if (requestQueue.Count == 0) {
				return null;
			}
			else {
				return requestQueue[0];
			}
		}
	}

	/// <summary>
	/// 要求のプッシュ。
	/// </summary>
	/// <param name="request">Request.</param>
	public void push(Hashtable request) {
		bool isFirst = false;

		// リクエストに指定された場合のみ先頭フラグを取得する。
		if (request.ContainsKey("PUSH_FRONT")) {
			// PUSH_FRONT must hold a bool; any other value type makes this cast throw.
			isFirst = (bool)request["PUSH_FRONT"];
		}

		// 先頭にプッシュ/プッシュ。
		if (isFirst) {
			// 処理中であれば２つ目の場所に格納。処理中でなければキューの１つ目の場所に格納する。
			if (usingFlag && requestQueue.Count > 0) {
				// The front entry is in flight, so a priority request goes right behind it and the
				// active request is not displaced.
				requestQueue.Insert(1, request);
			} else {
				requestQueue.Insert(0, request);
			}
		} else {
			// プッシュ処理はロックされているかどうかは関係なくAddで追加
			requestQueue.Add(request);
		}
	}
		
	/// <summary>
	/// 要求キューの初期化。
	/// </summary>
	public void reset() {
		usingFlag = false;
		requestQueue.Clear();
	}

	/// <summary>
	/// 先頭要素が要求した結果を含めた状態で返ってきた場合。先頭要素を取り除く。
	/// </summary>
	public void pop() {
		if (requestQueue.Count > 0) {
			requestQueue.RemoveAt(0);
		}
	}

	public void setRequestError(Hashtable request)
	{
		// The first error goes to index 0 and later ones go to index 1, so the oldest stays at the
		// head for retry. Errors A, B, C give [A, C, B].
		errorRequest.Insert(Math.Min(1, errorRequest.Count), request);
	}

	// エラー要求の先頭を再度プッシュする。
	public void retry()
	{
		if (errorRequest.Count > 0)
		{
			Hashtable request = errorRequest[0];
			// The request is removed from the error list and pushed again.
			errorRequest.RemoveAt(0);
			push (request);
		} 

	}

	/// <summary>
	/// 特定の要求検索。
	/// </summary>
	/// <returns>The find.</returns>
	/// <param name="hashKey">Hash key.</param>
	/// <param name="param">Param.</param>
	public Hashtable find(string hashKey, object param) {
		if (empty) {
			return null;
		} else {
			foreach (Hashtable request in requestQueue) {
				if (request.ContainsKey(hashKey) && request[hashKey].Equals(param)) {
					return request;
				}
			}
			return null;
		}
	}

} // end RequestQueue
