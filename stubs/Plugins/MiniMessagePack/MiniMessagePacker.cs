// Stand-in for MiniMessagePack (outside library): hands MessagePack bytes to the MessagePack package; maps are Dictionary<string, object>, arrays List<object>, integers long, floats double.
using System;
using System.Collections;
using System.Collections.Generic;
using MessagePack;
using MessagePack.Resolvers;

namespace MiniMessagePack
{
	public class MiniMessagePacker
	{
		/// <summary>
		/// The value the bytes hold. Map entries whose key is not a string are left out.
		/// Bytes that are not MessagePack throw FormatException.
		/// </summary>
		public object Unpack(byte[] data)
		{
			try
			{
				return convert(MessagePackSerializer.Deserialize<object>(data, ContractlessStandardResolver.Options));
			}
			catch (MessagePackSerializationException e)
			{
				throw new FormatException(e.Message, e);
			}
		}

		public byte[] Pack(object value)
		{
			return MessagePackSerializer.Serialize<object>(value, ContractlessStandardResolver.Options);
		}

		static object convert(object v)
		{
			switch (v)
			{
			case null: return null;
			case string _: return v;
			case bool _: return v;
			case byte[] _: return v;
			case float f: return (double)f;
			case double _: return v;
			case ulong u: return u > long.MaxValue ? (object)(double)u : (long)u;
			case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case long _:
				return Convert.ToInt64(v);
			case IDictionary map:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (DictionaryEntry e in map)
				{
					string key = e.Key as string;
					if (key != null) dict[key] = convert(e.Value);
				}
				return dict;
			case IEnumerable items:
				List<object> list = new List<object>();
				foreach (object item in items) list.Add(convert(item));
				return list;
			default: return v;
			}
		}
	}
}
