/*
 * A dialog announcing an SP base level-up. Open spawns it from the registered prefab, and Start
 * fills it from the current SP base and plays a sound. Either button plays the yes sound, runs Act
 * and closes the dialog.
 */
using UnityEngine;

public class SpBaseLevelUpDialog : WindowSingular
{
	public SpBaseLevelUpDialogClodeDelegate Act;

	public delegate void SpBaseLevelUpDialogClodeDelegate();

	public SpBaseLevelUpDialog()
	{
		Act = null;
	}

	static SpBaseLevelUpDialog()
	{
		UniversalConstants.PrefabIndex[typeof(SpBaseLevelUpDialog)] = "Prefabs/Stage/UI/SpBaseLevelUpDialog";
	}

	public static SpBaseLevelUpDialog Open()
	{
		return SubjectiveSpawn.Open<SpBaseLevelUpDialog>();
	}

	void Awake()
	{
		setWindow();

		Transform t = transform;
		UIButton closeButton = t.Find("Button_Close").GetComponent<UIButton>();
		UIButton okButton = t.Find("Button_OK").GetComponent<UIButton>();

		EventDelegate onClickButton = new EventDelegate(() => {
			SoundManager.Instance.PlaySE_YES();
			// Act must be assigned before either button is pressed.
			Act();
			close();			
		});
		closeButton.onClick.Add(onClickButton);
		okButton.onClick.Add(onClickButton);
	}

	void Start()
	{
		main.Show();

		Common.userData.CurrentSpBase.FillForm(transform);

		UILabel message = transform.Find("Label_Message").GetComponent<UILabel>();
		// UserBp.LevelMaxCount is formatted into the localized message text.
		message.text = string.Format(Localization.Get("SpBaseLevelUpDialogMessage"), UserBp.LevelMaxCount);
		SoundManager.Instance.PlaySE(9);
	}


}
