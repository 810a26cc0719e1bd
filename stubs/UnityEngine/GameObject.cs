// Stand-in for UnityEngine.GameObject: components, activity, tags/layers, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal Transform tr;
		internal bool selfActive = true;
		internal bool inScene;      // false: prefab (Resources) の外部オブジェクト
		internal bool placeholder;  // Transform.Find が作った空の子 / プレハブ: GetComponent<T> が T を足す
		internal HashSet<Type> heldTypes;  // プレースホルダが持ったことのある型 (AddComponent が記す): 作り足すのは一度だけ，ゲームが足して消したものは作り足さない
		internal bool dontDestroy;
		string tagValue = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			this.inScene = inScene;
			tr = new Transform { go = this };
			comps.Add(tr);
			if (inScene) Engine.objects.Add(this);
		}

		public GameObject gameObject => this;
		public Transform transform => tr;
		/// <summary>
		/// Any string is stored as the tag here, and null or empty becomes "Untagged". Unity
		/// instead throws for a tag that is not defined in its tag manager.
		/// </summary>
		public string tag { get => tagValue; set => tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		/// <summary>
		/// Any int is stored as the layer in this stub. Unity only accepts layers 0 to 31 and logs
		/// an error for others.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// This stub only compares the strings. Unity also reports an error when the tag is not
		/// defined.
		/// </summary>
		public bool CompareTag(string t) => tagValue == t;
		public bool activeSelf => selfActive;
		public bool activeInHierarchy => selfActive && (tr.parentT == null || tr.parentT.go.activeInHierarchy);
		public bool active { get => activeInHierarchy; set => SetActive(value); }
		internal bool Live => !destroyed && inScene && activeInHierarchy;

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			Engine.ChangeActivity(this, () => selfActive = value);
		}

		// --- components ---
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
			{
				Debug.LogError("AddComponent: cannot add " + type);
				return null;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (rt != null && ExistingComponent(rt) == null && !rt.IsAbstract) AddComponent(rt);
			var c = Engine.NewComponent(type, this);
			Defaults.Apply(c);
			comps.Add(c);
			if (placeholder) (heldTypes ??= new HashSet<Type>()).Add(type);
			if (Live) Engine.Wake(c);
			return c;
		}

		Component ExistingComponent(Type type)
		{
			foreach (var c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		/// <summary>
		/// On a placeholder object, a missing concrete component type is created and returned, at
		/// most once per type. Unity's GetComponent never adds a component; it returns null.
		/// </summary>
		public Component GetComponent(Type type)
		{
			var c = ExistingComponent(type);
			if (c == null && placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters)
			{
				if (heldTypes == null || !heldTypes.Contains(type)) c = AddComponent(type);
			}
			return c;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(string type)
		{
			foreach (var c in comps) if (!c.destroyed && c.GetType().Name == type) return c;
			var t = placeholder ? Engine.ComponentTypeByName(type) : null;
			return t != null ? GetComponent(t) : null;
		}
		public Component[] GetComponents(Type type) => comps.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		public T[] GetComponents<T>() => comps.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();

		public Component GetComponentInChildren(Type type) => GetComponentsInChildren(type, false).FirstOrDefault();
		public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T));
		public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			foreach (var g in Engine.Subtree(this))
				if (includeInactive || g.activeInHierarchy) list.AddRange(g.comps.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		public T GetComponentInParent<T>()
		{
			for (var t = tr; t != null; t = t.parentT)
				if (t.go.activeInHierarchy) { var c = t.go.ExistingComponent(typeof(T)); if (c != null) return (T)(object)c; }
			return default;
		}

		// --- messages ---
		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.Send(new[] { this }, methodName, value, options);
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			var list = new List<GameObject>();
			for (var t = tr; t != null; t = t.parentT) list.Add(t.go);
			Engine.Send(list, methodName, value, options);
		}
		public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
		public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => Engine.Send(Engine.Subtree(this), methodName, parameter, options);

		// --- Unity 4 shortcuts: plain lookups (never auto-added) ---
		T Lookup<T>() where T : Component => (T)ExistingComponent(typeof(T));
		public Renderer renderer => Lookup<Renderer>();
		public Collider collider => Lookup<Collider>();
		public Collider2D collider2D => Lookup<Collider2D>();
		public Rigidbody rigidbody => Lookup<Rigidbody>();
		public Rigidbody2D rigidbody2D => Lookup<Rigidbody2D>();
		public Camera camera => Lookup<Camera>();
		public AudioSource audio => Lookup<AudioSource>();
		public Animation animation => Lookup<Animation>();
		public ParticleSystem particleSystem => Lookup<ParticleSystem>();

		// --- finding ---
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			bool rooted = name.StartsWith("/");
			var parts = name.Trim('/').Split('/');
			foreach (var g in Engine.objects)
			{
				if (!g.Live || g.name != parts[parts.Length - 1]) continue;
				var t = g.tr;
				int i = parts.Length - 2;
				for (; i >= 0; i--)
				{
					t = t.parentT;
					if (t == null || t.go.name != parts[i]) break;
				}
				if (i < 0 && (!rooted || t.parentT == null)) return g;
			}
			return null;
		}
		/// <summary>
		/// An undefined tag just gives an empty array or null in these lookups. Unity throws for a
		/// tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.Live && g.tagValue == tag).ToArray();
		public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.Live && g.tagValue == tag);
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
	}
}
