/*
 * Summarizes one region from master stage data, building each summary once and keeping it in a
 * static list. The _default field holds the region most recently returned by a lookup, so repeated
 * lookups for the same ID or name skip the searches. Get(int) resolves an ID through the master
 * RegionList to a file name, and Get(string) builds a missing entry via gatherInfo. New,
 * StageCleared and StarCollected rescan the user's stage list on every read.
 */
using System.Collections.Generic;

public class RegionInfo
{
	public DataRegion data;
	public int ID { get; private set; }
	public string Name { get; private set; }
	private bool released;

	public int StageTotal;
	public int MinStageID;
	public int MaxStageID;
	public int StarTotal;

	public bool Released {
		get {
			return released;
		}
	}

	public bool New { 
		get {
			// New means the region is released but the user has no stage record in it yet.
			return Released &&
				Common.userData.UserStageList.Find(s => s.regionId == ID) == null;
		}
	}

	public int StageCleared { 
		get {
			int sum = 0;

			Common.userData.UserStageList.ForEach(us => {
				if (us.regionId == ID && us.isClear)
					sum++;
			});

			return sum;
		}
	}

	public int StarCollected {
		get {
			int sum = 0;

			Common.userData.UserStageList.ForEach(us => {
				if (us.regionId == ID && us.isClear)
					sum += us.star;
			});

			return sum;
		}
	}

	public RegionInfo() {
		ID = 0;
		Name = string.Empty;
		data = null;
		this.released = false;

		MinStageID = 0;
		MaxStageID = 0;
		StageTotal = 0;
		StarTotal = 0;
	}

	private static List<RegionInfo> list = new List<RegionInfo>();
	/** Use a consistent one to help reduce lookup time thanks to caching */
	private static RegionInfo _default = null;
	public static RegionInfo Default {
		get {
			if (_default != null)
				return _default;
			// With nothing cached, this falls back to the first master region by file name; an
			// empty RegionList throws here.
			return RegionInfo.Get(Common.masterData.RegionList[0].fileName);
		}
	}

	public static RegionInfo Get(int id) {
		if (_default != null && _default.ID == id)
			return _default;

		RegionInfo ret = list.Find(s => { return s.ID == id; });
		if (ret != null) {
			// A hit in the list also becomes _default, so the next lookup of the same ID returns
			// at once.
			_default = ret; //caching
			return ret;
		}

		// An ID not in the list is resolved through its master region's file name. Failing that,
		// the name N/A builds an entry with ID 0 whose stages are those with region 0.
		DataRegion dr = Common.masterData.RegionList.Find(s => { return s.regionId == id; });
		if (dr != null) {
			return RegionInfo.Get(dr.fileName);
		}

		return RegionInfo.Get("N/A");
	}

	public static RegionInfo GetByStage(int stageId) {
		DataStage ds = Common.masterData.StageList.Find(s => {
			return s.id == stageId;
		});
		if (ds != null) {
			return RegionInfo.Get(ds.regionId);
		}
		return RegionInfo.Get("N/A");
	}

	public static RegionInfo Get(string name) {
		if (_default != null && _default.Name == name)
			return _default;

		RegionInfo ret = list.Find(s => { return s.Name == name; });
		if (ret == null) {
			ret = gatherInfo(name);
		}

		_default = ret; //caching
		return ret;
	}

	private static RegionInfo gatherInfo(string name) {
		RegionInfo ri = new RegionInfo();

		ri.Name = name;
		DataRegion dr = Common.masterData.RegionList.Find(s => { return s.fileName == name; });
		ri.data = dr;
		ri.ID = dr == null ? 0 : dr.regionId;

		List<DataStage> foundList = Common.masterData.StageList.FindAll(
				s => { return s.regionId == ri.ID; });

		ri.StageTotal = foundList.Count;
		// Each stage counts for three stars.
		ri.StarTotal = ri.StageTotal * 3;

		// Sorting by ID lets the two ends give MinStageID and MaxStageID. Both stay 0 for a region
		// with no stages, and having no stages is also what leaves it unreleased.
		foundList.Sort((s1, s2) => { return s1.id - s2.id; });
		if (ri.StageTotal > 0) {
			ri.MinStageID = foundList[0].id;
			ri.MaxStageID = foundList[foundList.Count - 1].id;
		}
		ri.released = ri.StageTotal > 0;//有対象のstage存在確認

		list.Add(ri);
		return ri;
	}

	public bool Reside(int stageId) {
		return Common.masterData.StageList.Exists(s => { return s.id == stageId && s.regionId == ID; });
	}

	public int StageIdToMapIdx(int stageId) {
		if (stageId >= 10000) {
			// IDs from 10000 up fold onto the same range and then become 1-based offsets from
			// MinStageID; for example, min 101 and stage 10103 give 3.
			stageId -= 10000;
		}
		return stageId - MinStageID + 1;
	}
}
