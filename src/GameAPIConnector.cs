/*
 * Sends one API request and records its result for the caller that polls it. Connect resets the
 * shared state and starts Execute. Execute posts every request value except delegates as a form
 * field, waits for the reply, builds a DBResult, reads result_code and runs the ANSWER handler.
 * IsComplete is set last, so ResultCode is final and the handler has run before completion is
 * seen.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// API の接続部．要求 (Hashtable) の値をフォームにして SERVER_API_URL へ POST し，JSON の応答から DBResult を作り，
/// result_code を結果にする．要求の ANSWER に入っている処理 (GameAPI の応答処理) を応答が届いたときに呼び，
/// それが済んでから完了にする．通信エラーは UNKNOWN，TIMEOUT_SECONDS 秒 (実時間) で TIME_OUT．
/// </summary>
public class GameAPIConnector : NetworkConnector
{
	public const string ANSWER = "answer";

	public override void Connect(int connectID, Hashtable requestInfo)
	{
		// The same component is reused for every API request, so ResultCode starts at UNKNOWN.
		// That value stays when the reply has an error.
		ConnectID = connectID;
		IsComplete = false;
		ResultCode = GameAPIResult.ResultCode.UNKNOWN;
		StartCoroutine(Execute(requestInfo));
	}

	private IEnumerator Execute(Hashtable request)
	{
		WWWForm form = new WWWForm();
		foreach (DictionaryEntry e in request) {
			// 応答処理は送らない．bool は 1/0
			if (e.Value is Delegate) continue;
			form.AddField((string)e.Key, e.Value is bool ? ((bool)e.Value ? "1" : "0") : Convert.ToString(e.Value));
		}

		WWW www = new WWW(Cult.Environment.SERVER_API_URL, form);
		// Real time is used, so the timeout does not depend on Time.timeScale.
		float startTime = Time.realtimeSinceStartup;
		while (!www.isDone) {
			if (Time.realtimeSinceStartup - startTime >= Cult.Environment.TIMEOUT_SECONDS) {
				ResultCode = GameAPIResult.ResultCode.TIME_OUT;
				break;
			}
			yield return 0;
		}

		if (www.isDone && string.IsNullOrEmpty(www.error)) {
			DBResult result = new DBResult(www.text, (string)request["api"], request);
			// A reply without result_code counts as UNKNOWN.
			ResultCode = (GameAPIResult.ResultCode)result.getValue<int>("result_code", (int)GameAPIResult.ResultCode.UNKNOWN);
			// A missing ANSWER entry makes the call throw, so it also ends as UNKNOWN.
			try {
				((Action<DBResult>)request[ANSWER])(result);
			} catch (Exception e) {
				// 応答の内容を反映できなければ解析エラーと同じ扱い
				Debug.LogError(request["api"] + ": " + e);
				ResultCode = GameAPIResult.ResultCode.UNKNOWN;
			}
		}

		www.Dispose();
		IsComplete = true;
	}
}
