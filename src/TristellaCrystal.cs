/*
 * A dialog shown on gaining crystal fragments. Open spawns it and stores the count, and Start sets
 * the event layer mask and animates the status crystal display. OK releases that mask, continues
 * the result popups and closes.
 */
using UnityEngine;

/// <summary>
/// テュリステウラの欠片を手に入れた時に表示するダイアログです。
/// </summary>
public class TristellaCrystal : WindowSingular
{
	static TristellaCrystal()
	{
		UniversalConstants.PrefabIndex[typeof(TristellaCrystal)] = "Prefabs/Stage/UI/TristellaCrystal";
	}

	public static TristellaCrystal Open(int cryst)
	{
		TristellaCrystal tc = SubjectiveSpawn.Open<TristellaCrystal>();
		// cryst is set after spawning; Unity runs Start later, so Start sees this value.
		tc.cryst = cryst;
		return tc;
	}
	
	void Awake()
	{
		setWindow();
		UIButton yesButton = transform.Find("Button_OK").GetComponent<UIButton>();
		yesButton.onClick.Add(
			new EventDelegate(() => {
				GuiCameraLayerMaskManager.DrawOut(eventLayerStackId);
				SoundManager.Instance.PlaySE_YES();
				ResultInfo ri = FindObjectOfType<ResultInfo>();
				if (ri != null) {
					ri.SequentialPopup();
				}
				close();
			}));
	}

	void Start()
	{
		main.Show();

		//イベントレイヤーマスクを設定します。
		eventLayerStackId = GuiCameraLayerMaskManager.SetEventLayerMask(gameObject);

		//クリスタル表示の更新
		StatusControllerNGUI su = FindObjectOfType<StatusControllerNGUI>();
		if (su != null) {
			StartCoroutine(su.UpdateCrystalWithEffect(cryst));
		}
		SoundManager.Instance.PlaySE(9);
	}

	private int cryst;

}
