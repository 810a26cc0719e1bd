/// <summary>
/// 何もしない待機状態（ステージの準備中、クリア後、ポーズ中など、盤面を操作させない間）
/// </summary>
public class StageScene_Idle : Singleton, IState<StageScene>
{
	/// <summary>
	/// Enter, Execute and Exit are empty: entering, running or leaving this state changes nothing.
	/// </summary>
	public void Enter(StageScene scene)
	{
	}

	public void Execute(StageScene scene)
	{
	}

	public void Exit(StageScene scene)
	{
	}

	public bool OnMessage(StageScene scene, Telegram telegram)
	{
		return true;
	}
}
