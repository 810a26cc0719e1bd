/*
 * Shows one bingo mission cell, either inside the sheet or, when IsStandAlone is set, as a popup
 * with a hint and a close button. PassiveInit caches the child widgets and the parent Bingo view,
 * and it must run before Show, Clear or SyncColor. Show fills the cell from the user's progress
 * and the master mission. Clear resets it to a blank cell with MissionID 0.
 */
using System.Linq;
using UnityEngine;

public class BingoMissionView : MonoBehaviour
{
	private const string separator = "/";

	public bool IsStandAlone;

	private int missionID;
	public int MissionID
	{
		get { return missionID; }
	}

	private UILabel l_description, l_now, l_progress, l_target;

	private UISprite s_status, s_mask, s_mission;

	private UILabel l_num;

	private UILabel hint;

	Bingo bingoView;

	/// <summary>
	/// Mission types listed here never show the progress, target and prompt labels.
	/// </summary>
	private int[] invisibleType = new int[] {15, 16, 19, 28};

	public void PassiveInit()
	{
		Transform t = transform;

		l_description = t.Find("Label_Description").GetComponent<UILabel>();
		l_now = t.Find("Label_Now").GetComponent<UILabel>();
		l_progress = t.Find("Label_Progress").GetComponent<UILabel>();
		l_target = t.Find("Label_Target").GetComponent<UILabel>();

		s_status = t.Find("Sprite_Status").GetComponent<UISprite>();
		s_mask = t.Find("Sprite_Mask").GetComponent<UISprite>();
		s_mission = t.Find("Sprite_Mission").GetComponent<UISprite>();

		l_num = t.Find("Label_Num").GetComponent<UILabel>();

		bingoView = NGUITools.FindInParents<Bingo>(transform);

		if (IsStandAlone)
		{
			hint = t.Find("Label_Hint").GetComponent<UILabel>();

			UIButton close = t.Find("Button_Close").GetComponent<UIButton>();
			close.onClick.Add(new EventDelegate(
			delegate {
				bingoView.CloseChild(name);
			}));
		}
	}

	public void Show(int missionId)
	{
		UserBingoMission ubm = Common.userData.UserBingoMissionList.Find(s => s.missionId == missionId);
		DataBingoMission dbm = Common.masterData.BingoMissionList.Find(s => s.missionId == missionId);

		// If either record is missing, the cell and MissionID are left as they were.
		if (ubm == null || dbm == null)
			return;
		
		missionID = missionId;
		l_description.text = dbm.message.Replace("\\n", "\n");
		// The target text is the separator plus the count with group separators, or the raw value
		// when count is 0 or less; a count of 12000 gives "/12,000".
		setValue(dbm.message.Replace("\\n", "\n"), ubm.current, separator + (dbm.count > 0 ? dbm.count.ToString("#,0") : dbm.value.ToString()), ubm.clearState, dbm.number);
		//NOTE: 显示 Label_Now "请选择下一个……"
		setLabelVisible(!ubm.clearState && !invisibleType.Contains(dbm.type));

		if(IsStandAlone)
		{
			hint.text = dbm.hint.Replace("\\n", "\n");
			bingoView.ShowChild(name);
		}
	}

	public void Clear()
	{
		setValue(Localization.Get("BingoBlank"), 0, string.Empty, false, 0);
		setLabelVisible(false);

		missionID = 0;
	}

	public void SyncColor()
	{
		s_mission.color = bingoView.BackgroundColor;
	}

	private void setValue(string desc, int progress, string target, bool clear, int num)
	{
		l_description.text = desc;
		l_progress.text = progress.ToString("N0");
		l_target.text = target;
		s_status.gameObject.SetActive(clear);
		s_mask.spriteName = clear ? "bingo2" : "bingo1";
		// A num of 0 hides the number; cleared cells take the view's text color.
		l_num.text = num == 0 ? string.Empty : num.ToString();
		l_num.color = clear ? bingoView.TextColor : Color.white;
	}

	private void setLabelVisible(bool status)
	{
		l_progress.gameObject.SetActive(status);
		l_target.gameObject.SetActive(status);
		l_now.gameObject.SetActive(status);
	}
}
