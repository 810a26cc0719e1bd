// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Component forwards lookups and messages to its GameObject, Behaviour has Engine send
	/// OnEnable or OnDisable when enabled changes on a live object that has already had Awake, and
	/// MonoBehaviour hands coroutines and Invoke timers to Coroutines, with a named coroutine found
	/// and called by reflection.
	/// </summary>
	public abstract class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started, enableSent;

		internal override string GetName() => go != null ? go.name : base.GetName();
		internal override void SetName(string v) { if (go != null) go.name = v; else base.SetName(v); }

		public GameObject gameObject => go;
		public Transform transform => go?.tr;
		public string tag { get => go.tag; set => go.tag = value; }
		public bool CompareTag(string tag) => go.CompareTag(tag);

		public Component GetComponent(Type type) => go.GetComponent(type);
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(string type) => go.GetComponent(type);
		public Component[] GetComponents(Type type) => go.GetComponents(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public Component GetComponentInChildren(Type type) => go.GetComponentInChildren(type);
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

		public void SendMessage(string methodName) => go.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessageUpwards(methodName, value, options);
		public void BroadcastMessage(string methodName) => go.BroadcastMessage(methodName);
		public void BroadcastMessage(string methodName, object parameter) => go.BroadcastMessage(methodName, parameter);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => go.BroadcastMessage(methodName, options);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => go.BroadcastMessage(methodName, parameter, options);

		// Unity 4 shortcuts: plain lookups
		public Renderer renderer => go.renderer;
		public Collider collider => go.collider;
		public Collider2D collider2D => go.collider2D;
		public Rigidbody rigidbody => go.rigidbody;
		public Rigidbody2D rigidbody2D => go.rigidbody2D;
		public Camera camera => go.camera;
		public AudioSource audio => go.audio;
		public Animation animation => go.animation;
		public ParticleSystem particleSystem => go.particleSystem;
	}

	public abstract class Behaviour : Component
	{
		internal bool enabledValue = true;
		public bool enabled
		{
			get => enabledValue;
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (go == null || !go.Live || !awoken) return;
				if (value) Engine.Wake(this); else Engine.Sleep(this);
			}
		}
		public bool isActiveAndEnabled => enabledValue && go != null && go.activeInHierarchy;
	}

	public abstract class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
		public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Engine.FindMethod(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var r = Engine.Call(this, m, value) as IEnumerator;
			return r == null ? null : Coroutines.Start(this, r, methodName);
		}
		public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => c.routine == routine);
		public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, c => c == routine);
		public void StopCoroutine(string methodName) => Coroutines.Stop(this, c => c.methodName == methodName);
		public void StopAllCoroutines() => Coroutines.Stop(this, c => true);

		public void Invoke(string methodName, float time) => Coroutines.Invoke(this, methodName, time, -1);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Coroutines.Invoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => Coroutines.CancelInvoke(this, null);
		public void CancelInvoke(string methodName) => Coroutines.CancelInvoke(this, methodName);
		public bool IsInvoking(string methodName) => Coroutines.IsInvoking(this, methodName);

		public static void print(object message) => Debug.Log(message);
	}
}
