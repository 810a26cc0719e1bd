/*
 * Sets up the event page's detail and back buttons. The detail sprite is chosen from the default
 * event id, and pressing it shows EventWindow. When the scene is entered with a BingoEvent or
 * RatingBonusEvent transfer, Start clears the shared keys and reopens the window. EventWindow sets
 * those keys before moving to MyPage.
 */
using UnityEngine;

public class EventStatic : MonoBehaviour
{
    void Awake()
    {
        ei = EventInfo.GetDefaultEventInfo();
        Transform t = transform;
        detail = t.Find("Button_Main").GetComponent<UIButton>();
        ret    = t.Find("Button_Esc").GetComponent<UIButton>();

        detail.onClick.Add(new EventDelegate(Show));
        ret.onClick.Add(new EventDelegate(Return));
        
        string baseName = "btn_EventDetail";
        // The event id is padded to three digits, e.g. 1 gives btn_EventDetail001, and the same
        // name is set on every button state.
        string name = baseName + ei.EventId.ToString("D3");
        UISprite sp = detail.GetComponent<UISprite>();
        detail.normalSprite = detail.hoverSprite = detail.pressedSprite = sp.spriteName = name;
        sp.MakePixelPerfect();
    }

    void Start()
    {
        string f = Common.instance.getShared<string>("TransferFromStageSelect");

        if (f == "BingoEvent" || f == "RatingBonusEvent")
        {
            // The keys are removed first, so the window reopens only once per transfer.
            Common.instance.removeShared("TransferFromStageSelect");
            Common.instance.removeShared("EventID");
            Show();
        }
    }

    void OnEventLayerChange(bool set)
    {
        enableButton(!set && GuiCameraLayerMaskManager.Next == null);
    }

    public void Show()
    {
        EventWindow.Inst().Show();
    }

    public void Return()
    {
        GuiCameraLayerMaskManager.Dump();
        Common.instance.sceneChanger.start("StageSelect", true);
    }

    void enableButton(bool enable)
    {
        detail.isEnabled = enable;
        ret.enabled = enable;
    }

    private UIButton detail;
    private UIButton ret;
    private EventInfo ei;
}
