// Stand-in for MiniJSON (outside library): hands JSON text to System.Text.Json; objects are Dictionary<string, object>, arrays List<object>, integers long, other numbers double.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace MiniJSON
{
	/// <summary>
	/// Converts between JSON text and plain values: Deserialize parses with JsonDocument and
	/// toObject maps each element, while Serialize feeds write, which recurses through dictionaries
	/// and lists into a Utf8JsonWriter.
	/// </summary>
	public static class Json
	{
		/// <summary>
		/// The value the JSON text holds, or null when the text is not JSON.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
				{
					return toObject(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object toObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = toObject(p.Value);
				return dict;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray()) list.Add(toObject(item));
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				if (e.TryGetInt64(out l)) return l;
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		/// <summary>
		/// JSON text of dictionaries, lists, strings, numbers, bools and null (anything else as its string).
		/// </summary>
		public static string Serialize(object obj)
		{
			using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms))
				{
					write(w, obj);
				}
				return System.Text.Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		static void write(Utf8JsonWriter w, object obj)
		{
			switch (obj)
			{
			case null: w.WriteNullValue(); break;
			case string s: w.WriteStringValue(s); break;
			case bool b: w.WriteBooleanValue(b); break;
			case char c: w.WriteStringValue(c.ToString()); break;
			case float f: w.WriteNumberValue(f); break;
			case double d: w.WriteNumberValue(d); break;
			case decimal m: w.WriteNumberValue(m); break;
			case ulong u: w.WriteNumberValue(u); break;
			// An enum is written as its number here, while MiniJSON writes the enum's name as a
			// string.
			case System.Enum en: w.WriteNumberValue(System.Convert.ToInt64(en)); break;
			case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case long _:
				w.WriteNumberValue(System.Convert.ToInt64(obj, CultureInfo.InvariantCulture)); break;
			case IDictionary dict:
				w.WriteStartObject();
				foreach (DictionaryEntry en in dict)
				{
					w.WritePropertyName(en.Key.ToString());
					write(w, en.Value);
				}
				w.WriteEndObject();
				break;
			case IEnumerable list:
				w.WriteStartArray();
				foreach (object item in list) write(w, item);
				w.WriteEndArray();
				break;
			default: w.WriteStringValue(obj.ToString()); break;
			}
		}
	}
}
