/*
 * Shows a friend ranking for one stage: a row for each of the first ten entries of the friend
 * stage list, plus a separate panel for the user's own entry. Setup clears old rows, asks the game
 * API for the ranking, waits until loading ends and fills rows only on success, while SetupNC
 * fills them from the list already held. Busy is true from clearing until rows are filled or the
 * lone panel is shown, and stays true if the request fails. With at most one entry and no friends,
 * a panel leading to the friend screen appears in place of the rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageRank : MonoBehaviour {
	private const string prefabPath = "Prefabs/UI/FriendRank";
	private const string lonePrefabPath = "Prefabs/StageSelect/Lone";

	private GameObject prefab;
	private GameObject lone;
	private GameObject[] friends;
	private GameObject loneObj;

	public bool Busy;

	void Awake() {
		prefab = Resources.Load<GameObject>(prefabPath);
		lone = Resources.Load<GameObject>(lonePrefabPath);

		Transform selfRank = transform.Find("Selfie");
		selfRank.Find("Label_Name").GetComponent<UILabel>().text = Common.userData.Name;
	}

	public void Setup(int stageId) {
		StartCoroutine(setup(stageId));
	}

	public void SetupNC(int stageId) {
		// With an empty list nothing happens, and the old rows are left in place.
		if (Common.userData.FriendStageList.Count <= 0) {
			return;
		}

		setupHead(stageId);
		setupTail();
	}

	IEnumerator setup(int stageId) {
		setupHead(stageId);

		// The request id is kept to fetch this call's result code once loading ends.
		int getFriendRankingConnectID = Common.instance.gameAPI.GetFriendRanking(stageId);
		while (Common.instance.gameAPI.IsLoading) {
			yield return 0;
		}

		if (Common.instance.gameAPI.PopResultCode(getFriendRankingConnectID) !=
			GameAPI.ResultCode.SUCCEEDED) {
			// On failure the old rows are already gone and Busy stays true.
			yield break;
		}

		setupTail();
	}

	private void setupHead(int stageId) {
		if (friends != null) {
			foreach (var f in friends) {
				// Each object is detached before Destroy, which only takes effect at the end of
				// the frame, so it no longer counts as a child meanwhile.
				f.transform.parent = null;
				Destroy(f);
			}
			friends = null;
		}

		if (loneObj != null) {
			loneObj.transform.parent = null;
			Destroy(loneObj);
			loneObj = null;
		}

		Busy = true;
	}

	private void setupTail() {
		Transform ClippingPanel = transform.Find("ClippingPanel");

		UIScrollView scrollview = ClippingPanel.GetComponent<UIScrollView>();
		LinearSpawner linearSpawner = ClippingPanel.GetComponent<LinearSpawner>();

		List<UserStage> us = new List<UserStage>();
		us.AddRange(Common.userData.FriendStageList);

		// The user id string is read as hexadecimal, so 1A gives 26, to compare with the numeric
		// ids in the list.
		int userid = int.Parse(Common.userData.UserID, System.Globalization.NumberStyles.AllowHexSpecifier);
		// The user's index in the full list becomes their shown rank, even when it lies beyond the
		// ten rows.
		int own = (Common.userData.FriendStageList as List<UserStage>).FindIndex(s => s.userId == userid);

		if (own >= 0) {
			fillSelf(Common.userData.FriendStageList[own], own);
		} else {
			Transform selfRank = transform.Find("Selfie");
			selfRank.Find("Label_Score").GetComponent<UILabel>().text = "";
			selfRank.Find("Label_Rank").GetComponent<UILabel>().text = "";
			selfRank.Find("Sprite2D_Avatar").GetComponent<UI2DSprite>().sprite2D = null;
		}

		// The lone panel appears when the list holds at most one entry and the user has no
		// friends.
		if (us.Count <= 1 && Common.userData.UserFriendList.Count == 0) {
			loneObj = Instantiate(lone) as GameObject;
			loneObj.transform.parent = ClippingPanel;
			loneObj.transform.localPosition = Vector3.zero;
			loneObj.transform.localScale = Vector3.one;
			loneObj.transform.Find("Button_Go").GetComponent<UIButton>().onClick.Add(new EventDelegate(Lone));

			Busy = false;
			return;
		}

		// Only the first ten entries get rows, in list order.
		if (us.Count > 10) {
			us.RemoveRange(10, us.Count - 10);
		}

		friends = linearSpawner.Spawn(prefab, us.Count);

		for (int i = 0; i < us.Count; ++i) {
			UserStage friend = us[i];
			Transform t = friends[i].transform;

			UILabel nameLabel = t.Find("Label_Name").GetComponent<UILabel>();
			UILabel scoreLabel = t.Find("Label_Score").GetComponent<UILabel>();
			UI2DSprite avatarIcon = t.Find("Sprite2D_Avatar").GetComponent<UI2DSprite>();

			UserFriend uf = (Common.userData.UserFriendList as List<UserFriend>).Find(s => s.friendId == friend.userId);

			// Entries with no matching friend show a placeholder name; the user's own row is
			// renamed below.
			nameLabel.text = uf == null ? Localization.Get("NameNotAvailable") : uf.name;
			scoreLabel.text = friend.score.ToString("N0");

			Avatar.FillAvatar(avatarIcon, friend.bpSetId);

			UILabel rankLabel = t.Find("Label_Rank").GetComponent<UILabel>();
			UISprite rankIcon = t.Find("Sprite_Rank").GetComponent<UISprite>();
			// The top three use the rank1_player to rank3_player sprites with the number label
			// hidden; other rows show their number beside a generic icon at a different offset.
			if (i < 3) {
				rankLabel.gameObject.SetActive(false);
				rankIcon.spriteName = "rank" + (i + 1) + "_player";
				rankIcon.transform.localPosition = new Vector3(-43.0f, 31.0f);
			} else {
				rankLabel.text = (i + 1).ToString();
				rankIcon.spriteName = "icon_rank_player";
				rankIcon.transform.localPosition = new Vector3(-38.0f, 38.0f);
			}
			rankIcon.MakePixelPerfect();

			t.GetComponent<UIDragScrollView>().scrollView = scrollview;

			// The user's own row shows their name and a green rank outline, and from fourth place
			// on a different icon.
			if (friend.isOwn || friend.userId == userid) {
				nameLabel.text = Common.userData.Name;
				rankLabel.effectColor = new Color(0.28235295f, 0.5176471f, 0.10980392f);
				if (i >= 3) {
					rankIcon.spriteName = "icon_rank";
					rankIcon.MakePixelPerfect();
				}
			}
		}

		scrollview.ResetPosition();

		Busy = false;
	}

	private void fillSelf(UserStage us, int rank) {
		Transform selfRank = transform.Find("Selfie");

		UILabel scoreLabel = selfRank.Find("Label_Score").GetComponent<UILabel>();
		UILabel rankLabel = selfRank.Find("Label_Rank").GetComponent<UILabel>();
		UI2DSprite avatarIcon = selfRank.Find("Sprite2D_Avatar").GetComponent<UI2DSprite>();

		scoreLabel.text = us.score.ToString("N0");
		// rank is the 0-based list index, so index 0 shows as 1.
		rankLabel.text = (rank + 1).ToString();

		Avatar.FillAvatar(avatarIcon, us.bpSetId);
	}

	public void Lone() {
		// Sets the shared transfer value Friend before moving to the MyPage scene.
		GuiCameraLayerMaskManager.Dump();

		Common.instance.setShared("TransferFromStageSelect", "Friend");

		GuiCameraLayerMaskManager.Dump();

		Common.instance.sceneChanger.start("MyPage", true);
	}
}
