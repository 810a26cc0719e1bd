/// <summary>
/// State contract for an entity of type GameEntityT: enter, execute, exit, and handle telegram
/// messages.
/// </summary>
public interface IState<GameEntityT> {
	void Execute(GameEntityT entity);
	void Enter(GameEntityT entity);
	void Exit(GameEntityT entity);
	bool OnMessage(GameEntityT entity, Telegram telegram);
}
