/// <summary>
/// BP の構成 (BpSetList の行)。ランク N (1..6) の性能は lvNBpId、解放に要る累計枚数は lvNUnlock。
/// ランク N はゲーム内レベル N+1 に当たる (BPUtility)。
/// </summary>
public class DataBpSet
{
	public int bpSetId;
	public int bpExpId;
	public int skillId;
	public int grade;
	public int maxLevel;
	public int atkRank;
	public int numRank;
	public string name;
	public string comment;
	public int lv1BpId;
	public int lv2BpId;
	public int lv3BpId;
	public int lv4BpId;
	public int lv5BpId;
	public int lv6BpId;
	public int lv1Unlock;
	public int lv2Unlock;
	public int lv3Unlock;
	public int lv4Unlock;
	public int lv5Unlock;
	public int lv6Unlock;

	public DataBpSet()
	{
	}

	public DataBpSet(DBResult r)
	{
		this.bpSetId = r.getValue<int>("bpSetId");
		this.bpExpId = r.getValue<int>("bpExpId");
		this.skillId = r.getValue<int>("skillId");
		this.grade = r.getValue<int>("grade");
		this.maxLevel = r.getValue<int>("maxLevel");
		this.atkRank = r.getValue<int>("atkRank");
		this.numRank = r.getValue<int>("numRank");
		this.name = r.getValue<string>("name");
		this.comment = r.getValue<string>("comment");
		this.lv1BpId = r.getValue<int>("lv1BpId");
		this.lv2BpId = r.getValue<int>("lv2BpId");
		this.lv3BpId = r.getValue<int>("lv3BpId");
		this.lv4BpId = r.getValue<int>("lv4BpId");
		this.lv5BpId = r.getValue<int>("lv5BpId");
		this.lv6BpId = r.getValue<int>("lv6BpId");
		this.lv1Unlock = r.getValue<int>("lv1Unlock");
		this.lv2Unlock = r.getValue<int>("lv2Unlock");
		this.lv3Unlock = r.getValue<int>("lv3Unlock");
		this.lv4Unlock = r.getValue<int>("lv4Unlock");
		this.lv5Unlock = r.getValue<int>("lv5Unlock");
		this.lv6Unlock = r.getValue<int>("lv6Unlock");
	}

	/// <summary>
	/// [rank] = そのランクに届いた累計枚数 ([0] は 0)。長さは最大ランク + 1。
	/// </summary>
	public int[] AccumulatedUnlockCount
	{
		get
		{
			// Copies unlocks[1..max] into an array sized to the highest rank that has an id, so
			// ranks above it are dropped. Example: ids only at ranks 1 to 3, with unlocks 1, 3 and
			// 6, give {0, 1, 3, 6}.
			int[] unlocks = unlockCounts();
			int[] re = new int[maxRankOf() + 1];
			for (int i = 1; i < re.Length; i++) {
				re[i] = unlocks[i];
			}
			return re;
		}
	}

	/// <summary>
	/// [rank] = 次のランクの解放までに要る枚数。最大ランクでは 0。
	/// </summary>
	public int[] CountNeededToLockNext
	{
		get
		{
			int[] unlocks = unlockCounts();
			int max = maxRankOf();
			int[] re = new int[max + 1];
			// Each slot is the difference between neighbouring cumulative counts, and the slot for
			// the top rank stays 0. Example: unlocks 0, 1, 3, 6 with max 3 give {1, 2, 3, 0}, so
			// rank 0 needs 1 more to reach rank 1.
			for (int i = 0; i < max; i++) {
				re[i] = unlocks[i + 1] - unlocks[i];
			}
			return re;
		}
	}

	/// <summary>
	/// count 枚で解放されているランクを返し、maxRank に最大ランクを入れる。
	/// BPUtility.GetUserBpMaxLv と同じく、id のあるランクのうち count が解放数に届いた一番上。
	/// </summary>
	public int UnlockRank(int count, ref int maxRank)
	{
		// maxRank is set even when the method returns 0.
		maxRank = maxRankOf();
		int[] ids = bpIds();
		int[] unlocks = unlockCounts();
		// Scans down from rank 6, skips ranks with no id, and returns the first rank whose unlock
		// count is reached. Example: unlocks 1, 3, 6 with count 4 give rank 2, and count 0 with
		// lv1Unlock 1 gives 0.
		for (int n = 6; n >= 1; n--) {
			if (ids[n] != 0 && count >= unlocks[n]) {
				return n;
			}
		}
		return 0;
	}

	private int[] bpIds()
	{
		return new int[] { 0, lv1BpId, lv2BpId, lv3BpId, lv4BpId, lv5BpId, lv6BpId };
	}

	private int[] unlockCounts()
	{
		return new int[] { 0, lv1Unlock, lv2Unlock, lv3Unlock, lv4Unlock, lv5Unlock, lv6Unlock };
	}

	// id のある一番上のランク
	private int maxRankOf()
	{
		// When all six ids are 0 this returns 0, and both array properties then return {0}.
		int[] ids = bpIds();
		for (int n = 6; n >= 1; n--) {
			if (ids[n] != 0) {
				return n;
			}
		}
		return 0;
	}
}
