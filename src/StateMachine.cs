using UnityEngine;

/// <summary>
/// ステートマシン
/// </summary>
public class StateMachine<GameEntityT> {
    /// <summary>
    /// ステートマシンを実装するエンティティ
    /// </summary>
    private GameEntityT gameEntity;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="ge">エンティティ</param>
    public StateMachine(GameEntityT ge) {
        gameEntity = ge;
        CurrentState = null;
        PreviousState = null;
        GlobalState = null;
    }

    /// <summary>
    /// 現在の状態
    /// </summary>
    public IState<GameEntityT> CurrentState { get; set; }

    /// <summary>
    /// 直前の状態
    /// </summary>
    public IState<GameEntityT> PreviousState { get; set; }

    /// <summary>
    /// グローバルな状態
    /// </summary>
    public IState<GameEntityT> GlobalState { get; set; }

    /// <summary>
    /// Update処理
    /// </summary>
    public void Update() {
        // The global state runs before the current state on every update.
        if (GlobalState != null) {
            GlobalState.Execute(gameEntity);
        }
        if (CurrentState != null) {
            CurrentState.Execute(gameEntity);
        }
    }

    /// <summary>
    /// メッセージを処理
    /// </summary>
    /// <param name="telegram">送信されるメッセージが登録されている</param>
    /// <returns>true:メッセージ処理成功 false:メッセージ処理失敗</returns>
    public bool HandleMessage(Telegram telegram) {
        // The current state takes precedence; the global state only gets the message when there is
        // no current state. True means a state received it, not that the state acted on it.
        if (CurrentState != null) {         // 現在の状態がある場合
            CurrentState.OnMessage(gameEntity, telegram);     // メッセージを処理
            return true;                                      //trueを返却
        }
        if (GlobalState != null) {          //グローバル状態がある場合
            GlobalState.OnMessage(gameEntity, telegram);      // メッセージを処理
            return true;                                      //trueを返却
        }
        return false;                       //処理できない場合falseを返却
    }

    /// <summary>
    /// 現在の状態を変更す
    /// </summary>
    /// <param name="newState">新しい状態</param>
    public void ChangeState(IState<GameEntityT> newState) {
        // PreviousState is overwritten even when the current state is null, and Exit runs before
        // the new state's Enter.
        PreviousState = CurrentState;        //直前の状態を保存
        if (CurrentState != null) {
            CurrentState.Exit(gameEntity);   //状態から抜ける処理を呼出し
        }
        CurrentState = newState;             //現在の状態を更新
        if (CurrentState != null) {
            CurrentState.Enter(gameEntity);  //状態に入るときの処理を呼出し
        }
    }

    /// <summary>
    /// 直前の状態に戻る
    /// </summary>
    public void RevertToPreviousState() {
        // Calling this twice in a row returns to the state you started from, because ChangeState
        // stores the state it leaves.
        ChangeState(PreviousState);
    }

    /// <summary>
    /// 現在の状態が指定した状態クラスかどうか
    /// </summary>
    /// <param name="state">いるかどうか比較したいクラス</param>
    /// <returns>true:現在の状態と同じクラス false:異なるクラス</returns>
    public bool IsInState(IState<GameEntityT> state) {
        // Both CurrentState and state must be non-null, since GetType is called on each; only the
        // classes are compared, not the instances.
        return CurrentState.GetType() == state.GetType();
    }
}
