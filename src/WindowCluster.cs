/*
 * Base for window groups kept as one instance per concrete type in a static map. Get<T> returns
 * the mapped instance, or opens one through SubjectiveSpawn.Open<T> and records it. Destroy<T>,
 * register and unregister keep the map current. Helpers wire a button to hide one Window and show
 * another, push and pop GUI event-layer ids, and destroy the cluster once a window has finished
 * hiding.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Subjective系ウインドウ・クラスタの抽象クラス
/// </summary>
public abstract class WindowCluster : SubjectiveSpawn, IWindowContainer
{
	private static Dictionary<Type, WindowCluster> instanceMap = new Dictionary<Type, WindowCluster>();
	protected Stack<int> eventLayerStackIdStack;

	public WindowCluster()
		: base()
	{
		this.eventLayerStackIdStack = new Stack<int>();
	}

	/// <summary>
	/// インスタンスを取得．
	/// ただし，インスタンスは存在しない場合生成される．
	/// </summary>
	public static T Get<T>() where T : WindowCluster
	{
		Type spawnType = typeof(T);

		WindowCluster wc = null;
		bool b = instanceMap.TryGetValue(spawnType, out wc);
		// A null entry, left by Destroy or unregister, counts as absent and triggers a new Open.
		if (b && wc != null)
		{
			return wc as T;
		}

		T t = (T)SubjectiveSpawn.Open<T>();
		instanceMap[spawnType] = t;
		return t;
	}

	public static void Destroy<T>(T inst) where T : WindowCluster
	{
		if (inst == null) { return; }

		Type spawnType = typeof(T);
		// Nulling the entry for T makes the next Get<T> open a fresh instance.
		instanceMap[spawnType] = null;

		UnityEngine.Object.Destroy(inst.gameObject);
	}

	// 派生クラスの Destroy(gameObject) は Object.Destroy を指す
	public static new void Destroy(UnityEngine.Object obj)
	{
		UnityEngine.Object.Destroy(obj);
	}

	protected void register()
	{
		Type spawnType = this.GetType();
		instanceMap[spawnType] = this;
	}

	protected void unregister()
	{
		Type spawnType = this.GetType();
		instanceMap[spawnType] = null;
	}

	/// <summary>
	/// ウインドウ切替アクションを追加．
	/// トリガーとなるボタンとそのボタンで可視/不可視の切り替えを行うウインドウを指定する．
	/// </summary>
	protected void addWindowTransfer(UIButton trigger, Window hide, Window show)
	{
		trigger.onClick.Add(
			new EventDelegate(
				delegate()
				{
					hide.Hide();
					show.Show();
				}
			)
		);
	}

	/// <summary>
	/// ウインドウの表示に伴い，イベントレイヤを適用．
	/// </summary>
	protected void clenchLayer(Window child)
	{
		// Ids are pushed in order and releaseLayer pops the newest, so clench and release must
		// pair last-in first-out. Popping an empty stack throws InvalidOperationException.
		this.eventLayerStackIdStack.Push(
			GuiCameraLayerMaskManager.SetEventLayerMask(child.GameObject)
		);
	}

	/// <summary>
	/// ウインドウの終了に伴い，イベントレイヤを解除
	/// </summary>
	protected void releaseLayer()
	{
		GuiCameraLayerMaskManager.DrawOut(
			this.eventLayerStackIdStack.Pop()
		);
	}

	protected void destroyOnWindowClose(Window w)
	{
		// The handler is attached before Hide so it runs when the hide tween completes.
		w.WindowHideEvent += delegate(Window window)
		{
			UnityEngine.Object.Destroy(this.gameObject);
		};

		w.Hide();
	}
}
