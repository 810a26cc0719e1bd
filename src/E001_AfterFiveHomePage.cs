/*
 * Drives a home-page button that exists only while the default event has id 1; otherwise the
 * object destroys itself. A click asks the server for the event's official site and opens the
 * returned address. The button slides into view unless a TransferFromStageSelect value is shared.
 */
using System.Collections;
using UnityEngine;


public class E001_AfterFiveHomePage : MonoBehaviour
{
    void Awake()
    {
        EventInfo ei = EventInfo.GetDefaultEventInfo();
        button = gameObject.GetComponent<UIButton>();

        // With no released event, or a default event other than 1, the object is destroyed and the
        // rest of Awake is skipped.
        if (ei == null || ei.EventId != 1)
        {
            Destroy(gameObject);
            return;
        }

        button.onClick.Add(new EventDelegate(() => {
            StartCoroutine(hpCommu());
        }));

        
        GameObject go = transform.parent.Find("Message").gameObject;
        go.SetActive(false);

        // True only when no transfer value is shared, which lets Start play the slide-in.
        tweenFlag = string.IsNullOrEmpty(Common.instance.getShared<string>("TransferFromStageSelect"));
    }

    void Start()
    {
        if (!tweenFlag)
        {
            return;
        }

        TweenPosition twn = gameObject.AddComponent<TweenPosition>();
        // Slides up 120 units, from y -620 to -500, after a 0.6 s delay and over one second.
        twn.from = new Vector3(0, -620);
        twn.to = new Vector3(0, -500);
        twn.delay = 0.6f;
        twn.duration = 1f;
        twn.method = UITweener.Method.EaseIn;
        twn.enabled = true;
        twn.ResetToBeginning();
        twn.PlayForward();
    }

    void OnEventLayerChange(bool set)
    {
        // The button is enabled only when the layer is cleared and GuiCameraLayerMaskManager.Next
        // is null.
        button.isEnabled = !set && GuiCameraLayerMaskManager.Next == null;
    }

    private IEnumerator hpCommu()
    {
        string url = string.Empty;
        // The callback stores the site address, which is opened only after the call ends with OK.
        int id = Common.instance.gameAPI.CheckEventOfficialSite(EventInfo.GetDefaultEventInfo().EventId, (string s) => { url = s; });

        while (Common.instance.gameAPI.IsLoading)
        {
            yield return 0;
        }

        if (Common.instance.gameAPI.PopResultCode(id) != global::GameAPIResult.ResultCode.OK)
        {
            yield break;
        }

        Application.OpenURL(url);
    }
    
    private UIButton button;
    private bool tweenFlag;
}
