/*
 * Opens a reminder that leads to the gacha, and the eyecatch image opens the gacha window when
 * tapped. Open returns null when less than a full day has passed since the saved reminder time, or
 * when crystals are below 10. Otherwise it saves the current time and spawns the window.
 */
using UnityEngine;

public class GachaDailyReminder: WindowSingular
{
    const string imgUri = "GachaDailyReminder.png";

    static GachaDailyReminder() {
        UniversalConstants.PrefabIndex[typeof(GachaDailyReminder)]
            = "Prefabs/MyPage/GachaDailyReminder";
    }

	public static GachaDailyReminder Open()
	{
        System.DateTime now = System.DateTime.Now;
        System.DateTime then = System.DateTime.MinValue;

        try {
        // If the stored time cannot be parsed, then keeps DateTime.MinValue, so the day check
        // passes.
        then = System.DateTime.Parse(Common.instance.appData.LastGachaRemind);
        }
        catch (System.Exception) {}

        // Do not open within a day of the last reminder, or when the user has fewer than 10 crystals.
        if (now.Subtract(then).Days <= 0 || Common.userData.Crystal < 10)
            return null;

        Common.instance.appData.LastGachaRemind = now.ToString();
        Common.instance.SaveAppData();

        return SubjectiveSpawn.Open<GachaDailyReminder>();
	}

    private void Awake()
    {
        base.Awake();

        UIButton btn = transform.Find("Texture_Eyecatch").GetComponent<UIButton>();
        btn.onClick.Add(new EventDelegate(delegate()
        {
            // The stack entry is drawn out before the window closes and the gacha opens.
            GuiCameraLayerMaskManager.DrawOut(eventLayerStackId);
            SoundManager.Instance.PlaySE_YES();
            close();
            Gacha.Inst().Show();
        }));
    }

    private void Start()
    {
        base.Start();
        UITexture texture = transform
            .Find("Texture_Eyecatch").GetComponent<UITexture>();
        // The eyecatch texture is loaded from a remote image once the window starts.
        WebImage.SBegin(texture, new string[] { "http://res.example/img/GachaDailyReminder.png" });
    }
}
