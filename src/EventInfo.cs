/*
 * Builds and caches per-event summaries from master data: the event record, its stage count and id
 * range, and a banner image address. GetEventInfo reuses a cached entry or gathers a new one. In
 * both cases it stores the result as the default that later GetDefaultEventInfo calls return.
 * CheckAvailable asks the server whether the event is released.
 */
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class EventInfo
{
    public EventInfo(int eventId)
    {
        EventId = eventId;
        DataEvent = null;
        StageCount = 0;
        MinStageId = 0;
        MaxStageId = 0;
        Banner = string.Empty;
    }

    public static EventInfo GetDefaultEventInfo()
    {
        if (@default != null)
        {
            return @default;
        }

        // Picks the lowest event id with a positive release state. With none, int.MaxValue is
        // looked up, and the result has a null DataEvent and zero stages.
        int minEventId = int.MaxValue;

        foreach (DataEvent ev in Common.masterData.EventList)
        {
            if (ev.releaseState > 0 && ev.eventId < minEventId)
            {
                minEventId = ev.eventId;
            }
        }

        return GetEventInfo(minEventId);
    }

    public static EventInfo GetEventInfo(int eventId)
    {
        EventInfo info = list.Find(s => { return s.EventId == eventId; });

        if (info == null)
        {
            info = gatherInfo(eventId);
        }

        // Any lookup replaces the default, so a later GetDefaultEventInfo returns the last event
        // looked up.
        @default = info;
        return info;
    }

    private static EventInfo gatherInfo(int eventId)
    {
        EventInfo info = new EventInfo(eventId);

        info.DataEvent = Common.masterData.EventList.Find(s => { return s.eventId == eventId; });

        List<DataStage> stages = new List<DataStage>();
        stages.AddRange(Common.masterData.EventStageList.FindAll(s => { return s.eventId == info.EventId; }));
        // Sorting by id lets the first and last entries give the range. For example, ids 103, 101,
        // 102 give MinStageId 101, MaxStageId 103 and StageCount 3.
        stages.Sort((ds1, ds2) => { return ds1.id - ds2.id; });

        info.StageCount = stages.Count;
        info.MinStageId = stages.Count > 0 ? stages[0].id : 0;
        info.MaxStageId = stages.Count > 0 ? stages[info.StageCount - 1].id : 0;

        StringBuilder sb = new StringBuilder();
        sb.Append("http://res.game-assets.example/img/");
        sb.Append("event");
        // The event id is padded to four digits, e.g. 7 becomes 0007.
        sb.Append(info.EventId.ToString("D4"));
        sb.Append("_Android");
        sb.Append(".png");
        info.Banner = sb.ToString();
        list.Add(info);

        return info;
    }

    /// <summary>
    /// Converts to a 1-based position from MinStageId. With MinStageId 101, stage 103 is map index
    /// 3; MapIdxToStageId is the inverse.
    /// </summary>
    public int StageIdToMapIdx(int stageId)
    {
        return stageId - MinStageId + 1;
    }

    public int MapIdxToStageId(int mapIdx)
    {
        return mapIdx + MinStageId - 1;
    }

    public IEnumerator CheckAvailable(System.Action<bool> okay)
    {
        bool open = false;
        int id = Common.instance.gameAPI.GetReleaseEventData(EventId, o => { open = o; });

        while (Common.instance.gameAPI.IsLoading)
        {
            yield return null;
        }

        // Reports true only when the call succeeded and the server said the event is open.
        okay(Common.instance.gameAPI.PopResultCode(id) == GameAPIResult.ResultCode.OK && open);
    }

    public int EventId { get; private set; }
    public DataEvent DataEvent;
    public int StageCount;
    public int MinStageId;
    public int MaxStageId;
    public string Banner;

    private static List<EventInfo> list = new List<EventInfo>();
    private static EventInfo @default = null;
}
