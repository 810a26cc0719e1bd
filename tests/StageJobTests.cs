using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs of playing a stage (J42-J58), each driven from the start by taps as a player would,
/// on stages of the server stand-in's data that hold what the job needs.
/// </summary>
public class StageJobTests
{
	// J42: stage 5's table lays bonus cells at its four inner corners; four starting pieces stand
	// apart and five treasures wait at the bottom; the splash shows the helper, Start begins play.
	[Fact]
	public void J42_TheBoardComesFromTheStageTableAndTheSplashStartsPlay() { Isolated.Run(typeof(StageJobTests), nameof(J42Body)); }

	static void J42Body()
	{
		using (GameHost host = Boot())
		{
			StageScene scene = Enter(host, 5, false);
			Assert.Equal(StageScene.Phase.Splash, scene.phase);
			Assert.Contains(Common.userData.UserHelp.name, GameObject.Find("SCN_Splash/Helper/Sprite_helpBP/Label_helptext").GetComponent<UILabel>().text);

			Assert.Equal(new[] { 6, 8, 16, 18 }, scene.StageEntityList.Where(e => e.Kind == StageEntity.Kinds.BonusTileX2).Select(e => e.Index).OrderBy(i => i));
			int[] bps = scene.StageEntityList.Where(e => e.IsBP()).Select(e => e.Index).ToArray();
			Assert.Equal(4, bps.Length);
			Assert.DoesNotContain(bps, a => bps.Any(b => Math.Abs(a - b) == 5 || (Math.Abs(a - b) == 1 && a / 5 == b / 5)));
			Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<BaseTreasure>().Length);

			host.Tap("SCN_Splash/StartButton");
			host.Wait(2);
			Assert.Equal(StageScene.Phase.Game, scene.phase);
			Assert.False(LockObject.Instance.IsLock());
		}
	}

	// J43: on tutorial stage 0 three level-1 pieces merge into the cell placed last, and the
	// level-2 piece made there joins two others into level 3 (a combo); each placement is a turn.
	[Fact]
	public void J43_ThreeTouchingPiecesMergeAndTheMergedOneChainsOn() { Isolated.Run(typeof(StageJobTests), nameof(J43Body)); }

	static void J43Body()
	{
		using (GameHost host = Boot(0))
		{
			host.Tap("GameStartButton");
			host.Wait(6);
			StageScene scene = Scene();
			Cell(host, 2, 2);	// the first cut
			Cell(host, 2, 2, 7);
			Cell(host, 1, 1);
			Cell(host, 1, 3);
			Assert.Equal(new[] { 1, 2, 1 }, new[] { At(scene, 1, 1).Lv, At(scene, 2, 2).Lv, At(scene, 1, 3).Lv });

			Cell(host, 1, 2);
			Assert.Equal(new[] { 0, 2, 2, 0 }, new[] { At(scene, 1, 1).Lv, At(scene, 1, 2).Lv, At(scene, 2, 2).Lv, At(scene, 1, 3).Lv });
			Assert.True(At(scene, 1, 1).IsEmpty && At(scene, 1, 3).IsEmpty);
			Assert.Equal(4, scene.Turn);

			// the front piece is level 2: with (1,2) and (2,2) it makes level 3 at (2,3)
			Cell(host, 2, 3);
			Assert.Equal(3, At(scene, 2, 3).Lv);
			Assert.Equal(1, scene.StageEntityList.Count(e => e.IsBP()));
			Assert.True(GameObject.Find("HUD_tensiongauge").GetComponent<TensionGauge>().Number > 0);
		}
	}

	// J44: the owner of hold item 301 parks the front piece in the hold slot (the next one moves
	// up) and swaps it back with a second tap; three next pieces are always shown.
	[Fact]
	public void J44_TheHoldSlotParksTheFrontPieceAndSwapsItBack() { Isolated.Run(typeof(StageJobTests), nameof(J44Body)); }

	static void J44Body()
	{
		using (GameHost host = Boot(7, server => Items(server, 301, 1)))
		{
			StageScene scene = Enter(host, 3);
			List<StageEntity> next = Next();
			Assert.Equal(3, next.Count);
			int front = next[0].Lv, second = next[1].Lv, third = next[2].Lv;

			host.TapAt(138, 517);	// the hold slot left of the next piece
			host.Wait(1);
			HUD_Hold hold = GameObject.Find("HUD_hold").GetComponent<HUD_Hold>();
			Assert.True(hold.IsSet001);
			Assert.Equal(front, hold.holdBP001.Lv);
			Assert.Equal(new[] { second, third }, Next().Take(2).Select(e => e.Lv));
			Assert.Equal(3, Next().Count);

			host.TapAt(138, 517);
			host.Wait(1);
			Assert.Equal(front, Next()[0].Lv);
			Assert.Equal(second, hold.holdBP001.Lv);
			Assert.Equal(0, scene.Turn);
		}
	}

	// J45: enemies enter on the turns of the stage's spawn table (stage 3: lane 2 after the first
	// placement, lanes 1 and 3 two turns later); a tapped enemy is locked on; an enemy that reaches
	// the treasures carries one up; the boss (10100, stage 23) shoots a free cell into ice.
	[Fact]
	public void J45_EnemiesEnterOnScheduleAreLockedOnCarryTreasuresAndTheBossIcesATile() { Isolated.Run(typeof(StageJobTests), nameof(J45Body)); }

	static void J45Body()
	{
		using (GameHost host = Boot())
		{
			StageScene scene = Enter(host, 3);
			EnemyManager enemies = GameObject.Find("EnemyManager").GetComponent<EnemyManager>();
			Assert.Empty(enemies.EnemyList);
			Place(host, scene, false);
			Assert.Equal(new[] { 2 }, enemies.EnemyList.Select(e => e.LineId));
			Place(host, scene, false);
			Assert.Single(enemies.EnemyList);
			Place(host, scene, false);
			Assert.Equal(new[] { 1, 2, 3 }, enemies.EnemyList.Select(e => e.LineId).OrderBy(l => l));

			// the enemies walk down a step each turn; tapping one locks it on
			BaseEnemy lane3 = enemies.EnemyList.Single(e => e.LineId == 3);
			float y = lane3.transform.position.y;
			Place(host, scene, false);
			Assert.True(lane3.transform.position.y < y);
			Vector3 at = Camera.main.WorldToScreenPoint(lane3.transform.position);
			host.TapAt(at.x, at.y);
			host.Wait(1);
			Assert.Same(lane3.gameObject, GameObject.Find("BulletManager").GetComponent<BulletManager>().GetCurrentLockOnTarget());

			// an enemy that reaches the treasures carries one up
			for (int i = 0; i < 12 && !UnityEngine.Object.FindObjectsOfType<BaseTreasure>().Any(t => t.IsSnatched); i++)
			{
				Place(host, scene, false);
			}
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<BaseTreasure>(), t => t.IsSnatched);

			// the boss (stage 23: lane 2 on the second turn) fires at a free cell two turn ends later; the cell turns to ice
			scene = Enter(host, 23);
			for (int i = 0; i < 3; i++) Place(host, scene, false);
			Assert.Single(GameObject.Find("EnemyManager").GetComponent<EnemyManager>().EnemyList.OfType<Enemy10100>());
			Assert.DoesNotContain(scene.StageEntityList, e => e.Kind == StageEntity.Kinds.IceTile);
			StageEntity cell = scene.StageEntityList.First(e => e.IsEmpty);
			Cell(host, cell.X, cell.Y, 0);
			WaitFor(host, () => UnityEngine.Object.FindObjectOfType<EnemyBullet>() != null);
			int aim = ((StageEntity)typeof(EnemyBullet).GetField("targetTile", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UnityEngine.Object.FindObjectOfType<EnemyBullet>())).Index;
			host.Wait(2);
			Assert.Equal(new[] { aim }, scene.StageEntityList.Where(e => e.Kind == StageEntity.Kinds.IceTile).Select(e => e.Index));

			// a table row that leaves out its count enters on the turn of the row before it
			Common.masterData.EnemySetTableDic[3] = EnemySetTableLoader.CreateEnemySetTableFromText("<table><entry><ctrlcmd>1</ctrlcmd><queue2>10001</queue2></entry><entry><queue0>10001</queue0></entry><entry><ctrlcmd>END</ctrlcmd></entry></table>");
			scene = Enter(host, 3);
			Place(host, scene, false);
			Assert.Equal(new[] { 0, 2 }, GameObject.Find("EnemyManager").GetComponent<EnemyManager>().EnemyList.Select(e => e.LineId).OrderBy(l => l));
		}
	}

	// J46: a merge that fills the gauge starts fever: a placement then spends no turn, fires a
	// flame arrow, and the enemies walk at 0.3 times their pace.
	[Fact]
	public void J46_AFullGaugeStartsFeverWhereTurnsStopAndEnemiesSlow() { Isolated.Run(typeof(StageJobTests), nameof(J46Body)); }

	static void J46Body()
	{
		using (GameHost host = Boot())
		{
			StageScene scene = Enter(host, 3);
			// the merges so far have all but filled the gauge: the next merge fills it
			GameObject.Find("HUD_tensiongauge").GetComponent<TensionGauge>().SetTension(9.9f);
			for (int i = 0; i < 12 && !scene.IsFever; i++)
			{
				Place(host, scene, true);
			}
			Assert.True(GameObject.Find("StageFever").activeInHierarchy);
			int turn = scene.Turn;
			BaseEnemy enemy = GameObject.Find("EnemyManager").GetComponent<EnemyManager>().EnemyList.First(e => !e.IsDead);
			float y = enemy.transform.position.y;
			StageEntity cell = scene.StageEntityList.First(e => e.IsEmpty && e.X != enemy.LineId && !Neighbours(scene, e.Index).Any(n => n.IsBP()));
			Cell(host, cell.X, cell.Y);
			Assert.Equal(turn, scene.Turn);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<FlameArrow>());
			float step = Common.masterData.GetDataEnemy(enemy.EnemyId).moveDown / 100f;
			Assert.InRange(y - enemy.transform.position.y, step * 0.25f, step * 0.35f);
		}
	}

	// J47: the gimmick tiles of the stage tables in play: a merge on a bonus cell fires twice,
	// merges beside a prison, treasure chest or ice hit it, a jibakun blows its piece up after 5
	// turns, a crack wears under pieces, a mole blocks its cell, the desert spreads every 4 turns,
	// the conveyor carries a piece, the freezer ices a cell every 5 turns, BP ice holds a piece.
	[Fact]
	public void J47_EveryGimmickTileOfTheStageTablesWorksInPlay() { Isolated.Run(typeof(StageJobTests), nameof(J47Body)); }

	static void J47Body()
	{
		using (GameHost host = Boot(7, server => server.NewUser["ExtraLife"] = 10))	// hearts for eleven stages
		{
			StageScene scene = Enter(host, 27);
			Assert.Equal(8, scene.BgStageEntityList.Count(e => e is BeltConveyorTile));
			Cell(host, 1, 1);	// a belt to the right
			host.Wait(1);
			Assert.True(At(scene, 1, 1).IsEmpty);
			Assert.True(At(scene, 2, 1).IsBP());

			scene = Enter(host, 28);
			Assert.Contains(scene.BgStageEntityList, e => e is FreezerTile && e.Index == 12);
			for (int i = 0; i < 5; i++)
			{
				Place(host, scene, false);
			}
			Assert.Equal(1, scene.StageEntityList.Count(e => e.Kind == StageEntity.Kinds.IceTile || e.Kind == StageEntity.Kinds.BPIceTile));

			scene = Enter(host, 29);
			BPIceTile[] ice = scene.StageEntityList.OfType<BPIceTile>().ToArray();
			Assert.Equal(new[] { 0, 4 }, ice.Select(t => t.Index).OrderBy(i => i));
			Assert.All(ice, t => Assert.Equal(1, t.HP));
			Assert.All(ice, t => Assert.Equal(StageEntity.Kinds.FreezeBP, t.FreezeBP.Kind));

			// stage 5: a merge made on the bonus cell (1,1) shows "x2" (its shots fire twice)
			scene = Enter(host, 5);
			MergeOn(host, scene, 6);
			Assert.True(At(scene, 1, 1).Lv >= 2);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<ComboDisp>(), p => p.type == 5);
			host.Wait(1);

			// stage 10: a merge made at (2,1), its other pieces not touching the prison (2,2),
			// frees the level-3 captive there
			scene = Enter(host, 10);
			Assert.IsType<PrisonTile>(At(scene, 2, 2));
			MergeOn(host, scene, 7);
			Assert.True(At(scene, 2, 2).IsBP());
			Assert.Equal(3, At(scene, 2, 2).Lv);

			// stage 11: a merge beside a treasure chest opens it for 50 gold
			scene = Enter(host, 11);
			for (int i = 0; i < 15 && scene.StageEntityList.Count(e => e is TreasureTile) == 4; i++)
			{
				Place(host, scene, true, 6);
			}
			Assert.True(scene.Result.gold > 0);
			Assert.Equal(50 * (4 - scene.StageEntityList.Count(e => e is TreasureTile)), scene.Result.gold);

			// stage 25: ice of 3 HP loses HP to merges beside it, then breaks into a free cell
			scene = Enter(host, 25);
			IceTile ice3 = (IceTile)At(scene, 1, 1);
			Assert.Equal(3, ice3.HP);
			for (int i = 0; i < 15 && ice3.HP == 3; i++)
			{
				Place(host, scene, true, 6);
			}
			Assert.True(ice3.HP < 3);
			for (int i = 0; i < 20 && ice3.HP > 0; i++)
			{
				Place(host, scene, true, 6);
			}
			Assert.True(At(scene, 1, 1).IsEmpty);

			// stage 16: a piece on the jibakun cell (1,2) counts down from 5 and blows up on turn 6
			scene = Enter(host, 16);
			Cell(host, 1, 2);
			Assert.True(scene.BgStageEntityList.Single(e => e.Index == 11).transform.Find("count5").gameObject.activeSelf);
			for (int i = 0; i < 4; i++)
			{
				Place(host, scene, false, 24);
			}
			Assert.True(At(scene, 1, 2).IsBP());
			Place(host, scene, false, 24);
			Assert.True(At(scene, 1, 2).IsEmpty);

			// stage 17: a turn ending on the crack (2,2) wears 2 of its 6 HP; the third opens a hole
			scene = Enter(host, 17);
			CrackTile crack = scene.BgStageEntityList.OfType<CrackTile>().Single();
			Cell(host, 2, 2);
			Assert.Equal(4, crack.Hp);
			for (int i = 0; i < 30 && crack.Hp > 0; i++)
			{
				if (At(scene, 2, 2).IsEmpty) Cell(host, 2, 2); else Place(host, scene, true, 12);
			}
			Assert.True(crack.transform.Find("mode6").gameObject.activeSelf);

			// stage 20: a mole pops up from a hole within 5 turns; its cell takes no piece then
			scene = Enter(host, 20);
			MoleTile[] moles = scene.BgStageEntityList.OfType<MoleTile>().ToArray();
			for (int i = 0; i < 5 && moles.All(m => m.IsEnable()); i++)
			{
				Place(host, scene, false, 10);
			}
			MoleTile mole = moles.First(m => !m.IsEnable());
			int turn = scene.Turn;
			Cell(host, mole.X, mole.Y);
			Assert.Equal(turn, scene.Turn);
			Assert.False(At(scene, mole.X, mole.Y).IsEmpty || At(scene, mole.X, mole.Y).IsBP());

			// stage 26: the desert (2,2) takes a cell beside it on every 4th turn
			scene = Enter(host, 26);
			Cell(host, 0, 0);	// the stage's cut takes this tap
			for (int i = 0; i < 4; i++)
			{
				Assert.Single(scene.StageEntityList, e => e is DesertTile);
				Place(host, scene, false, 0);
			}
			Assert.Equal(2, scene.StageEntityList.Count(e => e is DesertTile));
			Assert.Contains(Neighbours(scene, 12), e => e is DesertTile);
		}
	}

	// level-1 pieces gather beside the cell (other pieces go to the far corner) until one placed
	// on the cell merges
	static void MergeOn(GameHost host, StageScene scene, int cell)
	{
		for (int i = 0; i < 20 && At(scene, cell % 5, cell / 5).Lv < 2; i++)
		{
			StageEntity side = Neighbours(scene, cell).FirstOrDefault(n => n.IsEmpty);
			if (Next()[0].Lv == 1 && Neighbours(scene, cell).Count(n => n.IsBP() && n.Lv == 1) >= 2) Cell(host, cell % 5, cell / 5, 1);
			else if (Next()[0].Lv == 1 && side != null) Cell(host, side.X, side.Y);
			else Place(host, scene, false, 24);
		}
	}

	// J48: x2 candy, the fever drink and the garlic barrier chosen before the stage are spent at its
	// start (three bonus cells, a barrier, more gauge for each merged piece); in the stage
	// keshi-keshi removes a tapped piece (with none left its button sells one), bake-danuki turns the
	// next piece into one that merges with any, and time stop lets a placement pass without a turn.
	[Fact]
	public void J48_PreStageItemsAndKeshiKeshiBakeDanukiTimeStopAreSpentAndWork() { Isolated.Run(typeof(StageJobTests), nameof(J48Body)); }

	static void J48Body()
	{
		using (GameHost host = Boot(7, server => { Items(server, 101, 2); Items(server, 102, 1); Items(server, 103, 1); }))
		{
			StageScene scene = Enter(host, 3, true, 201, 202, 203);
			GameServer.UserState user = host.Server.GetUser(Common.instance.appData.UUID);
			Assert.Equal(3, scene.StageEntityList.Count(e => e.Kind == StageEntity.Kinds.BonusTileX2));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<Barrier>());
			Assert.Equal(new[] { 0, 0, 0 }, new[] { ItemCount(user, 201), ItemCount(user, 202), ItemCount(user, 203) });

			int piece = scene.StageEntityList.First(e => e.IsBP()).Index;
			int pieces = scene.StageEntityList.Count(e => e.IsBP());
			host.Tap("HUD_item02");	// keshi-keshi, then the piece to remove
			host.Wait(1);
			Cell(host, piece % 5, piece / 5);
			Assert.True(At(scene, piece % 5, piece / 5).IsEmpty);
			Assert.Equal(pieces - 1, scene.StageEntityList.Count(e => e.IsBP()));
			Assert.Equal(0, ItemCount(user, 102));
			host.Tap("HUD_item02");	// none left: the button offers the purchase
			host.Wait(1.5f);
			host.Tap("ItemDetail/Button_Purchase");
			host.Wait(3);
			host.Tap("ItemSuccess/Button_OK");
			host.Wait(1.5f);
			Assert.Equal(1, ItemCount(user, 102));

			// pieces placed apart until a cell touches two level-1 pieces; bake-danuki's piece there merges
			Func<StageEntity> between = () => scene.StageEntityList.FirstOrDefault(e => e.IsEmpty && Neighbours(scene, e.Index).Count(n => n.IsBP() && n.Lv == 1) >= 2);
			for (int i = 0; i < 10 && between() == null; i++)
			{
				Place(host, scene, false);
			}
			int cell = between().Index;
			host.Tap("HUD_item03");
			host.Wait(1);
			Assert.Equal(StageEntity.Kinds.AlmightyBP, Next()[0].Kind);
			Cell(host, cell % 5, cell / 5);
			Assert.True(At(scene, cell % 5, cell / 5).Lv >= 2);
			Assert.Equal(0, ItemCount(user, 103));
			// with the drink (item 202, param 20 %) each merged piece adds 0.8 x 1.2 to the gauge, not 0.8
			float merged = GameObject.Find("HUD_tensiongauge").GetComponent<TensionGauge>().Number / (0.8f * 1.2f);
			Assert.Equal(Math.Round(merged), merged, 3);

			int turn = scene.Turn;
			host.Tap("HUD_item01");	// time stop
			host.Wait(3);
			Assert.Equal(1, ItemCount(user, 101));
			Place(host, scene, false);
			Assert.Equal(turn, scene.Turn);
			Assert.True(scene.Result.IsPenalty);
		}
	}

	// J49: stage 9 must be won within 60 seconds: the HUD counts down, and at 0 the stage fails
	// with "time over" and offers to continue; No starts the stage over from "Ready". The ice goal
	// (stage 13), the evolution goal (stage 15: three evolutions to level 2) and the score goal
	// (stage 12: 1,000) show their value on the HUD, and play that meets them clears the stage.
	[Fact]
	public void J49_TimeIceEvolutionAndScoreGoalsShowOnTheHudAndEndInGameOverOrClear() { Isolated.Run(typeof(StageJobTests), nameof(J49Body)); }

	static void J49Body()
	{
		using (GameHost host = Boot(7, server => server.NewUser["ContinueCount"] = 1))	// not the first continue, whose No is off
		{
			StageScene scene = Enter(host, 9);
			Assert.Equal(ClearCondition.Type.Time, scene.StageClearCondition.Type);
			host.Wait(10);
			Assert.InRange(scene.LeftTime, 48, 51);
			host.Wait(52);
			Assert.Equal(StageScene.Phase.GameOver, scene.phase);
			host.Wait(3);
			Assert.NotNull(GameObject.Find("ContinueModal(Clone)/Top"));

			host.Tap("Button_No");
			host.Wait(3);
			Assert.Equal(StageScene.Phase.Game, scene.phase);
			Assert.InRange(scene.StageClearCondition.Value, 570, 600);

			// the goal's value on the HUD; merges played until the stage ends
			Func<TextMesh> hud = () => GameObject.Find("HUDRoot/HUD_ClearCondition/cond" + ((int)Scene().StageClearCondition.Type).ToString("D2") + "/number").GetComponent<TextMesh>();
			Action playOut = () => { for (int i = 0; i < 80 && Scene().phase == StageScene.Phase.Game; i++) { Place(host, Scene(), true); } };
			scene = Enter(host, 13);	// the ice count falls as merges beside the ice break it
			Assert.Equal("×4", hud().text);
			Assert.Equal(4, scene.StageEntityList.Count(e => e.Kind == StageEntity.Kinds.IceTile));
			playOut();
			Assert.Equal(StageScene.Phase.GameClear, scene.phase);
			Assert.Equal("×0", hud().text);

			scene = Enter(host, 15);	// the count falls with each evolution to level 2, and OK shows at 0
			Assert.Equal("×3", hud().text);
			playOut();
			Assert.Equal(StageScene.Phase.GameClear, scene.phase);
			Assert.Equal("×0", hud().text);
			Assert.NotNull(GameObject.Find("HUDRoot/HUD_ClearCondition/cond16/icon_ok"));

			scene = Enter(host, 12);	// the HUD shows the score to reach; the kills pass it
			Assert.Equal("1,000", hud().text);
			// each kill's pop-up adds its score to the HUD score and goes
			for (int i = 0; i < 40 && scene.Result.stagescore < 500; i++) { Place(host, scene, true); }
			host.Wait(4);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<ScorePopup>());
			Assert.Equal(scene.Result.stagescore, GameObject.Find("HUD_StageScore").GetComponent<HUD_StageScore>().Score);
			playOut();
			Assert.Equal(StageScene.Phase.GameClear, scene.phase);
			Assert.True(scene.Result.stagescore >= 1000);
		}
	}

	// J50: after a game over the first continue is free and the second costs 5 crystals, both
	// spent by the server; Yes puts 20 seconds back on the clock.
	[Fact]
	public void J50_TheFirstContinueIsFreeTheSecondIsPaidAtTheServer() { Isolated.Run(typeof(StageJobTests), nameof(J50Body)); }

	static void J50Body()
	{
		using (GameHost host = Boot())
		{
			StageScene scene = Enter(host, 9);
			GameServer.UserState user = host.Server.GetUser(Common.instance.appData.UUID);
			int crystal = user.Int("Crystal");
			foreach (int price in new[] { 0, 5 })
			{
				host.Wait(64);
				Assert.Equal(price.ToString(), GameObject.Find("ContinueModal(Clone)/Top/Label_Price").GetComponent<UILabel>().text);
				// the first one's tutorial: the "free" balloon, and No off
				Assert.Equal(price == 0, GameObject.Find("ContinueModal(Clone)/Top/UISprite") != null);
				Assert.Equal(price != 0, GameObject.Find("ContinueModal(Clone)/Top/Button_No").GetComponent<UIButton>().isEnabled);
				host.Tap("Button_Yes");
				host.Wait(2);
				Assert.Null(GameObject.Find("ContinueTutorial"));
				crystal -= price;
				Assert.Equal(crystal, user.Int("Crystal"));
				Assert.Equal(crystal, Common.userData.Crystal);
				Assert.Equal(StageScene.Phase.Game, scene.phase);
				Assert.InRange(scene.LeftTime, 17, 20);
			}
			Assert.Equal(2, user.Int("ContinueCount"));
		}
	}

	// J51: the pause menu's self-destruct blows up the pieces and lays a new board; give up leaves
	// for the stage map.
	[Fact]
	public void J51_SelfDestructRebuildsTheBoardAndGiveUpLeaves() { Isolated.Run(typeof(StageJobTests), nameof(J51Body)); }

	static void J51Body()
	{
		using (GameHost host = Boot())
		{
			StageScene scene = Enter(host, 3);
			Place(host, scene, false);
			Place(host, scene, false);
			host.Tap("PauseMenu/button01");
			host.Wait(1);
			host.Tap("PauseMenu/menubase/ButtonExplode");
			host.Wait(1);
			host.Tap("SCN_AreYouJibaku/Button_Yes");
			host.Wait(6);
			Assert.Equal(StageScene.Phase.Game, scene.phase);
			Assert.True(scene.Result.IsPenalty);
			Assert.Equal(4, scene.StageEntityList.Count(e => e.IsBP()));
			Place(host, scene, false);	// a tap on the board (no UI there) does not reach the menu, which stays NGUI's fallThrough
			Assert.Null(GameObject.Find("PauseMenu/menubase"));

			host.Tap("PauseMenu/button01");
			host.Wait(1);
			host.Tap("PauseMenu/menubase/ButtonExit");
			host.Wait(1);
			host.Tap("SCN_Giveup/Button_Yes");
			host.Wait(4);
			Assert.Equal("StageSelect", Application.loadedLevelName);
		}
	}

	// J52, J53, J55: replaying stage 0 after the tutorial: the last happy pays 600 a turn left,
	// counted up by 100 a half second; the result adds it up, stars it and records it at the
	// server; Retry spends a heart and restarts.
	[Fact]
	public void J52_J53_J55_TheClearPaysTheBonusesRecordsTheResultAndRetries() { Isolated.Run(typeof(StageJobTests), nameof(J52Body)); }

	static void J52Body()
	{
		using (GameHost host = Boot())
		{
			StageScene scene = Enter(host, 0);
			PlayTutorialStage0(host);
			Assert.Equal(StageScene.Phase.GameClear, scene.phase);
			host.Wait(8);
			int left = scene.TurnMax - scene.Turn;
			UILabel bonus = GameObject.Find("SCN_LastHappy/LH_spdbase/Label_Bonus").GetComponent<UILabel>();
			int counted = int.Parse(bonus.text, System.Globalization.NumberStyles.AllowThousands);
			host.Wait(2);
			Assert.InRange(int.Parse(bonus.text, System.Globalization.NumberStyles.AllowThousands) - counted, 300, 400);
			host.Wait(14);
			Assert.Equal((left * 600).ToString("N0"), bonus.text);
			host.Tap("SCN_LastHappy/Button_Next");
			host.Wait(5);
			ResultInfo result = scene.Result;
			Assert.Equal(result.stagescore + left * 600 + result.evoscore, result.totalscore);
			Assert.Equal(result.totalscore.ToString("N0"), GameObject.Find("Label_BestScore").GetComponent<UILabel>().text);
			GameServer.UserState user = host.Server.GetUser(Common.instance.appData.UUID);
			JsonObject record = user.List("UserStageList").Cast<JsonObject>().Single(s => (int)s["stageId"] == 0);
			Assert.Equal(result.totalscore, (int)record["score"]);
			Assert.Equal(3, (int)record["star"]);

			host.Tap("TristellaCrystal(Clone)/Button_OK");
			WaitFor(host, () => GameObject.Find("Result_BpExp(Clone)/Button_OK")?.GetComponent<UIButton>().isEnabled == true);
			host.Tap("Result_BpExp(Clone)/Button_OK");	// the team's EXP (counted up)
			host.Wait(3);
			host.Tap("Assistant(Clone)/Apply/Button_No");
			host.Wait(2);
			int life = user.Int("Life");
			host.Tap("Button_Retry/Foreground");
			host.Wait(6);
			Assert.Equal(life - 1, user.Int("Life"));
			Assert.Equal(0, Scene().Turn);
			Assert.Equal(StageScene.Phase.Game, Scene().phase);
		}
	}

	// J53: a clear that earns no star and no record still leads on to the team's EXP.
	[Fact]
	public void J53_AClearWithoutAStarOrARecordLeadsOn() { Isolated.Run(typeof(StageJobTests), nameof(J53NoStarBody)); }

	static void J53NoStarBody()
	{
		using (GameHost host = Boot(7, server => server.NewUser["UserStageList"] = new JsonArray {
			new JsonObject { ["stageId"] = 0, ["score"] = 900000, ["star"] = 3, ["clearCount"] = 1, ["isClear"] = true } }))
		{
			DataStageStar stars = Common.masterData.StageStarList.Find(s => s.stageId == 0);
			stars.star1 = stars.star2 = stars.star3 = 900000;
			StageScene scene = Enter(host, 0);
			PlayTutorialStage0(host);
			host.Wait(30);
			host.Tap("SCN_LastHappy/Button_Next");
			WaitFor(host, () => GameObject.Find("Result_BpExp(Clone)/Button_OK")?.GetComponent<UIButton>().isEnabled == true);
			Assert.Equal(0, scene.Result.star);
			Assert.Null(GameObject.Find("SCN_Result/Main/Upper/Stars/1"));
		}
	}

	// J54, J56: clearing stage 2 levels the player up (a tap passes the panel), drops its BP card
	// (2017) and then offers to befriend the helper: Yes sends the request to the helper at the server.
	[Fact]
	public void J54_J56_TheRewardsComeInTurnAndTheHelperIsAskedToBeAFriend() { Isolated.Run(typeof(StageJobTests), nameof(J54Body)); }

	static void J54Body()
	{
		using (GameHost host = Boot())
		{
			GameServer.UserState user = host.Server.GetUser(Common.instance.appData.UUID);
			user.Own["TotalExp"] = 30;	// the stage's 20 EXP reach level 2 (50)
			StageScene scene = Enter(host, 2);
			PlayTutorialStage2(host);
			host.Wait(10);
			host.Tap("SCN_LastHappy/Button_Next");
			host.Wait(5);
			Assert.Contains(user.List("UserBpList").Cast<JsonObject>(), bp => (int)bp["bpSetId"] == 2017);
			host.Tap("TristellaCrystal(Clone)/Button_OK");
			host.Wait(3);
			Assert.NotNull(GameObject.Find("SCN_Result/LEVELUP_lev"));	// the player's level-up, passed by a tap anywhere
			host.TapAt(320, 568);
			WaitFor(host, () => GameObject.Find("Result_Unlock/Label_Name") != null);	// the card's gauge fills first (longer for a double drop)
			host.Wait(1);
			Assert.Equal("チュートリアルBP", GameObject.Find("Result_Unlock/Label_Name").GetComponent<UILabel>().text);
			host.Tap("Result_Unlock/Button_OK");
			// a tap skips the EXP window's count, here while it waits (0.2 s of real time) on the
			// rank's attack counter, which has ended (0.2 s of game time)
			string attack = "Result_BpExp(Clone)/LineUp/0/Data/Result_BpExp_RankAttack/Label_Attack";
			WaitFor(host, () => GameObject.Find(attack)?.GetComponents<TweenColor>().Length > 0, 1 / 60f);
			host.Wait(0.25f);
			host.TapAt(320, 568);
			host.Wait(1);
			Assert.Equal("80", GameObject.Find("Result_BpExp(Clone)/LineUp/0/Label_Exp").GetComponent<UILabel>().text);
			host.Tap("Result_BpExp(Clone)/Button_OK");
			host.Wait(3);
			host.Tap("Assistant(Clone)/Apply/Button_Yes");
			host.Wait(2);
			Assert.NotNull(GameObject.Find("Assistant(Clone)/Done"));	// the server took the request
			host.Tap("Assistant(Clone)/Done/Button_OK");
			host.Wait(2);
			Assert.True(GameObject.Find("Button_Next/Foreground").GetComponent<UIButton>().isEnabled);
		}
	}

	// J29: a leader 5 EXP short of its last level clears stage 0 (10 EXP): the EXP window levels it
	// to the maximum, and the first max-level BP raises the support base (and its attack) in a
	// dialog before OK. A second clear adds no EXP to the maxed leader, and Sub2's reaching its
	// last level still raises the support base (Lv 3).
	[Fact]
	public void J29_TheClearsExpLevelsTheLeaderToMaxAndRaisesTheSupportBase() { Isolated.Run(typeof(StageJobTests), nameof(J29Body)); }

	static void J29Body()
	{
		using (GameHost host = Boot(7, server => {
			JsonObject leader = (JsonObject)((JsonArray)server.NewUser["UserBpList"])[0];
			leader["level"] = 9;
			leader["exp"] = 2695;
			((JsonArray)server.NewUser["UserBpList"]).Add(new JsonObject { ["bpSetId"] = 2003, ["count"] = 1, ["useFlag"] = 3, ["level"] = 9, ["exp"] = 2685, ["skillLevel"] = 1, ["getBpAt"] = "" });
		}))
		{
			Assert.Equal(0, UserBp.LevelMaxCount);
			Enter(host, 0);
			PlayTutorialStage0(host);
			host.Wait(8);
			WaitFor(host, () => GameObject.Find("SCN_LastHappy/Button_Next") != null);	// the last happy counts the turns left up
			host.Tap("SCN_LastHappy/Button_Next");
			host.Wait(5);
			host.Tap("TristellaCrystal(Clone)/Button_OK");
			WaitFor(host, () => GameObject.Find("SpBaseLevelUpDialog(Clone)") != null);	// after the bars, the level-up and the hint
			host.Wait(2);
			Assert.Equal("10", GameObject.Find("Result_BpExp(Clone)/LineUp/0/Label_Level").GetComponent<UILabel>().text);
			Assert.Equal("-", GameObject.Find("Result_BpExp(Clone)/LineUp/0/Label_Exp").GetComponent<UILabel>().text);
			Assert.Equal(1, UserBp.LevelMaxCount);
			Assert.True(int.Parse(GameObject.Find("SpBaseLevelUpDialog(Clone)/Label_Attack").GetComponent<UILabel>().text) > (int)Common.masterData.GetDataSpBase(1).atk);
			Assert.False(GameObject.Find("Result_BpExp(Clone)/Button_OK").GetComponent<UIButton>().isEnabled);
			host.Tap("SpBaseLevelUpDialog(Clone)/Button_OK");
			host.Wait(1);
			Assert.True(GameObject.Find("Result_BpExp(Clone)/Button_OK").GetComponent<UIButton>().isEnabled);
			JsonNode leader = host.Server.GetUser(Common.instance.appData.UUID).List("UserBpList")[0];
			Assert.Equal(10, (int)leader["level"]);

			host.Wait(1);
			host.Tap("Result_BpExp(Clone)/Button_OK");
			host.Wait(3);
			host.Tap("Assistant(Clone)/Apply/Button_No");
			host.Wait(2);
			host.Tap("Button_Retry/Foreground");
			host.Wait(6);
			PlayTutorialStage0(host);
			host.Wait(8);
			WaitFor(host, () => GameObject.Find("SCN_LastHappy/Button_Next") != null);
			host.Tap("SCN_LastHappy/Button_Next");
			WaitFor(host, () => GameObject.Find("SpBaseLevelUpDialog(Clone)") != null);
			Assert.Equal("3", GameObject.Find("SpBaseLevelUpDialog(Clone)/Label_Level").GetComponent<UILabel>().text);
			Assert.Equal("200", GameObject.Find("SpBaseLevelUpDialog(Clone)/Label_Attack").GetComponent<UILabel>().text);
			Assert.Equal(2700, (int)leader["exp"]);
		}
	}

	// J57: a stage with a hint tutorial (stage 4) shows its cuts one tap at a time before play;
	// stage 6's waits for a tap on the item its cut points at.
	[Fact]
	public void J57_AHintTutorialShowsItsCutsBeforePlay() { Isolated.Run(typeof(StageJobTests), nameof(J57Body)); }

	static void J57Body()
	{
		using (GameHost host = Boot())
		{
			StageScene scene = Enter(host, 4);
			StageTutorial tutorial = StageTutorial.Instance;
			Assert.True(tutorial.IsTutorial);
			Assert.NotNull(GameObject.Find("Tutorial/Stage/s5/c1_1"));
			Cell(host, 0, 0);
			Cell(host, 0, 0);
			Assert.NotNull(GameObject.Find("Tutorial/Stage/s5/c1_3"));
			Assert.Equal(0, scene.Turn);
			Cell(host, 0, 0);
			Assert.False(tutorial.IsTutorial);
			Place(host, scene, false);
			Assert.Equal(1, scene.Turn);

			Enter(host, 6);	// stage 6's second cut asks for a tap on the time-stop item
			tutorial = StageTutorial.Instance;
			Cell(host, 0, 0);
			Assert.NotNull(GameObject.Find("Tutorial/Stage/s7/c1_2"));
			host.Tap("HUD_item01");
			host.Wait(3);
			Assert.NotNull(GameObject.Find("Tutorial/Stage/s7/c1_3"));
			Cell(host, 0, 0);
			Cell(host, 0, 0);
			Assert.False(tutorial.IsTutorial);
		}
	}

	// J58: a first launch plays tutorial stages 0, 1 and 2 in a row from the title, each result's
	// Next leading on (stage 2's clear completes the tutorial area: J31's chest), and lands on MyPage
	// with the first BP card (TutorialId 5); MyPage's tutorial has it put in the team (6), and at the
	// next visit of MyPage the player is named (7).
	[Fact]
	public void J58_TheFirstRunPlaysTheTutorialStagesFormsTheTeamAndNamesThePlayer() { Isolated.Run(typeof(StageJobTests), nameof(J58Body)); }

	static void J58Body()
	{
		using (GameHost host = Boot(0))
		{
			host.Tap("GameStartButton");
			host.Wait(6);
			PlayTutorialStage0(host);
			host.Wait(10);
			WaitFor(host, () => GameObject.Find("SCN_LastHappy/Button_Next") != null);	// the last happy counts the turns left up
			host.Tap("SCN_LastHappy/Button_Next");
			host.Wait(5);
			host.Tap("TristellaCrystal(Clone)/Button_OK");
			host.Wait(4);
			Assert.False(GameObject.Find("Button_Retry/Foreground").GetComponent<UIButton>().isEnabled);
			host.Tap("Button_Next/Foreground");
			host.Wait(8);
			Assert.Equal(1, Scene().StageNumber);
			Assert.Equal(2, Common.userData.TutorialId);

			PlayTutorialStage1(host);
			host.Wait(10);
			WaitFor(host, () => GameObject.Find("SCN_LastHappy/Button_Next") != null);
			host.Tap("SCN_LastHappy/Button_Next");
			host.Wait(8);
			host.Tap("TristellaCrystal(Clone)/Button_OK");
			host.Wait(4);
			host.Tap("Button_Next/Foreground");
			host.Wait(8);
			Assert.Equal(2, Scene().StageNumber);
			Assert.Equal(4, Common.userData.TutorialId);

			host.Wait(2);
			host.Tap("SCN_Splash/StartButton");
			host.Wait(4);
			PlayTutorialStage2(host);
			host.Wait(10);
			Assert.Null(GameObject.Find("RatingBonusComplete(Clone)/Main"));	// the chest waits for its turn
			host.Tap("SCN_LastHappy/Button_Next");
			host.Wait(8);
			host.Tap("TristellaCrystal(Clone)/Button_OK");
			host.Wait(3);
			// J31: the clear completes area 1, whose bonus (500 gold) the server has paid; the chest shows it
			Assert.NotNull(host.Server.GetUser(Common.instance.appData.UUID).Record("AreaBonus")["1"]);
			int gold = Common.userData.Gold;
			host.Tap("RatingBonusComplete(Clone)/Main/Button_Open");
			host.Wait(5);
			Assert.Equal("500", GameObject.Find("RatingBonusComplete(Clone)/Main/Hidden/Label_BonusNum").GetComponent<UILabel>().text);
			Assert.Equal(gold + 500, Common.userData.Gold);
			host.Tap("RatingBonusComplete(Clone)/Main/Hidden/Button_OK");
			WaitFor(host, () => UnityEngine.Object.FindObjectOfType<AcquiryCutIn>() != null);
			Assert.Null(GameObject.Find("RatingBonusComplete(Clone)/Unlock"));
			host.Wait(1);
			// the first card: the finger points at the cut-in's OK, then the card is explained (a tap each)
			for (int i = 0; i < 4 && Application.loadedLevelName != "MyPage"; i++)
			{
				host.TapAt(320, 568);
				host.Wait(3);
			}
			Assert.Equal("MyPage", Application.loadedLevelName);
			Assert.Equal(5, Common.userData.TutorialId);
			Assert.Equal(5, host.Server.GetUser(Common.instance.appData.UUID).Int("TutorialId"));


			// the formation step: the finger points at the BP button (its collider, tapped on the screen)
			host.Wait(3);
			host.TapAt(166, 222);
			host.Wait(3);
			host.TapAt(320, 568);		// FormationTutorial's two cuts
			host.Wait(1);
			host.TapAt(320, 568);
			host.Wait(1);
			host.TapAt(384, 693);		// Sub1
			host.Wait(1);
			host.TapAt(223, 360);		// the card got in stage 2, second in the reserve row
			host.Wait(1);
			Assert.Equal(2017, GameObject.Find("BpSelect(Clone)/Main/Startup/Sub1").GetComponent<SubBpItem>().Data.bpSetId);
			host.TapAt(320, 568);
			host.Wait(1);
			host.TapAt(320, 568);
			host.Wait(1);
			host.TapAt(444, 135);		// Submit
			host.Wait(3);
			GameServer.UserState user = host.Server.GetUser(Common.instance.appData.UUID);
			Assert.Equal(6, user.Int("TutorialId"));
			Assert.Equal(2017, (int)user.List("UserBpList").Cast<JsonObject>().Single(b => (int)b["useFlag"] == 2)["bpSetId"]);
			host.TapAt(320, 568);
			host.Wait(2);

			// the naming step comes at the next visit of MyPage: to the map and back through its pause menu
			StageSelectJobTests.FromMyPage(host);	// the greeting windows closed, then Start
			host.Tap("PauseMenu/button01");
			host.Wait(1);
			host.Tap("PauseMenu/menubase/ButtonExit");
			host.Wait(6);
			host.Type("Settings(Clone)/UsernameInput/Input_Username", "Taro");
			host.Tap("Settings(Clone)/UsernameInput/Button_OK");
			host.Wait(2);
			host.Tap("Settings(Clone)/UsernameConfirm/Button_Yes");
			host.Wait(2);
			host.TapAt(320, 568);
			host.Wait(2);
			Assert.Equal(7, Common.userData.TutorialId);
			Assert.Equal(7, user.Int("TutorialId"));
			Assert.Equal("Taro", (string)user.Data["Name"]);
		}
	}

	// --- playing as a player would ---

	// cells (x 0-4 left to right, y 0-4 top to bottom) on the 640x1136 screen
	static readonly int[] XS = { 99, 209, 320, 431, 542 };
	static readonly int[] YS = { 456, 357, 258, 159, 60 };

	static GameHost Boot(int tutorialId = 7, Action<GameServer.Server> prepare = null)
	{
		GameHost host = new GameHost(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"), false, server => {
			server.NewUser["TutorialId"] = tutorialId;
			if (prepare != null) prepare(server);
		});
		UnityEngine.Random.seed = 1;	// the pieces' order and the enemies' moves are the same in every run
		host.Wait(3);
		return host;
	}

	static void Items(GameServer.Server server, int itemId, int num)
	{
		((JsonArray)server.NewUser["UserItemList"]).Add(new JsonObject { ["itemId"] = itemId, ["num"] = num });
	}

	static int ItemCount(GameServer.UserState user, int itemId)
	{
		return (int)user.List("UserItemList").Cast<JsonObject>().Single(i => (int)i["itemId"] == itemId)["num"];
	}

	// as the stage popup starts a stage: StartStage, the items checked in it, the Game scene, and
	// (from stage 2 on) Start on the splash
	static StageScene Enter(GameHost host, int stage, bool start = true, params int[] items)
	{
		StartStage.Open(stage, eventFlag => {
			Common.instance.setShared("ItemInUse", items);
			Common.instance.setShared("EventFlag", eventFlag);
			Common.instance.sceneChanger.start("Game");
		}, null);
		host.Wait(4);
		if (start && stage >= 2)
		{
			host.Tap("SCN_Splash/StartButton");
		}
		host.Wait(2);
		return Scene();
	}

	static void WaitFor(GameHost host, Func<bool> shown, float step = 0.5f)
	{
		// The EXP window's bars start after a delay of the phone's clock (DateTime.Now), so a tenth
		// of each step passes in real time as well.
		for (float t = 0; t < 15 && !shown(); t += step)
		{
			host.Wait(step);
			System.Threading.Thread.Sleep((int)(step * 100));
		}
	}

	static StageScene Scene()
	{
		return GameObject.Find("Scene").GetComponent<StageScene>();
	}

	static void Cell(GameHost host, int x, int y, float wait = 2)
	{
		host.TapAt(XS[x], YS[y]);
		host.Wait(wait);
	}

	static StageEntity At(StageScene scene, int x, int y)
	{
		return scene.StageEntityList.Single(e => e.Index == y * 5 + x);
	}

	// the next pieces, front first
	static List<StageEntity> Next()
	{
		FieldInfo field = typeof(StageScene_Game).GetField("nextCandidates", BindingFlags.NonPublic | BindingFlags.Instance);
		return ((IEnumerable<BP>)field.GetValue(Singleton.Instance<StageScene_Game>())).Cast<StageEntity>().ToList();
	}

	// places the front piece where it merges (merge) or where it touches no piece of its level;
	// of equal cells the one nearest to cell `near` (when given)
	static void Place(GameHost host, StageScene scene, bool merge, int near = -1)
	{
		StageEntity front = Next()[0];
		Func<StageEntity, int> same = cell => Neighbours(scene, cell.Index).Count(n => n.IsBP() && n.Lv == front.Lv && (front.Lv == 1 || n.Kind == front.Kind));
		Func<StageEntity, int> far = cell => near < 0 ? 0 : Math.Abs(cell.X - near % 5) + Math.Abs(cell.Y - near / 5);
		List<StageEntity> empty = scene.StageEntityList.Where(e => e.IsEmpty).ToList();
		StageEntity target = merge ? empty.OrderByDescending(same).ThenBy(far).First() : empty.OrderBy(same).ThenBy(far).First();
		Cell(host, target.X, target.Y);
	}

	static IEnumerable<StageEntity> Neighbours(StageScene scene, int index)
	{
		return scene.StageEntityList.Where(e => (Math.Abs(e.Index - index) == 5) || (Math.Abs(e.Index - index) == 1 && e.Index / 5 == index / 5));
	}

	// the scripted turns of tutorial stage 0: three level-1 pieces at (2,2), then (1,1), (1,3),
	// (1,2) and the level-2 piece at (2,3) that makes level 3; its shot kills the single enemy
	internal static void PlayTutorialStage0(GameHost host)
	{
		Cell(host, 2, 2);
		Cell(host, 2, 2, 7);
		Cell(host, 1, 1);
		Cell(host, 1, 3);
		Cell(host, 1, 2);
		Cell(host, 2, 3);
	}

	// tutorial stage 1: the scripted cells, then merges on the left until fever, whose cuts
	// are tapped through; the fever finishes the last enemy
	static void PlayTutorialStage1(GameHost host)
	{
		Cell(host, 1, 1);
		Cell(host, 1, 1, 4);
		Cell(host, 2, 1, 4);
		Cell(host, 2, 2, 5);
		Cell(host, 2, 2, 4);
		foreach (int[] c in new[] { new[] { 0, 0 }, new[] { 1, 0 }, new[] { 0, 1 }, new[] { 0, 4 }, new[] { 1, 4 }, new[] { 0, 3 }, new[] { 1, 1 }, new[] { 1, 2 }, new[] { 0, 2 } })
		{
			Cell(host, c[0], c[1]);
		}
		host.Wait(2);
		Cell(host, 2, 2);
		Cell(host, 2, 2);
	}

	// tutorial stage 2: the scripted cells of its cuts, then flame arrows of the fever up the
	// lanes of the enemies left
	static void PlayTutorialStage2(GameHost host)
	{
		Cell(host, 1, 2, 4);
		Cell(host, 2, 2, 4);
		Cell(host, 3, 2, 5);
		Cell(host, 2, 2, 4);
		Cell(host, 2, 2, 4);
		foreach (int[] c in new[] { new[] { 1, 3 }, new[] { 2, 3 }, new[] { 3, 3 }, new[] { 1, 3 }, new[] { 1, 2 } })
		{
			Cell(host, c[0], c[1], 4);
		}
		Cell(host, 2, 2, 6);
		Cell(host, 2, 2);
		foreach (int[] c in new[] { new[] { 2, 4 }, new[] { 0, 4 }, new[] { 4, 4 }, new[] { 2, 3 }, new[] { 0, 3 }, new[] { 4, 3 } })
		{
			Cell(host, c[0], c[1]);
		}
	}
}
