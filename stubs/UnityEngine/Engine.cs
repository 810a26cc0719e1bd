// Stand-in for the Unity player's core: object registry, life cycle, messages, destroy, instantiate, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Keeps every GameObject in one list and drives the life cycle: Awake and OnEnable are held
	/// back while deferDepth is above zero, as during a scene build, and sent afterwards; destroys
	/// wait in queues until FlushDestroys; Instantiate deep-copies an object tree and remaps
	/// references into the copy; and a scene load destroys the root objects not marked dontDestroy,
	/// then runs the scene's registered action.
	/// </summary>
	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static int deferDepth;
		internal static bool inFrame;
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
		internal static readonly List<string> sceneOrder = new List<string>();
		internal static string pendingLevel;
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<(float due, Object obj)> timedDestroy = new List<(float, Object)>();

		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static List<GameObject> Subtree(GameObject g)
		{
			var list = new List<GameObject>();
			void Walk(Transform t) { list.Add(t.go); foreach (var c in t.children.ToArray()) Walk(c); }
			Walk(g.tr);
			return list;
		}

		internal static IEnumerable<Component> LiveComponents(Type type) =>
			objects.ToArray().Where(g => g.Live).SelectMany(g => g.comps.ToArray()).Where(c => !c.destroyed && type.IsInstanceOfType(c));

		internal static Component NewComponent(Type type, GameObject go)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			return c;
		}

		static readonly Dictionary<string, Type> typeByName = new Dictionary<string, Type>();
		internal static Type ComponentTypeByName(string name)
		{
			if (!typeByName.TryGetValue(name, out var t))
			{
				t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
					.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
				typeByName[name] = t;
			}
			return t;
		}

		// --- messages: found by name on the most-derived type, any visibility, 0 or 1 parameter ---
		static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, object arg = null)
		{
			var key = (type, name, arg?.GetType());
			if (methods.TryGetValue(key, out var found)) return found;
			for (var t = type; t != null && found == null; t = t.BaseType)
			{
				var ms = t.GetMethods(All).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
				found = ms.FirstOrDefault(m => m.GetParameters().Length == 1 && arg != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
					?? ms.FirstOrDefault(m => m.GetParameters().Length == 0)
					?? ms.FirstOrDefault(m => m.GetParameters().Length == 1);
			}
			return methods[key] = found;
		}

		internal static object Call(object target, MethodInfo m, object arg)
		{
			var ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				var pt = ps[0].ParameterType;
				args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		internal static object Message(Component c, string name, object arg = null)
		{
			var m = FindMethod(c.GetType(), name, arg);
			return m == null ? null : Call(c, m, arg);
		}

		internal static void Send(IEnumerable<GameObject> gos, string name, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (var g in gos.ToArray())
			{
				if (g.destroyed || !g.activeInHierarchy) continue;
				foreach (var c in g.comps.ToArray())
				{
					if (c.destroyed) continue;
					var m = FindMethod(c.GetType(), name, value);
					if (m == null) continue;
					any = true;
					if (Call(c, m, value) is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
				}
			}
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// --- life cycle ---
		internal static void Wake(Component c)
		{
			if (deferDepth > 0 || c.destroyed || !c.go.Live) return;
			if (!c.awoken)
			{
				c.awoken = true;
				Message(c, "Awake");
				if (c.destroyed || !c.go.Live) return;
			}
			if (!c.enableSent && (!(c is Behaviour b) || b.enabledValue))
			{
				c.enableSent = true;
				Message(c, "OnEnable");
			}
		}

		internal static void Sleep(Component c)
		{
			if (!c.enableSent) return;
			c.enableSent = false;
			Message(c, "OnDisable");
		}

		internal static void WakeAll()
		{
			foreach (var g in objects.ToArray())
				if (g.Live) foreach (var c in g.comps.ToArray()) Wake(c);
		}

		// 階層のアクティブ状態を変える: 変わった物に Awake/OnEnable か OnDisable (コルーチンは止まる)
		internal static void ChangeActivity(GameObject top, Action change)
		{
			var nodes = Subtree(top);
			var was = nodes.Select(g => g.Live).ToArray();
			change();
			for (int i = 0; i < nodes.Count; i++)
			{
				var g = nodes[i];
				if (g.Live == was[i]) continue;
				foreach (var c in g.comps.ToArray())
				{
					if (was[i]) { Sleep(c); if (c is MonoBehaviour mb) Coroutines.Stop(mb, x => true); }
					else if (g.Live) Wake(c);
				}
			}
		}

		// --- destroy ---
		internal static void QueueDestroy(Object obj, float t)
		{
			if (t > 0) timedDestroy.Add((Time.time + t, obj));
			else if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
		}

		internal static void FlushDestroys()
		{
			var due = destroyQueue.ToList();
			destroyQueue.Clear();
			foreach (var d in timedDestroy.Where(d => d.due <= Time.time).ToList()) { timedDestroy.Remove(d); due.Add(d.obj); }
			foreach (var o in due) if (!Object.Dead(o)) DestroyNow(o);
			objects.RemoveAll(g => g.destroyed);
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			// A Transform given here destroys its whole GameObject, whereas Unity refuses to
			// destroy a Transform and only logs an error.
			if (o is Transform tr) o = tr.go;
			if (o is GameObject g)
			{
				var nodes = Subtree(g);
				foreach (var n in nodes)
					foreach (var c in n.comps.ToArray()) { Sleep(c); if (c is MonoBehaviour mb) Coroutines.Stop(mb, x => true); }
				foreach (var n in nodes)
					foreach (var c in n.comps.ToArray()) if (c.awoken && !c.destroyed) { c.destroyed = true; Message(c, "OnDestroy"); }
				foreach (var n in nodes) { n.destroyed = true; foreach (var c in n.comps) c.destroyed = true; }
				g.tr.parentT?.children.Remove(g.tr);
			}
			else if (o is Component c)
			{
				Sleep(c);
				if (c is MonoBehaviour mb) Coroutines.Stop(mb, x => true);
				c.destroyed = true;
				if (c.awoken) Message(c, "OnDestroy");
				c.go.comps.Remove(c);
			}
			else o.destroyed = true;
		}

		// アプリの終了中: OnDestroy からのシーン読み込み (Common.instance の作り直しなど) はしない
		static bool clearing;

		internal static void ClearAll()
		{
			clearing = true;
			try { foreach (var g in objects.ToArray()) if (!g.destroyed && g.tr.parentT == null) DestroyNow(g); }
			finally { clearing = false; }
			objects.Clear();
			destroyQueue.Clear();
			timedDestroy.Clear();
			pendingLevel = null;
			loading = false;
			deferDepth = 0;
			inFrame = false;
		}

		// --- instantiate: deep copy of the object tree, references inside the tree remapped ---
		internal static Object Instantiate(Object original, Vector3? pos, Quaternion? rot)
		{
			if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? (original as Component)?.go;
			if (src == null) { var a = original.CloneAsset(); a.name = original.name + "(Clone)"; return a; }
			var map = new Dictionary<Object, Object>();
			var pairs = new List<(Component, Component)>();
			var copy = CloneTree(src, null, map, pairs);
			copy.name = src.name + "(Clone)";
			copy.tr.localPosition = pos ?? src.tr.position;
			copy.tr.localRotation = rot ?? src.tr.rotation;
			foreach (var (s, d) in pairs) { Fields.Copy(s, d, map); Defaults.Apply(d); }
			if (deferDepth == 0)
				foreach (var g in Subtree(copy)) if (g.Live) foreach (var c in g.comps.ToArray()) Wake(c);
			return map[original];
		}

		static GameObject CloneTree(GameObject s, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(s.name, true) { selfActive = s.selfActive, tag = s.tag, layer = s.layer, placeholder = s.placeholder };
			if (s.heldTypes != null) g.heldTypes = new HashSet<Type>(s.heldTypes);
			map[s] = g;
			map[s.tr] = g.tr;
			g.tr.localPosition = s.tr.localPosition;
			g.tr.localRotation = s.tr.localRotation;
			g.tr.localScale = s.tr.localScale;
			if (parent != null) { g.tr.parentT = parent; parent.children.Add(g.tr); }
			foreach (var c in s.comps)
			{
				if (c is Transform || c.destroyed) continue;
				var n = NewComponent(c.GetType(), g);
				if (c is Behaviour b) ((Behaviour)n).enabledValue = b.enabledValue;
				g.comps.Add(n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (var ch in s.tr.children) if (!ch.destroyed) CloneTree(ch.go, g.tr, map, pairs);
			return g;
		}

		// --- scenes ---
		internal static void CheckScene(string name)
		{
			// Unlike Unity, which only logs this error, an unknown or null scene name also throws
			// ArgumentException here.
			if (name != null && scenes.ContainsKey(name)) return;
			var msg = "Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.";
			Debug.LogError(msg);
			throw new ArgumentException(msg);
		}

		static bool loading;
		// Unity と同じくフレームの終わりに読み込む. フレーム外 (ホスト) からの呼び出しはすぐ読み込む
		internal static void LoadLevel(string name)
		{
			CheckScene(name);
			pendingLevel = name;
			if (!inFrame && !loading) ApplyPendingLevel();
		}

		internal static void ApplyPendingLevel()
		{
			while (pendingLevel != null)
			{
				var level = pendingLevel;
				pendingLevel = null;
				DoLoad(level);
			}
		}

		internal static void DoLoad(string name)
		{
			CheckScene(name);
			loading = true;
			try { Load(name); }
			finally { loading = false; }
		}

		static void Load(string name)
		{
			foreach (var g in objects.ToArray())
				if (!g.destroyed && g.tr.parentT == null && !g.dontDestroy) DestroyNow(g);
			objects.RemoveAll(g => g.destroyed);
			Application.loadedLevelName = sceneOrder.First(s => string.Equals(s, name, StringComparison.OrdinalIgnoreCase));
			Application.loadedLevel = sceneOrder.IndexOf(Application.loadedLevelName);
			Time.levelLoadTime = Time.time;
			Build(name);
		}

		internal static void Build(string name)
		{
			CheckScene(name);
			if (clearing) return;
			deferDepth++;
			try { scenes[name](); }
			finally { deferDepth--; }
			if (deferDepth == 0) WakeAll();
		}
	}

	// Unity のシリアライズ既定値: null の配列/List は空, string は "", [Serializable] クラスは new
	internal static class Defaults
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		internal static bool Serialized(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

		static FieldInfo[] FieldsOf(Type type)
		{
			if (cache.TryGetValue(type, out var fs)) return fs;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
				list.AddRange(t.GetFields(All).Where(f => Serialized(f) && Defaultable(f.FieldType)));
			return cache[type] = list.ToArray();
		}

		static bool Defaultable(Type t) =>
			t == typeof(string) || (t.IsArray && t.GetArrayRank() == 1) || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			|| (t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
				&& t.Namespace?.StartsWith("System") != true && t.GetConstructor(Type.EmptyTypes) != null);

		internal static void Apply(object o, int depth = 0)
		{
			if (o == null || depth > 6) return;
			foreach (var f in FieldsOf(o.GetType()))
			{
				if (f.GetValue(o) != null) continue;
				var t = f.FieldType;
				if (t == typeof(string)) f.SetValue(o, "");
				else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
				else if (t != o.GetType()) { var v = Activator.CreateInstance(t); Apply(v, depth + 1); f.SetValue(o, v); }
			}
		}
	}

	// Instantiate のフィールド複製: シリアライズされる値 (public / [SerializeField] / 自動プロパティ) とエンジン側の状態
	internal static class Fields
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static FieldInfo[] FieldsOf(Type type)
		{
			if (cache.TryGetValue(type, out var fs)) return fs;
			var list = new List<FieldInfo>();
			for (var t = type; t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				list.AddRange(t.GetFields(All).Where(f => !f.IsStatic && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
					&& (t.Assembly == typeof(Object).Assembly || ((Defaults.Serialized(f) || f.Name.EndsWith("k__BackingField")) && Storable(f.FieldType)))));
			return cache[type] = list.ToArray();
		}

		// Unity がシリアライズする型だけ (Dictionary などは複製せず, コンストラクタの値のまま)
		static bool Storable(Type t) =>
			t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| (t.IsArray && t.GetArrayRank() == 1 && Storable(t.GetElementType()))
			|| (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Storable(t.GetGenericArguments()[0]))
			|| (t.IsClass && t.IsSerializable && t.Namespace?.StartsWith("System") != true && !typeof(Delegate).IsAssignableFrom(t));

		internal static void Copy(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (var f in FieldsOf(src.GetType())) f.SetValue(dst, Clone(f.GetValue(src), map, 0));
		}

		static object Clone(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: return v;
				case Array a when a.Rank == 1:
					var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(Clone(a.GetValue(i), map, depth), i);
					return na;
			}
			var t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) nl.Add(Clone(e, map, depth));
				return nl;
			}
			if (t.IsClass && t.IsSerializable && depth < 6 && t.Namespace?.StartsWith("System") != true && !typeof(Delegate).IsAssignableFrom(t))
			{
				// Every instance field of a nested [Serializable] object is carried over, private
				// unserialized ones too, and a field such as a Dictionary ends up shared with the
				// original; Unity copies only serialized fields and leaves the rest at their
				// constructor values.
				var c = memberwiseClone.Invoke(v, null);
				for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (var f in bt.GetFields(All)) if (!f.IsStatic) f.SetValue(c, Clone(f.GetValue(v), map, depth + 1));
				return c;
			}
			return v;
		}
	}
}
