/// <summary>
/// メッセージ送信クラス
/// </summary>
public class Telegram {
  /// <summary>DoCommandで呼び出される</summary>  
  public event OnCommand onCommand;
  /// <summary>onCommandイベントのデリゲート</summary>
  public delegate void OnCommand();

  /// <summary>
  /// コンストラクタ
  /// </summary>
  public Telegram() {
    // -1 marks sender, receiver and message as not set.
    Sender = -1;
    Receiver = -1;
    Message = -1;
    ExtraInfo = null;
  }

  /// <summary>
  /// 送信クラス
  /// </summary>
  public int Sender { get; set; }

  /// <summary>
  /// 受信クラス
  /// </summary>
  public int Receiver { get; set; }

  /// <summary>
  /// メッセージ
  /// </summary>
  public int Message { get; set; }

  /// <summary>
  /// 拡張情報：いろんな型の変数を送りたいときに使う
  /// </summary>
  public object ExtraInfo { get; set; }

  /// <summary>
  /// コマンド実行
  /// </summary>
  public void DoCommand() {
    // With no subscriber the event is null and this call throws, so attach onCommand before
    // calling.
    onCommand();
  }
}
