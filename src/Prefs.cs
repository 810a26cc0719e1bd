/*
 * Stores objects in Unity's PlayerPrefs as XML text. Save serializes the instance with
 * XmlSerializer to UTF-8 and writes the string under the given key, and Load reads that string
 * back and deserializes it. The two delete methods remove entries. Every write or delete calls
 * PlayerPrefs.Save, so each change is flushed at once.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class Prefs
{
    /// <summary>
    /// 保存
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="name"></param>
    /// <param name="instance"></param>
	public static void Save<T>(string name, T instance)
	{
		XmlSerializer xs = new XmlSerializer(typeof(T));

		using (MemoryStream ms = new MemoryStream())
		{
			xs.Serialize(ms, instance);
			PlayerPrefs.SetString(name, System.Text.Encoding.UTF8.GetString(ms.ToArray()));
		}
		PlayerPrefs.Save();
	}

    /// <summary>
    /// 読み込み
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="name"></param>
    /// <returns></returns>
	public static T Load<T>(string name)
	{
		// A missing key returns default(T) with no exception: null for reference types and zero
		// for value types.
		if (!PlayerPrefs.HasKey(name))
			return default(T);
		XmlSerializer xs = new XmlSerializer(typeof(T));
		using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(PlayerPrefs.GetString(name))))
		{
			XmlTextReader reader = new XmlTextReader(ms);
			// Clearing the resolver stops the reader from fetching any external entity or DTD that
			// the stored XML names.
			reader.XmlResolver = null;
			return (T)xs.Deserialize(reader);
		}
	}

    /// <summary>
    /// すべて削除
    /// </summary>
	public static void DeleteAll()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
	}

    /// <summary>
    /// キー名削除
    /// </summary>
	public static void DeleteKey(string name)
	{
		PlayerPrefs.DeleteKey(name);
		PlayerPrefs.Save();
	}
}
