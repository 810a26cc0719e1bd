// Stand-in for the NotificationCenter script (outside library): observers register for a name; a post calls each observer object's method of that name with a Notification.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotificationCenter : MonoBehaviour
{
	public class Notification
	{
		public Component sender;
		public string name;
		public Hashtable data;

		public Notification(Component sender, string name, Hashtable data)
		{
			this.sender = sender;
			this.name = name;
			this.data = data;
		}
	}

	class Observer
	{
		public Component observer;
		public object sender;
	}

	static NotificationCenter defaultCenter;

	// シーンと一緒に消える．次に使われたときに作り直す
	public static NotificationCenter DefaultCenter
	{
		get
		{
			if (defaultCenter == null)
			{
				defaultCenter = new GameObject("Default Notification Center").AddComponent<NotificationCenter>();
			}
			return defaultCenter;
		}
	}

	readonly Dictionary<string, List<Observer>> observers = new Dictionary<string, List<Observer>>();

	/// <summary>
	/// The observer's object gets the message 'name' for each post of it (only from sender, when one is given).
	/// </summary>
	public void AddObserver(Component observer, string name, object sender = null)
	{
		if (string.IsNullOrEmpty(name)) return;
		List<Observer> list;
		if (!observers.TryGetValue(name, out list)) observers[name] = list = new List<Observer>();
		if (list.Exists(o => o.observer == observer && o.sender == sender)) return;
		Observer entry = new Observer();
		entry.observer = observer;
		entry.sender = sender;
		list.Add(entry);
	}

	public void RemoveObserver(Component observer, string name)
	{
		List<Observer> list;
		if (observers.TryGetValue(name, out list)) list.RemoveAll(o => o.observer == observer);
	}

	/// <summary>
	/// Sends a Notification to the observers of the name; observers that were destroyed are dropped.
	/// </summary>
	public void PostNotification(Component sender, string name, Hashtable data = null)
	{
		List<Observer> list;
		if (string.IsNullOrEmpty(name) || !observers.TryGetValue(name, out list)) return;
		list.RemoveAll(o => o.observer == null);
		Notification notification = new Notification(sender, name, data);
		foreach (Observer o in list.ToArray())
		{
			if (o.observer == null) continue;
			if (o.sender != null && !ReferenceEquals(o.sender, sender)) continue;
			o.observer.SendMessage(name, notification, SendMessageOptions.DontRequireReceiver);
		}
	}
}
