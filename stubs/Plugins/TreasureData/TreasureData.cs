// Stand-in for the TreasureData analytics SDK (outside SDK): keeps the events it is given; an upload sends nothing, it counts and clears them.
using System.Collections.Generic;

public static class TreasureData
{
	public class Event
	{
		public string table;
		public Dictionary<string, object> record;
	}

	public static readonly List<Event> events = new List<Event>();
	public static int uploadedCount;

	public static void AddEvent(string table, Dictionary<string, object> record)
	{
		Event e = new Event();
		e.table = table;
		e.record = record;
		events.Add(e);
	}

	public static void UpLoadEvents()
	{
		uploadedCount += events.Count;
		events.Clear();
	}
}
