using System;

/// <summary>
/// 端末に残す設定。Prefs が XML にして PlayerPrefs に入れる (public フィールドのみ)。
/// </summary>
public class AppData
{
	public string UUID;
	public int BpSortType;
	public int PlayBGM;
	public int PlaySE;
	public bool IsMutant;
	public bool NationalMapUnLocked;
	public string LastGachaRemind;
	public int LastStageId;

	/// <summary>
	/// 初回起動: 新しい UUID を作り、BGM と SE を鳴らす設定 (1) にする。
	/// </summary>
	public void Initialize()
	{
		UUID = Guid.NewGuid().ToString();
		PlayBGM = 1;
		PlaySE = 1;
		LastGachaRemind = string.Empty;
	}
}
