using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class WindowTests
{
	static GameHost Boot()
	{
		GameHost host = new GameHost(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
		host.Wait(3);
		return host;
	}

	// J30: the headquarters upgrade is refused on the phone while gold is short (no request is sent);
	// with the price in hand it spends the gold and raises the base level.
	[Fact]
	public void BaseUpgradeIsRefusedWhileGoldIsShort() { Isolated.Run(typeof(WindowTests), nameof(BaseUpgradeIsRefusedWhileGoldIsShortBody)); }

	static void BaseUpgradeIsRefusedWhileGoldIsShortBody()
	{
		using (GameHost host = Boot())
		{
			GameServer.UserState user = host.Server.GetUser(Common.instance.appData.UUID);
			int gold = user.Int("Gold");
			int price = Common.masterData.GetDataUserBase(1).nextGold;
			Assert.True(gold >= price);

			// the phone's gold is one short (the server's is not): the window refuses without asking
			Common.userData.Gold = price - 1;
			HeadQuarterMini.Inst().Show();
			host.Wait(2);
			host.Tap("HeadQuarterMini(Clone)/Main/Button_Upgrade");
			host.Wait(2);
			Assert.Equal(1, user.Int("BaseLevel"));
			Assert.Null(GameObject.Find("HeadQuarterMini(Clone)/Main"));

			Common.userData.Gold = gold;
			host.Tap("HeadQuarterMini(Clone)/Shortage/Button_Close");
			host.Wait(2);
			host.Tap("HeadQuarterMini(Clone)/Main/Button_Upgrade");
			host.Wait(2);
			Assert.Equal(2, user.Int("BaseLevel"));
			Assert.Equal(gold - price, user.Int("Gold"));
			Assert.Equal(2, Common.userData.BaseLevel);
			Assert.Equal("2", GameObject.Find("HeadQuarterMini(Clone)/Success/Label_Level").GetComponent<UILabel>().text);
		}
	}

	// J18: a search by user ID shows the one found, and applying sends that user a friend request.
	[Fact]
	public void FriendSearchShowsTheOneFoundAndApplies() { Isolated.Run(typeof(WindowTests), nameof(FriendSearchShowsTheOneFoundAndAppliesBody)); }

	static void FriendSearchShowsTheOneFoundAndAppliesBody()
	{
		using (GameHost host = Boot())
		{
			// the passer-by the server lends as a helper is a user that can be found
			Friend.Inst().OpenSearch();
			host.Wait(2);
			GameObject.Find("Friend(Clone)/Search/Input_Id").GetComponent<UIInput>().value = "900";
			host.Tap("Friend(Clone)/Search/Button_Search");
			host.Wait(2);
			Assert.Equal("通りすがり", GameObject.Find("Friend(Clone)/Result/Label_Name").GetComponent<UILabel>().text);

			host.Tap("Friend(Clone)/Result/Button_Apply");
			host.Wait(2);
			Assert.Equal("通りすがり", GameObject.Find("Friend(Clone)/Applied/Label_Name").GetComponent<UILabel>().text);
		}
	}

	// J37: each map layout has one pin per stage of its region (or event), in stage order, as the maps
	// number their pins.
	[Fact]
	public void MapLayoutsHaveAPinPerStage() { Isolated.Run(typeof(WindowTests), nameof(MapLayoutsHaveAPinPerStageBody)); }

	static void MapLayoutsHaveAPinPerStageBody()
	{
		using (GameHost host = Boot())
		{
			foreach (DataRegion dr in Common.masterData.RegionList)
			{
				RegionInfo ri = RegionInfo.Get(dr.fileName);
				List<int> ids = new List<int>();
				foreach (PinInfo p in MapSerializer.Load(dr.fileName).Pins) ids.Add(p.ID);
				Assert.Equal(ri.StageTotal, ids.Count);
				for (int i = 0; i < ids.Count; i++) Assert.Equal(i + 1, ri.StageIdToMapIdx(ids[i]));
			}
			EventInfo ei = EventInfo.GetDefaultEventInfo();
			PinInfo[] pins = MapSerializer.Load(ei.EventId.ToString("D3"), true).Pins;
			Assert.Equal(ei.StageCount, pins.Length);
			for (int i = 0; i < pins.Length; i++) Assert.Equal(i + 1, ei.StageIdToMapIdx(pins[i].ID));
		}
	}
}
