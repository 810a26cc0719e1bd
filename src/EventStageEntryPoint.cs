/*
 * Controls an entry button for the event given by EventID. The button hides itself when the event
 * is missing, unreleased or outside its start and end times, and also while TutorialId is below 7.
 * A click hands off to EventStageTunnel, which checks with the server before changing scene.
 */
using UnityEngine;

public class EventStageEntryPoint : MonoBehaviour
{
    void Awake()
    {
        // This lookup also makes this event the default EventInfo.
        ei = EventInfo.GetEventInfo(EventID);

        if (ei == null || ei.DataEvent == null || 
            ei.DataEvent.releaseState == 0 || 
            !TimeZone.IsValidBetween(ei.DataEvent.startAt, ei.DataEvent.endAt))
        {
            gameObject.SetActive(false);
            // For event 2, the sibling Message object is shown in place of the hidden button.
            if (EventID == 2)
            {
                GameObject go = transform.parent.Find("Message").gameObject;
                go.SetActive(true);
            }
            
        }
    }

    void OnEventLayerChange(bool set)
    {
        // Hidden buttons ignore layer changes.
        if (!gameObject.activeSelf)
        {
            return;
        }

        UIButton btn = gameObject.GetComponent<UIButton>();
        btn.isEnabled = !set && GuiCameraLayerMaskManager.Next == null;

        if (EventID == 2)
        {
            ParticleSystem eff = gameObject.GetComponent<ParticleSystem>();

            // Event 2's particle effect stops while a layer is set, and plays again only when the
            // layer clears and Next is null.
            if (set)
            {
                eff.Stop();
            }
            else if (!set && GuiCameraLayerMaskManager.Next == null)
            {
                eff.Play();
            }
        }
    }

    void Start()
    {
        if (Common.userData.TutorialId < 7)
        {
            gameObject.SetActive(false);
            return;
        }

        if (EventID == 1)
        {
            TweenPosition twn = gameObject.AddComponent<TweenPosition>();
            twn.from = new Vector3(0, -620);
            twn.to = new Vector3(0, -500);
            twn.delay = 0.6f;
            twn.duration = 1f;
            twn.method = UITweener.Method.EaseIn;
            twn.enabled = true;
            twn.ResetToBeginning();
            twn.PlayForward();
        }
    }

    void OnClick()
    {
        EventStageTunnel.TryGoToEventStage(gameObject, EventID);
    }

    public int EventID;
    private EventInfo ei;
}
