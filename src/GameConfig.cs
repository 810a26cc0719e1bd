/// <summary>
/// いま遊ぶステージ (Common.gameConfig)。
/// </summary>
public class GameConfig
{
	public int StageId;
	public string StageName;
}
