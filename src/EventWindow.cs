/*
 * Shows details for the default event in one panel: dates, title, title colour, message and a
 * banner loaded from the web. Show hides an active stage select popup, restarts the banner load
 * and holds the event layer; Close releases that layer. The Bingo and Rating buttons store the
 * target and event id in shared data and move to MyPage.
 */
using UnityEngine;

public class EventWindow : WindowCluster
{
    static EventWindow()
    {
        UniversalConstants.PrefabIndex[typeof(EventWindow)] = "Prefabs/UI/EventWindow";
    }

    public static EventWindow Inst()
    {
        return WindowCluster.Get<EventWindow>();
    }

    void Awake()
    {
        ei            = EventInfo.GetDefaultEventInfo();

        Transform t   = transform;
        main          = new Window(this, t.Find("Main"));

        t = main.Transform;
        UIButton btn  = t.Find("Button_Close").GetComponent<UIButton>();
        UIButton bnBt = t.Find("Button_Bingo").GetComponent<UIButton>();
        UIButton btBt = t.Find("Button_Rating").GetComponent<UIButton>();
        btn.onClick.Add(new EventDelegate(Close));
        bnBt.onClick.Add(new EventDelegate(Bingo));
        btBt.onClick.Add(new EventDelegate(RatingBonus));

        UILabel lbl = t.Find("Label_Start").GetComponent<UILabel>();
        UILabel led = t.Find("Label_End").GetComponent<UILabel>();
        // Dates are parsed from the master data strings and shown as year/month/day, with no
        // leading zeros on month and day.
        lbl.text    = System.DateTime.Parse(ei.DataEvent.startAt).ToString("yyyy/M/d");
        led.text    = System.DateTime.Parse(ei.DataEvent.endAt).ToString("yyyy/M/d");
        
        UILabel ttl = t.Find("Label_EventTitle").GetComponent<UILabel>();
        UISprite bg = t.Find("Sprite_EventTitle").GetComponent<UISprite>();
        ttl.text    = ei.DataEvent.name;
        bg.color    = RgbDecode.Decode(ei.DataEvent.bgColor);

        UILabel msg = t.Find("Label_Message").GetComponent<UILabel>();
        // Turns literal backslash-n pairs in the master text into line breaks.
        msg.text    = ei.DataEvent.eventText.Replace("\\n", "\n");
    }

    void OnDestroy()
    {
        // Stops any banner load still running when the window is destroyed.
        if (webImage != null)
        {
            webImage.Stop();
        }
    }

    public void Show()
    {
        StageSelect_Popup ssp = FindObjectOfType<StageSelect_Popup>();
        
        // An open stage select popup is deactivated before this window is shown.
        if (ssp != null && ssp.IsActive)
        {
            ssp.IsActive = false;
        }

        UITexture tBanner = main.Transform.Find("Texture_Banner").GetComponent<UITexture>();
        if (tBanner != null)
        {
            // A previous banner load is stopped before a new one starts, so repeated Show calls
            // keep only one running.
            if (webImage != null)
            {
                webImage.Stop();
            }
            webImage = WebImage.SBegin(tBanner, gameObject, new string[] { ei.Banner });
        }
        
        main.Show();
        // Paired with releaseLayer in Close.
        clenchLayer(main);
    }

    public void Close()
    {
        releaseLayer();
        main.Hide();
    }

    public void Return()
    {
        GuiCameraLayerMaskManager.Dump();
        Common.instance.sceneChanger.start("StageSelect", true);
    }

    public void Bingo()
    {
        gotoMyPage("BingoEvent");
    }

    public void RatingBonus()
    {
        gotoMyPage("RatingBonusEvent");
    }

    private void gotoMyPage(string goal)
    {
        // These keys are read after the scene change, for example by EventStatic.Start to reopen
        // this window.
        Common.instance.setShared("TransferFromStageSelect", goal);
        Common.instance.setShared("EventID", ei.EventId);
        GuiCameraLayerMaskManager.Dump();
        Common.instance.sceneChanger.start("MyPage", true);
    }
    
    private Window main;
    private EventInfo ei;
    private WebImage webImage;
}
