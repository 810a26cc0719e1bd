using UnityEngine;
using Xunit;

public class StageBingoTests
{
	// A BP ice tile (no condition value) and an ice tile (value 0) count into one ice mission.
	[Fact]
	public void BothIceTilesCountIntoOneMission() { Isolated.Run(typeof(StageBingoTests), nameof(BothIceTilesCountIntoOneMissionBody)); }

	static void BothIceTilesCountIntoOneMissionBody()
	{
		StageBingo bingo = new GameObject("StageBingo").AddComponent<StageBingo>();
		bingo.UpdateMission(StageBingo.MissionType.ICE_TILE, 1);
		bingo.UpdateMission(StageBingo.MissionType.ICE_TILE, 1, 0);
		bingo.UpdateMission(StageBingo.MissionType.PRISON_TILE, 1, 3);
		Assert.Equal("18,2,0;20,1,3;", bingo.Format());
	}
}
