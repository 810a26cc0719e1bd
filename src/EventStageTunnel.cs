/*
 * Runs event scene changes on a component attached to the caller's object, so the coroutine lives
 * on that object. Both routes first ask the server whether the event is available. Going to an
 * event changes scene only when it is available. Going back always changes scene, choosing the
 * event stage select or the normal one.
 */
using System.Collections;
using UnityEngine;

public class EventStageTunnel : MonoBehaviour
{
    public static void TryGoToEventStage(GameObject go, int eventId)
    {
        // Reuses an existing tunnel on the object and adds one only when it is absent.
        EventStageTunnel est = go.GetComponent<EventStageTunnel>();

        if (est == null)
        {
            est = go.AddComponent<EventStageTunnel>();
        }

        est.StartCoroutine(est.GoToEventStage(eventId));
    }

    public IEnumerator GoToEventStage(int eventId)
    {
        bool open = false;
        EventInfo ei = EventInfo.GetEventInfo(eventId);
        yield return StartCoroutine(ei.CheckAvailable(o => { open = o; }));

        if (!open)
        {
            yield break;
        }

        GuiCameraLayerMaskManager.Dump();
        Common.instance.sceneChanger.start("EventStageSelect", true);
    }

    public static void TryGoBackToEventStage(GameObject go)
    {
        EventStageTunnel est = go.GetComponent<EventStageTunnel>();

        if (est == null)
        {
            est = go.AddComponent<EventStageTunnel>();
        }

        est.StartCoroutine(est.GoBackToEventStage());
    }

    public IEnumerator GoBackToEventStage()
    {
        bool okay = false;
        // Uses the default event, which is the last one looked up or else the lowest released id.
        EventInfo ei = EventInfo.GetDefaultEventInfo();
        yield return StartCoroutine(ei.CheckAvailable(o => { okay = o; }));
        GuiCameraLayerMaskManager.Dump();
        Common.instance.sceneChanger.start(okay  ? "EventStageSelect" : "StageSelect", true);
    }
}
