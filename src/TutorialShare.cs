/*
 * Shows the tutorial share prompt. Both share buttons call Share, which picks the message from the
 * clicked button's name suffix. The later button draws out the window's event layer, plays a sound
 * and closes.
 */
using UnityEngine;

public class TutorialShare: WindowSingular {
		static TutorialShare()
		{
				UniversalConstants.PrefabIndex[typeof(TutorialShare)]="Prefabs/MyPage/TutorialShare";
		}

	public static TutorialShare Open()
	{
		return SubjectiveSpawn.Open<TutorialShare>();
	}

	private void Awake()
	{
		setWindow();
		Transform tr=transform;
		UIButton btn_line=tr.Find("Button_LINE").GetComponent<UIButton>();
		UIButton btn_twitter=tr.Find("Button_Twitter").GetComponent<UIButton>();
		UIButton btn_later=tr.Find("Button_Later").GetComponent<UIButton>();
		btn_line.onClick.Add(new EventDelegate(Share));
		btn_twitter.onClick.Add(new EventDelegate(Share));
		btn_later.onClick.Add(new EventDelegate(()=>{
			GuiCameraLayerMaskManager.DrawOut(eventLayerStackId);
			SoundManager.Instance.PlaySE_NO();
			close();
		}));
	}

	public void Share()
	{
		SendSNSMessage ssns=new SendSNSMessage();
		string name=UIButton.current.gameObject.name;
		// A button name that matches neither suffix sends nothing.
		if(name.EndsWith("LINE"))ssns.SendLineTutorial();
		else if(name.EndsWith("Twitter"))ssns.SendTwitterTutorial();
	}
}
