/*
 * Holds a value and calls every handler on the action event with the new value on each set,
 * including the set in the one-argument constructor. The changed event adds and removes handlers
 * on action. Dispose and the finalizer drop all handlers.
 */
using System;

/// <summary>
/// 値の変更を通知するクラスです。
/// </summary>
/// <typeparam name="T"></typeparam>
/// <remarks>
/// 値の変更を通知することはおろか、Get/Setさえしないクラスのフィールドは、
/// シリアライズ時に破壊されてしまいます。
/// </remarks>
[Serializable]
public class NotificationObject<T>
{
	
	public delegate void NotificationAction(T t);
	private T data;
	
	public NotificationObject(T t)
	{
		Value = t;
	}
	
	public NotificationObject() 
	{
		
	}
	
	public event NotificationAction action;
	
	public event NotificationAction changed
	{
		add
		{
			action += value;
		}
		remove
		{
			action -= value;
		}
	}
	
	~NotificationObject()
	{
		Dispose();
	}
	
	public T Value
	{
		get
		{
			return data;
		}
		set
		{
			// Handlers run even when the new value equals the old one.
			data = value;
			Notice();
		}
	}
	
	private void Notice()
	{
		if (action != null)
		{
			action(data);
		}
	}
	
	public void Dispose()
	{
		action = null;
	}
	
}
