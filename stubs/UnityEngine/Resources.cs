// Stand-in for UnityEngine.Resources and the blank assets it hands out (Texture, Sprite, Material, AudioClip, TextAsset, AssetBundle, ScriptableObject).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>(StringComparer.OrdinalIgnoreCase);
		internal static readonly Dictionary<string, string[]> inactiveChildren = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
		internal static readonly Dictionary<string, string[]> sheets = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Sprite[]> sheetCache = new Dictionary<string, Sprite[]>(StringComparer.OrdinalIgnoreCase);
		internal static void ClearCache() { cache.Clear(); sheetCache.Clear(); }

		static string Leaf(string path) => path.Substring(path.LastIndexOf('/') + 1);

		// 型なし Load: テキストファイル, 登録済みプレハブの順, なければ null
		public static Object Load(string path) =>
			FindText(path) != null ? Load(path, typeof(TextAsset)) : prefabs.ContainsKey(path) ? Load(path, typeof(GameObject)) : null;
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			if (path == null) return null;
			if (typeof(Component).IsAssignableFrom(type)) return ((GameObject)Load(path, typeof(GameObject))).GetComponent(type);
			if (type == typeof(Object)) return Load(path);
			var key = type.Name + ":" + path;
			if (cache.TryGetValue(key, out var hit) && hit) return hit;
			Object asset;
			// An unregistered path still yields a blank prefab, unlike Unity, which returns null
			// when no asset exists at that path.
			if (type == typeof(GameObject)) asset = MakePrefab(path, prefabs.TryGetValue(path, out var ts) ? ts : new Type[0]);
			else if (type == typeof(TextAsset))
			{
				var file = FindText(path);
				if (file == null) return null;
				asset = new TextAsset(File.ReadAllBytes(file));
			}
			else if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
			else if (typeof(ScriptableObject).IsAssignableFrom(type)) return null;
			else asset = (Object)Activator.CreateInstance(type);
			asset.name = Leaf(path);
			return cache[key] = asset;
		}

		internal static GameObject MakePrefab(string path, Type[] components)
		{
			var g = new GameObject(Leaf(path), false) { placeholder = true };
			foreach (var t in components) g.AddComponent(t);
			if (inactiveChildren.TryGetValue(path, out var children))
				foreach (var c in children) g.transform.Find(c).gameObject.SetActive(false);
			return g;
		}

		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
		public static Object[] LoadAll(string path, Type type)
		{
			if (!type.IsAssignableFrom(typeof(Sprite)) || !sheets.TryGetValue(path, out var names)) return (Object[])Array.CreateInstance(type, 0);
			if (!sheetCache.TryGetValue(path, out var sprites))
			{
				var tex = Load<Texture2D>(path);
				sprites = sheetCache[path] = names.Select(n => new Sprite { name = n, texture = tex }).ToArray();
			}
			var result = (Object[])Array.CreateInstance(type, sprites.Length);
			Array.Copy(sprites, result, sprites.Length);
			return result;
		}

		/// <summary>
		/// Nothing is freed in this stub, unlike Unity, which unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

		static readonly string[] textExts = { ".txt", ".xml", ".json", ".bytes", ".csv" };
		// ResourcesFolder/path.(txt|xml|json|bytes|csv), 大文字小文字を区別しない
		static string FindText(string path)
		{
			var dir = EngineHost.ResourcesFolder;
			if (dir == null || !Directory.Exists(dir)) return null;
			var parts = path.Split('/');
			for (int i = 0; i < parts.Length - 1; i++)
			{
				dir = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
				if (dir == null) return null;
			}
			return Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase)
				&& textExts.Contains(Path.GetExtension(f).ToLowerInvariant()));
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Every operation reports itself done at once with full progress, unlike Unity's, which
		/// finish over later frames.
		/// </summary>
		public bool isDone => true;
		public float progress => 1f;
		public bool allowSceneActivation { get; set; } = true;
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() { data = new byte[0]; }
		internal TextAsset(byte[] data) { this.data = data; }
		public byte[] bytes => data;
		public string text => new System.Text.UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
		public override string ToString() => text;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; } = 2;
		public virtual int height { get; set; } = 2;
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		/// <summary>
		/// No image is decoded and the size is unchanged, unlike Unity, which decodes the data and
		/// resizes the texture.
		/// </summary>
		public bool LoadImage(byte[] data) => data != null && data.Length > 0;
		public void Apply() { }
		public void Resize(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		Rect r;
		public Texture2D texture { get; set; }
		public Rect rect { get => r.width > 0 ? r : new Rect(0, 0, texture?.width ?? 2, texture?.height ?? 2); set => r = value; }
		public Rect textureRect => rect;
		public Vector2 pivot => rect.size * 0.5f;
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0));
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
	}

	public class Shader : Object
	{
		/// <summary>
		/// A shader comes back for any name, unlike Unity, which returns null when no shader of
		/// that name exists.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Material() { }
		public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
		public Material(Material source) { shader = source.shader; props = new Dictionary<string, object>(source.props); name = source.name; }
		public Material(string contents) { }
		public Shader shader { get; set; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public int renderQueue { get; set; } = 3000;
		public void SetColor(string name, Color c) => props[name] = c;
		public Color GetColor(string name) => props.TryGetValue(name, out var v) && v is Color c ? c : Color.white;
		public void SetFloat(string name, float f) => props[name] = f;
		public float GetFloat(string name) => props.TryGetValue(name, out var v) && v is float f ? f : 0f;
		public void SetTexture(string name, Texture t) => props[name] = t;
		public Texture GetTexture(string name) => props.TryGetValue(name, out var v) ? v as Texture : null;
		/// <summary>
		/// Every property name counts as present, unlike Unity, which checks the shader's
		/// properties.
		/// </summary>
		public bool HasProperty(string name) => true;
		internal override Object CloneAsset() => new Material(this);
	}

	public class AudioClip : Object
	{
		public float length => 1f;
	}

	public class Font : Object { }
	public class Mesh : Object { }

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var o = (ScriptableObject)Activator.CreateInstance(type, true);
			o.name = "";
			Defaults.Apply(o);
			var awake = Engine.FindMethod(type, "Awake");
			if (awake != null) Engine.Call(o, awake, null);
			var enable = Engine.FindMethod(type, "OnEnable");
			if (enable != null) Engine.Call(o, enable, null);
			return o;
		}
	}

	// 中身の無いアセットバンドル: Load は空のアセットを返す
	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		public Object mainAsset => null;
		public Object Load(string name) => Load(name, typeof(GameObject));
		public Object Load(string name, Type type)
		{
			if (type == typeof(Object)) type = typeof(GameObject);
			var key = type.Name + ":" + name;
			if (loaded.TryGetValue(key, out var o) && o) return o;
			if (type == typeof(GameObject)) o = Resources.MakePrefab(name, new Type[0]);
			else if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
			else o = (Object)Activator.CreateInstance(type);
			o.name = name;
			return loaded[key] = o;
		}
		public T Load<T>(string name) where T : Object => Load(name, typeof(T)) as T;
		public Object[] LoadAll() => new Object[0];
		public Object[] LoadAll(Type type) => (Object[])Array.CreateInstance(type, 0);
		/// <summary>
		/// Nothing is ever contained and loads give blank objects, unlike Unity, which looks in the
		/// bundle's contents.
		/// </summary>
		public bool Contains(string name) => false;
		public void Unload(bool unloadAllLoadedObjects) { }
	}
}
