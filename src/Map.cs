/*
 * Builds a stage-select map and drives its first frames. Awake loads the texture and layout from
 * subclass hooks, spawns one pin per layout entry and registers a Whereabouts entry per pin ID.
 * Start waits for the shared Common data and then paints the pins with stars, unlocks and the
 * latest stage. It then spawns friend markers and may play an unlock effect. Finally it either
 * returns to the gacha or waits out the reminder and gacha and may auto-open the next stage. Most
 * hooks default to null, zero, false or empty, so a subclass supplies the real data, and
 * stageId2PinIdx must agree with the layout's pin order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Map : MonoBehaviour {
	protected const string pinPrefabPath = "Prefabs/StageSelect/PIN_0000";

	public bool Loading = true;
	protected bool eventEnabled = true;

	protected int lastStage;
	protected StageSelect_Pin_NGUI latestStageButton;
	protected StageSelect_Pin_NGUI[] pins;

	protected Sprite compStarSprite;

	protected static Color compColorFrom = new Color(0.7f, 0.7f, 0.7f);
	protected static Color compColorTo = new Color(1, 1, 1);

	/// <summary>
	/// spawnFriends places at most this many markers, and friendsSpawned keeps them so the next
	/// call can destroy them first.
	/// </summary>
	protected int friendSpawnLimit = 20;
	protected List<GameObject> friendsSpawned = new List<GameObject>();

	/// <summary>
	/// This is a step curve: it holds 0 until halfway, jumps to 1 at 0.501 and stays there, so a
	/// tween using it switches at the midpoint instead of blending.
	/// </summary>
	protected static AnimationCurve compTweenCurve = new AnimationCurve(
		new Keyframe(0, 0),
		new Keyframe(0.5f, 0),
		new Keyframe(0.501f, 1),
		new Keyframe(1, 1)
	);

	protected void Awake() {
		// Whereabouts is a static registry keyed by pin ID. Clearing it first drops entries from
		// an earlier map before this layout registers its own, and spawnFriends looks pins up in
		// it later.
		Whereabouts.Clear();

		// Array.Find gives null when no sprite in the sheet has that name. paintPins assigns this
		// result to the stars of completed areas.
		compStarSprite = Array.Find(Resources.LoadAll<Sprite>("Sprites/Stage/UI/test_result/Cult_resultUIsmall"), s => { return s.name == "stg_star_on_lightS"; });

		SoundManager.Instance.PlayBGM(0, true);

		UITexture map = transform.Find("Map").GetComponent<UITexture>();
		Texture tex    = Resources.Load<Texture>(getMapTexture());
		map.mainTexture = tex;

		GameObject pinPrefab = Resources.Load<GameObject>(pinPrefabPath);

		List<StageSelect_Pin_NGUI> pinList = new List<StageSelect_Pin_NGUI>();

		MapInfo mapInfo = getMapInfo();

		// Activate Map and Pin and others
		Transform stages = transform.Find("Stages");
		LinearSpawner spawner = stages.gameObject.AddComponent<LinearSpawner>();
		GameObject[] pins = spawner.Spawn(pinPrefab, mapInfo.Pins.Length);
		for (int i = 0; i < pins.Length; i++) {
			GameObject instance = pins[i];
			PinInfo pinInfo = mapInfo.Pins[i];
			// The object name is the ID plus one, while the label below shows the layout position
			// plus one, so the two differ when IDs do not run 0, 1, 2 in order.
			instance.name = (pinInfo.ID + 1).ToString();
			instance.transform.localPosition = new Vector3(pinInfo.X, pinInfo.Y);

			Transform pinBG = instance.transform.Find("Sprite_Pin");
			StageSelect_Pin_NGUI button = pinBG.GetComponent<StageSelect_Pin_NGUI>();
			// Any pin component already on the prefab is removed and replaced by the one addPin
			// creates, so subclasses choose the pin type (MapPin by default).
			if (button != null)
				Destroy(button);
			button = addPin(pinBG);
			
			button.ID = pinInfo.ID;
			pinList.Add(button);

			Transform stars = instance.transform.Find("Stars");
			stars.localPosition = new Vector3(0, mapInfo.StarOffset);

			UILabel label = instance.transform.Find("Label_Number").GetComponent<UILabel>();
			label.text = (i + 1).ToString();

			Whereabouts whereabouts = null;
			// The pin is already in pinList at this point, so a pin without arguments still works
			// but gets no Whereabouts entry. Argument arrays of any length other than 3 or 4 are
			// ignored the same way.
			if (pinInfo.WhereaboutsArgs == null) {
				continue;
			}
			if (pinInfo.WhereaboutsArgs.Length == 3) {
				whereabouts = new Whereabouts((byte) pinInfo.WhereaboutsArgs[0], pinInfo.WhereaboutsArgs[1], pinInfo.WhereaboutsArgs[2]);
			} else if (pinInfo.WhereaboutsArgs.Length == 4) {
				whereabouts = new Whereabouts((byte) pinInfo.WhereaboutsArgs[0], pinInfo.WhereaboutsArgs[1], pinInfo.WhereaboutsArgs[2], pinInfo.WhereaboutsArgs[3]);
			}
			if (whereabouts != null) {
				Whereabouts.Add(pinInfo.ID, whereabouts);
			}
		}

		// Indices into pins follow the layout's Pins order, which stageId2PinIdx and
		// getFriendPinIdx must match.
		this.pins = pinList.ToArray();
	}

	protected virtual string getMapTexture() {
		return null;
	}

	protected virtual MapInfo getMapInfo() {
		return null;
	}

	protected virtual StageSelect_Pin_NGUI addPin(Component c) {
		return c.gameObject.AddComponent<MapPin>();
	}

	protected IEnumerator Start() {
		// Waits one frame at a time until the shared Common object and the user data both exist,
		// since everything below reads them.
		while (Common.instance == null || !Common.userData.IsInitialized) {
			yield return 0;
		}

		if (Common.instance.sceneChanger.processing)
			Common.instance.sceneChanger.finish();

		// paintPins writes the lastStage field and sets latestStageButton. It must therefore run
		// before Blink, and before spawnFriends, whose sort reads lastStage.
		startStarts();
		paintPins(out lastStage);

		bool firstClearAndUnlockNext = false;
		int lastPlay = findLastPlay(out firstClearAndUnlockNext);

		latestStageButton.Blink();
		yield return StartCoroutine(startEnds());

		Loading = false;

		StatusControllerNGUI status = FindObjectOfType<StatusControllerNGUI>();
		yield return StartCoroutine(status.CheckHeartRecoveredCoroutine());

		spawnFriends();

		if (firstClearAndUnlockNext) {
			yield return spawnUnlockEffect(lastPlay);
		}

		string sceneName = Application.loadedLevelName;
		string key = "TransferTo" + sceneName;
		string transfer = Common.instance.getShared(key, (string)null);
		// On a return from the gacha, this restores the gacha page and ends here, skipping the
		// daily reminder and the auto-advance.
		if (transfer == sceneName + "ToGacha") {
			Common.instance.removeShared(key);
			Common.instance.removeShared("GachaStartScene");
			Gacha.Inst().RestoreGachaPage();
			yield break;
		}

		// Each of the two loops below yields frames until its reference reads null.
		// FindObjectOfType returns a Unity object, and such an object compares equal to null once
		// it is destroyed.
		GachaDailyReminder gdr = GachaDailyReminder.Open();
		while (gdr != null) {
			yield return null;
		}
			
		Gacha gacha = FindObjectOfType<Gacha>();
		while (gacha != null) {
			yield return null;
		}

		// A positive AutoNextStage value is consumed once. Its pin is clicked only when the ID is
		// legal and that pin is already unlocked.
		int autoNextId = Common.instance.getShared("AutoNextStage", 0);
		if (autoNextId > 0) {
			Common.instance.removeShared("AutoNextStage");
			if (isLegalStageId(autoNextId)) {
				StageSelect_Pin_NGUI nextStagePin = pins[stageId2PinIdx(autoNextId)];
				if (nextStagePin.IsActive) {
					nextStagePin.DoClick();
					yield break;
				}
			}
		}
	}

	protected virtual void startStarts() {}

	protected virtual int calcStageCount() {
		return 0;
	}

	protected virtual int pinName2Id(Transform t) {
		return int.Parse(t.name);
	}

	protected virtual Dictionary<int, bool> gatherAreaCompInfo() {
		return new Dictionary<int, bool>();
	}

	protected virtual IEnumerable<UserStage> getUserStageData() {
		return new List<UserStage>();
	}

	protected void paintPins(out int lastStage) {
		// Walks the user's stage records. For each one it shows the earned stars, swaps in the
		// completion star with a staggered tween when the area is complete, and unlocks the pin
		// after the played stage.
		Dictionary<int, bool> areaCompInfo = gatherAreaCompInfo();

		int maxStageId = getMaxStageId();

		string compStarTweenPath = "UITweens/AreaCompStar";

		IEnumerable<UserStage> usd = getUserStageData();
		lastStage = getMinStageId();

		foreach (UserStage us in usd) {
			// lastStage ends up as the highest played stage ID, or as getMinStageId when there are
			// no records.
			if (us.stageId > lastStage) {
				lastStage = us.stageId;
			}

			int pinIdx = stageId2PinIdx(us.stageId);

			Transform stars = pins[pinIdx].transform.parent.Find("Stars");
			for (int j = 0; j < UniversalConstants.MAX_STAGE_STAR; j++) {
				GameObject starObj = stars.Find((j + 1).ToString()).gameObject;

				// Star j shows only when j is below the earned count; for example, 2 earned stars
				// activates stars 1 and 2.
				starObj.SetActive(j < us.star);

				UITweener tw = null;
				// DestroyImmediate is needed here: a tween removed with Destroy stays until the
				// frame ends, so GetComponent would keep returning it and the loop would never
				// end.
				while ((tw = starObj.GetComponent<UITweener>()) != null) {
					DestroyImmediate(tw);
				}

				int areaId = getAreaId(us.stageId);

				// The indexer throws KeyNotFoundException when the area is absent, so
				// gatherAreaCompInfo must hold an entry for the area of every played stage.
				if (areaCompInfo[areaId]) {
					UI2DSprite sp = starObj.GetComponent<UI2DSprite>();
					sp.sprite2D = compStarSprite;
					sp.depth ++;

					// The delay is staggered by area and by star; for example, areaId 23 and j 2
					// give 2 + 3 * 0.25 + 0.2 = 2.95 seconds.
					TweenLoader.Load(starObj, compStarTweenPath)[0].delay = 2 + (areaId % 20) * 0.25f + j * 0.1f;
				}
			}

			// Playing a stage unlocks the next pin. The max stage has no next pin, and for any
			// other stage pinIdx + 1 must be a valid index.
			if (us.stageId == maxStageId) {
				continue;
			}

			pins[pinIdx + 1].IsActive = true;
		}

		pins[0].IsActive = true;

		// The net effect is that lastStage moves one stage past the highest played stage. It stays
		// put when that stage is the max or when firstStageNotCleared is true, and it drops by one
		// when both hold. For example, with min 1 and no records, true keeps 1 and false gives 2.
		if (lastStage == maxStageId) {
			lastStage -= 1;
		}
		if (firstStageNotCleared()) {
			lastStage -= 1;
		}
		lastStage += 1;

		latestStageButton = pins[stageId2PinIdx(lastStage)];
		latestStageButton.IsLatest = true;
	}

	protected virtual int stageId2PinIdx(int stageId) {
		return stageId;
	}

	protected virtual int pinIdx2StageId(int pinIdx) {
		return pinIdx;
	}

	protected virtual int getAreaId(int stageId) {
		return 0;
	}

	protected virtual int getMaxStageId() {
		return 0;
	}

	protected virtual int getMinStageId() {
		return 0;
	}

	protected virtual bool isLegalStageId(int stageId) {
		return false;
	}

	protected virtual bool firstStageNotCleared() {
		return false;
	}

	protected virtual int findLastPlay(out bool firstClearAndUnlockNext) {
		firstClearAndUnlockNext = false;
		return 0;
	}

	protected void spawnFriends() {
		// Markers from an earlier call are destroyed first, so calling this again rebuilds them
		// instead of stacking new ones.
		for (int i = 0; i < friendsSpawned.Count; i++) {
			DestroyImmediate(friendsSpawned[i]);
		}
		friendsSpawned = new List<GameObject>();

		if (Common.userData.UserFriendList.Count <= 0) {
			return;
		}

		Transform stages = transform.Find("Stages");

		// The sort works on a copy, so the user's friend list keeps its own order.
		List<UserFriend> desc = new List<UserFriend>();
		desc.AddRange(Common.userData.UserFriendList);
		sortFriendList(desc);

		GameObject prefab = Resources.Load<GameObject>("Prefabs/StageSelect/Friend");
		List<int> occupiedStages = new List<int>();

		int count = 0;
		foreach (UserFriend uf in desc) {
			// The default skipFriend skips every friend, so markers appear only when a subclass
			// overrides it.
			if (skipFriend(occupiedStages, uf)) {
				continue;
			}

			StageSelect_Pin_NGUI pin = pins[getFriendPinIdx(uf)];
			
			GameObject obj = Instantiate(prefab) as GameObject;
			friendsSpawned.Add(obj);

			Transform t = obj.transform;
			t.parent = stages;
			t.localPosition = pin.transform.parent.localPosition;
			t.localScale = Vector3.one;
			// Whereabouts.Get relies on the entry that Awake registered for this pin ID.
			Whereabouts.Get(pin.ID).Lay(t, uf);

			occupy(occupiedStages, uf);

			count ++;
			if (count >= friendSpawnLimit) {
				break;
			}
		}
	}

	protected virtual void sortFriendList(List<UserFriend> list) {
		list.Sort((x, y) => {
			// Sorts ascending by the distance of each friend's last stage from lastStage, then by
			// level. The shift by 8 makes stage distance outweigh level gaps under 256; for
			// example, distances 1 and 3 give -512 plus the level difference.
			int stageDiff = Math.Abs(x.lastStage - lastStage) - Math.Abs(y.lastStage - lastStage);
			int levelDiff = x.level - y.level;
			return (stageDiff << 8) + levelDiff;
		});
	}

	protected virtual bool skipFriend(List<int> occupied, UserFriend uf) {
		return true;
	}

	protected virtual void occupy(List<int> occupied, UserFriend uf) {
		occupied.Add(uf.lastStage);
	}

	protected virtual int getFriendPinIdx(UserFriend uf) {
		return 0;
	}

	protected virtual IEnumerator startEnds() {
		yield break;
	}

	protected virtual IEnumerator spawnUnlockEffect(int lastPlay) {
		// The effect plays only while a TransferFrom value is shared, and removing that value
		// below makes it play once.
		string s = Common.instance.getShared<string>("TransferFrom", null);
		if (s == null) {
			yield break;
		}

		Transform stages = transform.Find("Stages");

		Common.instance.removeShared("TransferFrom");

		GameObject effObj = Instantiate(Resources.Load<GameObject>("Effects/cult_EFFMAPPIN001")) as GameObject;
		effObj.transform.parent = stages.parent;
		effObj.transform.localPosition = pins[stageId2PinIdx(lastPlay)].transform.parent.localPosition;
		// The effect object stays for two seconds and is then destroyed.
		yield return new WaitForSeconds(2);
		Destroy(effObj);
	}

	public virtual void ToggleEvent() {
		// Blink receives the state being switched to, and the flag flips afterwards.
		latestStageButton.Blink(!eventEnabled);
		eventEnabled = !eventEnabled;
	}
}
