/*
 * Holds the XML-mapped map layout types and a loader that deserializes one layout from a Resources
 * text asset under MapLayouts/Regular/ or MapLayouts/Event/.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

[Serializable]
[XmlRoot]
public class MapInfo {
	[XmlElement]
	public int StarOffset;
	[XmlElement("MutantMask")]
	public MutantMasak[] Masks;
	[XmlElement("PinInfo")]
	public PinInfo[] Pins;

	public MapInfo() {
		StarOffset = 0;
		Pins = new PinInfo[0];
	}
}

[Serializable]
public class MutantMasak {
	[XmlElement]
	public int ID;
	[XmlElement]
	public int X;
	[XmlElement]
	public int Y;
	[XmlElement]
	public int W;
	[XmlElement]
	public int H;
}

[Serializable]
public class PinInfo {
	[XmlElement]
	public int ID;
	[XmlElement]
	public int X;
	[XmlElement]
	public int Y;
	// For Whereabouts
	[XmlElement("WaArgs")]
	public int[] WhereaboutsArgs;

	public PinInfo() {
		ID = 0;
		X = 0;
		Y = 0;
	}

	public PinInfo(int id, int x, int y, int[] args) {
		ID = id;
		X = x;
		Y = y;
		WhereaboutsArgs = args;
	}

	public override string ToString() {
		return String.Format("ID: {0}, Pos: ({1}, {2})", ID, X, Y);
	}
}

public class MapSerializer {
	public static MapInfo Load(string key, bool isEvent = false) {
		XmlSerializer serializer = new XmlSerializer(typeof(MapInfo));

		string prefix = "MapLayouts/";
		if (isEvent) {
			prefix += "Event/" + key;
		} else {
			prefix += "Regular/" + key;
		}
		// Resources.Load returns null for a missing asset, which makes ta.bytes throw. The path is
		// the prefix plus the key, with no file extension.
		TextAsset ta = Resources.Load<TextAsset>(prefix);
		MemoryStream ms = new MemoryStream(ta.bytes);
		// as yields null if the root deserializes to some other type.
		MapInfo result = serializer.Deserialize(ms) as MapInfo;

		return result;
	}
}
