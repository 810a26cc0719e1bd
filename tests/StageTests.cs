using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests
{
	// J43/J45: tutorial stage 0 from a first launch: the scripted first tap merges three level-1
	// pieces into a level-2 one, whose shot kills the enemy in its lane for twice its reward.
	[Fact]
	public void FirstTapMergesThreePiecesAndTheShotScoresAKill() { Isolated.Run(typeof(StageTests), nameof(FirstTapMergesThreePiecesAndTheShotScoresAKillBody)); }

	static void FirstTapMergesThreePiecesAndTheShotScoresAKillBody()
	{
		using (GameHost host = new GameHost(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json")))
		{
			host.Wait(3);
			// one shot kills: the enemy of lane 2 is weak
			DataEnemy enemy = Common.masterData.GetDataEnemy(10001);
			enemy.maxHp = 1;
			enemy.rewardScore = 100;
			host.Tap("GameStartButton");
			host.Wait(6);
			StageScene scene = GameObject.Find("Scene").GetComponent<StageScene>();
			Assert.Equal(StageScene.Phase.Game, scene.phase);

			TapCell(host, 2, 2);	// the tutorial's first cut
			TapCell(host, 2, 2);
			host.Wait(1);

			StageEntity[] row = Enumerable.Range(10, 5).Select(i => scene.StageEntityList.Single(e => e.Index == i)).ToArray();
			Assert.Equal(new[] { 0, 0, 2, 0, 0 }, row.Select(e => e.Lv));
			Assert.True(row[1].IsEmpty && row[3].IsEmpty);
			Assert.Equal(StageEntity.Kinds.BP, row[2].Kind);

			// killed at the top of the lane: reward × 2
			Assert.Equal(200, scene.Result.stagescore);
		}
	}

	static void TapCell(GameHost host, int x, int y)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(StageConfig.CELL_XS[x], StageConfig.CELL_YS[y], 0));
		host.TapAt(p.x, p.y);
		host.Wait(0.5f);
	}
}
