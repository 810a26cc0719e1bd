/*
 * Runs queued requests one at a time, each on a connector component reused for every request of
 * its type. AddRequest queues the request and returns an ID. Update, called each frame, starts the
 * front request, waits for it to complete and then stores its result under that ID. On failure,
 * Update may open an error dialog and waits for it to close before removing the request. Per-ID
 * dialog types and result-code conversions must be set before the request completes. Results and
 * button choices stay until they are popped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 通信の管理 (シングルトン)．要求をキューに積み，Common.Update から呼ばれる Update で先頭から 1 件ずつ
/// 接続部 (NetworkConnector) に渡す．結果コードは接続 ID ごとに保持し，PopResultCode で取り出す．
/// 失敗した要求には，SetErrorDialogType で頼まれた種類 (なければ ErrorMessage に文言のあるコードだけ OK) の
/// エラーダイアログを開き，閉じられるまで完了にしない．呼び出し側が自分で処理するコード (文言なし) は黙って返す．
/// メンテナンス / バージョンアップの応答では Common のモーダルを開く．
/// </summary>
public class NetManager
{
	public class Connector
	{
		public enum Type
		{
			API,
			AssetBundle,
		}
	}

	/// <summary>
	/// Created on first access. Initialize must run before Update or AddRequest, because it creates
	/// the queue.
	/// </summary>
	private static NetManager instance;

	public static NetManager Instance {
		get {
			if (instance == null) {
				instance = new NetManager();
			}
			return instance;
		}
	}

	private RequestQueue queue;
	private int lastConnectID;
	private GameObject indicator;
	private Dictionary<Connector.Type, NetworkConnector> connectors;
	private NetworkConnector current;
	private ErrorDialogBox dialog;
	private ErrorMessage messages = new ErrorMessage();

	private Dictionary<int, GameAPIResult.ResultCode> results = new Dictionary<int, GameAPIResult.ResultCode>();
	private Dictionary<int, ErrorDialogBox.Select> selects = new Dictionary<int, ErrorDialogBox.Select>();
	private Dictionary<int, ErrorDialogBox.Type> dialogTypes = new Dictionary<int, ErrorDialogBox.Type>();
	private Dictionary<int, Dictionary<GameAPIResult.ResultCode, GameAPIResult.ResultCode>> converts
		= new Dictionary<int, Dictionary<GameAPIResult.ResultCode, GameAPIResult.ResultCode>>();

	/// <summary>
	/// 要求が残っている間 (通信中とエラーダイアログの表示中を含む) true．
	/// </summary>
	public bool IsExecute {
		get {
			return !queue.empty;
		}
	}

	/// <summary>
	/// 通信中表示を受け取り，接続部をシーンを跨いで残るオブジェクトに作る．キューと結果は空に戻る．
	/// </summary>
	public void Initialize(GameObject connectionIndicator)
	{
		// lastConnectID is not reset, so IDs issued before a new Initialize never collide with new
		// ones.
		queue = new RequestQueue();
		results.Clear();
		selects.Clear();
		dialogTypes.Clear();
		converts.Clear();
		current = null;
		dialog = null;

		indicator = connectionIndicator;
		indicator.SetActive(false);

		// The holder survives scene loads, so connectors and running coroutines outlive the scene
		// that made the request.
		GameObject holder = new GameObject("NetManager");
		Object.DontDestroyOnLoad(holder);
		connectors = new Dictionary<Connector.Type, NetworkConnector>();
		connectors[Connector.Type.API] = holder.AddComponent<GameAPIConnector>();
		connectors[Connector.Type.AssetBundle] = holder.AddComponent<AssetBundleDownloader>();
	}

	/// <summary>
	/// 要求をキューの後ろに積み，接続 ID を返す．
	/// </summary>
	public int AddRequest(Connector.Type type, Hashtable request)
	{
		int connectID = ++lastConnectID;
		queue.push(new Hashtable() {
			{"id", connectID},
			{"type", type},
			{"request", request},
		});
		return connectID;
	}

	/// <summary>
	/// 結果コードを取り出して消す．結果のない ID は UNKNOWN．
	/// </summary>
	public GameAPIResult.ResultCode PopResultCode(int connectID)
	{
		GameAPIResult.ResultCode resultCode;
		// Popping removes the entry, so a second pop of the same ID returns UNKNOWN.
		if (!results.TryGetValue(connectID, out resultCode)) {
			return GameAPIResult.ResultCode.UNKNOWN;
		}
		results.Remove(connectID);
		return resultCode;
	}

	/// <summary>
	/// 結果コードと，エラーダイアログで押されたボタン (ダイアログを出さなければ None) を取り出す．
	/// </summary>
	public GameAPIResult.ResultCode PopResultCode(int connectID, out ErrorDialogBox.Select select)
	{
		if (!selects.TryGetValue(connectID, out select)) {
			select = ErrorDialogBox.Select.None;
		}
		selects.Remove(connectID);
		return PopResultCode(connectID);
	}

	/// <summary>
	/// この要求が失敗したらその種類のエラーダイアログを開く．
	/// </summary>
	public void SetErrorDialogType(int connectID, ErrorDialogBox.Type type)
	{
		dialogTypes[connectID] = type;
	}

	/// <summary>
	/// この要求の結果コード from を to に読み替える (ダイアログの文言も to のもの)．
	/// </summary>
	public void AddResultCodeConvertInfo(int connectID, GameAPIResult.ResultCode from, GameAPIResult.ResultCode to)
	{
		if (!converts.ContainsKey(connectID)) {
			converts[connectID] = new Dictionary<GameAPIResult.ResultCode, GameAPIResult.ResultCode>();
		}
		// Setting the same source code again replaces the earlier target.
		converts[connectID][from] = to;
	}

	/// <summary>
	/// 毎フレーム: ダイアログの終わり，接続の終わり，次の要求の開始を見る．
	/// </summary>
	public void Update()
	{
		if (queue.empty) {
			return;
		}
		// The front request stays in the queue until finish. A dialog, a running connection and a
		// new start are checked in that order, so at most one runs at a time.
		int connectID = (int)queue.front["id"];

		if (dialog != null) {
			if (!dialog.IsClose) {
				return;
			}
			// The pressed button is saved for PopResultCode with select.
			selects[connectID] = dialog.SelectResult;
			dialog = null;
			finish(connectID);
			return;
		}

		if (current != null) {
			if (current.IsComplete) {
				complete(connectID);
			}
			return;
		}

		// Set here and cleared in finish, bracketing one request.
		queue.use = true;
		indicator.SetActive(true);
		current = connectors[(Connector.Type)queue.front["type"]];
		current.Connect(connectID, (Hashtable)queue.front["request"]);
	}

	private void complete(int connectID)
	{
		GameAPIResult.ResultCode resultCode = current.ResultCode;
		Dictionary<GameAPIResult.ResultCode, GameAPIResult.ResultCode> convert;
		// Conversion happens before the result is stored and before the dialog is chosen, so both
		// use the converted code.
		if (converts.TryGetValue(connectID, out convert) && convert.ContainsKey(resultCode)) {
			resultCode = convert[resultCode];
		}
		results[connectID] = resultCode;
		current = null;

		// 頼まれていなければ OK のダイアログ (文言のあるコードだけ)．通信エラーとタイムアウトはネットワークの文言で出す
		ErrorDialogBox.Type type;
		bool asked = dialogTypes.TryGetValue(connectID, out type);
		// Only the dialog text is remapped. UNKNOWN uses NET_CONNECT text and TIME_OUT uses
		// NET_TIMEOUT text, while the stored result keeps its original code.
		GameAPIResult.ResultCode message = resultCode == GameAPIResult.ResultCode.UNKNOWN ? GameAPIResult.ResultCode.NET_CONNECT
			: resultCode == GameAPIResult.ResultCode.TIME_OUT ? GameAPIResult.ResultCode.NET_TIMEOUT : resultCode;
		// Maintenance and version-up open the Common modals and finish at once, with no error
		// dialog.
		if (resultCode == GameAPIResult.ResultCode.MAINTENANCE) {
			Common.instance.OpenMaintenanceModal();
		} else if (resultCode == GameAPIResult.ResultCode.VERSION_UP) {
			Common.instance.OpenVersionUpModal();
		} else if (resultCode != GameAPIResult.ResultCode.SUCCESS && (asked || messages.GetMessageData(message) != null)) {
			dialog = new ErrorDialogBox();
			dialog.Open(message, type);
			// Returning leaves the request at the front, and Update finishes it once the dialog
			// closes.
			return;
		}
		finish(connectID);
	}

	private void finish(int connectID)
	{
		// Only per-request settings are dropped. Results and selections remain until popped.
		dialogTypes.Remove(connectID);
		converts.Remove(connectID);
		queue.pop();
		queue.use = false;
		// The indicator stays on while more requests wait.
		indicator.SetActive(!queue.empty);
	}
}
