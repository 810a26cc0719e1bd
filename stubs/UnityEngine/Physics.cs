// Stand-in for Unity's physics: box/sphere/capsule colliders (3D and 2D), rigidbodies, triggers, raycasts, OnMouse* from taps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial material { get; set; }
		public Rigidbody attachedRigidbody { get { for (var t = transform; t != null; t = t.parentT) { var r = t.go.GetComponents<Rigidbody>().FirstOrDefault(); if (r) return r; } return null; } }
		public Bounds bounds => Shape().Box;
		internal abstract Shape Shape();
		public bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			hit = default;
			if (!Shape().Hit(ray, out var d) || d > distance) return false;
			// hit.normal is left at zero in this stub, unlike Unity, which fills in the surface
			// normal at the hit point.
			hit = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
			return true;
		}
	}
	public class PhysicMaterial : Object { }

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Shape Shape() => global::UnityEngine.Shape.MakeBox(transform, center, size);
	}
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override Shape Shape() => global::UnityEngine.Shape.Sphere(transform, center, radius);
	}
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
		/// <summary>
		/// The capsule is handled as a world-aligned box spanning its radius and height, unlike
		/// Unity, which tests against a true capsule with rounded ends.
		/// </summary>
		internal override Shape Shape() { var s = Vector3.one * radius * 2; s[direction] = Math.Max(height, radius * 2); return global::UnityEngine.Shape.MakeBox(transform, center, s); }
	}
	/// <summary>
	/// A mesh collider acts as a plain box collider here, unlike Unity, which collides against the
	/// mesh's own triangles.
	/// </summary>
	public class MeshCollider : BoxCollider { }

	public abstract class Collider2D : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public Vector2 center { get => offset; set => offset = value; }
		public Bounds bounds => Shape().Box;
		internal abstract Shape Shape();
		public bool OverlapPoint(Vector2 p) => Shape().Contains2D(p);
	}
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override Shape Shape() => global::UnityEngine.Shape.MakeBox(transform, offset, new Vector3(size.x, size.y, 0));
	}
	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal override Shape Shape() => global::UnityEngine.Shape.Sphere(transform, offset, radius);
	}
	/// <summary>
	/// A polygon collider acts as a box collider here, unlike Unity, which uses the polygon's point
	/// paths.
	/// </summary>
	public class PolygonCollider2D : BoxCollider2D { }

	// 当たり形状: 世界座標の AABB か球
	internal struct Shape
	{
		public bool sphere;
		public Vector3 c;
		public float r;
		public Bounds Box;

		/// <summary>
		/// Rotated boxes become the world axis-aligned box around their eight corners, so hits and
		/// overlaps can occur outside the real box, unlike Unity, which tests the oriented box.
		/// </summary>
		public static Shape MakeBox(Transform t, Vector3 center, Vector3 size)
		{
			var b = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(t.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
			return new Shape { c = b.center, Box = b };
		}
		public static Shape Sphere(Transform t, Vector3 center, float radius)
		{
			var s = t.lossyScale;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			var c = t.TransformPoint(center);
			return new Shape { sphere = true, c = c, r = r, Box = new Bounds(c, Vector3.one * r * 2) };
		}

		static Vector3 Closest(Bounds b, Vector3 p) => Vector3.Min(Vector3.Max(p, b.min), b.max);

		public bool Overlaps(Shape o, bool flat)
		{
			Vector3 Flat(Vector3 v) => flat ? new Vector3(v.x, v.y, 0) : v;
			if (sphere && o.sphere) return (Flat(c) - Flat(o.c)).magnitude <= r + o.r;
			if (sphere) return (Flat(Closest(o.Box, c)) - Flat(c)).magnitude <= r;
			if (o.sphere) return o.Overlaps(this, flat);
			Bounds a = Box, b = o.Box;
			if (flat) { a.center = Flat(a.center); a.extents = Flat(a.extents); b.center = Flat(b.center); b.extents = Flat(b.extents); }
			return a.Intersects(b);
		}

		public bool Contains2D(Vector2 p) =>
			sphere ? ((Vector2)c - p).magnitude <= r : p.x >= Box.min.x && p.x <= Box.max.x && p.y >= Box.min.y && p.y <= Box.max.y;

		public bool Hit(Ray ray, out float dist)
		{
			dist = 0;
			Vector3 o = ray.origin, d = ray.direction;
			if (sphere)
			{
				var m = o - c;
				float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
				if (cc > 0 && b > 0) return false;
				float disc = b * b - cc;
				if (disc < 0) return false;
				dist = Math.Max(0, -b - (float)Math.Sqrt(disc));
				return true;
			}
			float tmin = 0, tmax = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float lo = Box.min[i], hi = Box.max[i];
				if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < lo || o[i] > hi) return false; continue; }
				float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				if (t1 > t2) (t1, t2) = (t2, t1);
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			dist = tmin;
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool detectCollisions { get; set; } = true;
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
		public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z), ForceMode.Force);
		public void AddForce(float x, float y, float z, ForceMode mode) => AddForce(new Vector3(x, y, z), mode);
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			velocity += mode switch
			{
				ForceMode.Impulse => force / mass,
				ForceMode.VelocityChange => force,
				ForceMode.Acceleration => force * Time.fixedDeltaTime,
				_ => force / mass * Time.fixedDeltaTime,
			};
		}
		/// <summary>
		/// The position changes at once, unlike Unity, which moves the body during the next physics
		/// step.
		/// </summary>
		public void MovePosition(Vector3 p) => transform.position = p;
		public void Sleep() { velocity = Vector3.zero; }
		public void WakeUp() { }
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float gravityScale { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public float mass { get; set; } = 1f;
		public void AddForce(Vector2 force) { if (!isKinematic) velocity += force / mass * Time.fixedDeltaTime; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		/// <summary>
		/// This is always the collider's own transform, unlike Unity, which gives the attached
		/// rigidbody's transform when there is one.
		/// </summary>
		public Transform transform => collider?.transform;
		public Rigidbody rigidbody => collider?.attachedRigidbody;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Transform transform => collider?.transform;
		public Rigidbody2D rigidbody => collider?.GetComponent<Rigidbody2D>();
		public static implicit operator bool(RaycastHit2D h) => h.collider != null;
	}

	public struct LayerMask
	{
		int mask;
		public int value { get => mask; set => mask = value; }
		public static implicit operator int(LayerMask m) => m.mask;
		public static implicit operator LayerMask(int i) => new LayerMask { mask = i };
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5,
			["GUI"] = 8, ["Map"] = 9, ["GuiOnTop"] = 10, ["Stage"] = 11,
		};
		public static int NameToLayer(string layerName) => layerName != null && layers.TryGetValue(layerName, out var l) ? l : -1;
		public static string LayerToName(int layer) => layers.FirstOrDefault(kv => kv.Value == layer).Key ?? "";
		public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = -1;
		public const int IgnoreRaycastLayer = 1 << 2;
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

		internal static IEnumerable<Collider> Colliders() =>
			Engine.objects.ToArray().Where(g => g.Live).SelectMany(g => g.comps.OfType<Collider>()).Where(c => c.enabled && !c.destroyed);

		public static RaycastHit[] RaycastAll(Ray ray) => RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers);
		public static RaycastHit[] RaycastAll(Ray ray, float distance) => RaycastAll(ray, distance, DefaultRaycastLayers);
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (var c in Colliders())
				if ((layerMask & 1 << c.go.layer) != 0 && c.Raycast(ray, out var h, distance)) hits.Add(h);
			// Hits come back sorted nearest first, unlike Unity, whose RaycastAll gives no
			// particular order.
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => RaycastAll(new Ray(origin, direction), distance, layerMask);
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var all = RaycastAll(ray, distance, layerMask);
			hit = all.FirstOrDefault();
			return all.Length > 0;
		}
		public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => RaycastAll(ray, distance, layerMask).Length > 0;
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(new Ray(origin, direction), out hit, distance, layerMask);
		public static Collider[] OverlapSphere(Vector3 position, float radius) => OverlapSphere(position, radius, AllLayers);
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			var probe = new Shape { sphere = true, c = position, r = radius, Box = new Bounds(position, Vector3.one * radius * 2) };
			return Colliders().Where(c => (layerMask & 1 << c.go.layer) != 0 && c.Shape().Overlaps(probe, false)).ToArray();
		}

		// --- フレームごとの処理 (EngineHost.Frame から) ---
		static HashSet<(Component, Component)> touching = new HashSet<(Component, Component)>();
		static Component mouseTarget;

		internal static void Reset() { touching.Clear(); mouseTarget = null; }

		/// <summary>
		/// Bodies move by velocity and gravity only, with no collision response, drag or rotation,
		/// and no OnCollision messages are ever sent, unlike Unity.
		/// </summary>
		internal static void Step(float dt)
		{
			foreach (var rb in Engine.objects.ToArray().Where(g => g.Live).SelectMany(g => g.comps.OfType<Rigidbody>()).ToArray())
			{
				if (rb.isKinematic || rb.destroyed) continue;
				if (rb.useGravity) rb.velocity += gravity * dt;
				rb.transform.position += rb.velocity * dt;
			}
			foreach (var rb in Engine.objects.ToArray().Where(g => g.Live).SelectMany(g => g.comps.OfType<Rigidbody2D>()).ToArray())
			{
				if (rb.isKinematic || rb.destroyed) continue;
				rb.velocity += (Vector2)gravity * rb.gravityScale * dt;
				rb.transform.position += (Vector3)(rb.velocity * dt);
			}
			var now = new HashSet<(Component, Component)>();
			Pairs(Colliders().Select(c => ((Component)c, c.Shape(), c.isTrigger || c.attachedRigidbody != null)).ToArray(), false, now);
			Pairs(Engine.objects.ToArray().Where(g => g.Live).SelectMany(g => g.comps.OfType<Collider2D>()).Where(c => c.enabled && !c.destroyed)
				.Select(c => ((Component)c, c.Shape(), c.isTrigger || c.go.GetComponents<Rigidbody2D>().Length > 0)).ToArray(), true, now);
			foreach (var p in touching.Where(p => !now.Contains(p)).ToArray())
				if (p.Item1 && p.Item2 && p.Item1.go.Live && p.Item2.go.Live) Notify(p, "Exit");
			foreach (var p in now) Notify(p, touching.Contains(p) ? "Stay" : "Enter");
			touching = now;
		}

		// 重なっている組のうち, どちらかがトリガーか Rigidbody 付きのもの
		static void Pairs((Component c, Shape s, bool active)[] cs, bool flat, HashSet<(Component, Component)> into)
		{
			for (int i = 0; i < cs.Length; i++)
				for (int j = i + 1; j < cs.Length; j++)
				{
					var (a, b) = (cs[i], cs[j]);
					// Overlapping non-trigger colliders with a rigidbody also get OnTrigger
					// messages here, unlike Unity, which sends those only when one side is a
					// trigger.
					if ((!a.active && !b.active) || a.c.go == b.c.go) continue;
					if (a.s.Overlaps(b.s, flat)) into.Add(a.c.id < b.c.id ? (a.c, b.c) : (b.c, a.c));
				}
		}

		static void Notify((Component a, Component b) p, string what)
		{
			string name = "OnTrigger" + what + (p.a is Collider2D ? "2D" : "");
			if (p.a && p.b) Message(p.a.go, name, p.b);
			if (p.a && p.b) Message(p.b.go, name, p.a);
		}

		// 物理のメッセージは無効化されたスクリプトにも届く
		static void Message(GameObject g, string name, object arg)
		{
			if (!g.Live) return;
			foreach (var c in g.comps.ToArray())
				if (!c.destroyed && c is MonoBehaviour && Engine.FindMethod(c.GetType(), name, arg) is var m && m != null) Engine.Call(c, m, arg);
		}

		// マウス (タップ): 押した時に当たったコライダへ OnMouseDown, 離した時に OnMouseUp (同じ物の上なら OnMouseUpAsButton も)
		internal static void MouseEvents()
		{
			// Only OnMouseDown, OnMouseUp and OnMouseUpAsButton are sent, unlike Unity, which also
			// sends OnMouseEnter, OnMouseOver, OnMouseExit and OnMouseDrag.
			if (Input.GetMouseButtonDown(0))
			{
				mouseTarget = Pick(Input.mousePosition);
				if (mouseTarget) Message(mouseTarget.go, "OnMouseDown", null);
			}
			else if (Input.GetMouseButtonUp(0) && mouseTarget)
			{
				var t = mouseTarget;
				mouseTarget = null;
				Message(t.go, "OnMouseUp", null);
				if (t && Pick(Input.mousePosition) == t) Message(t.go, "OnMouseUpAsButton", null);
			}
		}

		static Component Pick(Vector3 screen)
		{
			var main = Camera.main;
			var cams = Camera.allCameras.OrderByDescending(c => c.depth).ToList();
			if (main) { cams.Remove(main); cams.Insert(0, main); }
			foreach (var cam in cams)
			{
				var ray = cam.ScreenPointToRay(screen);
				var hit3 = RaycastAll(ray, Mathf.Infinity, cam.cullingMask & DefaultRaycastLayers).FirstOrDefault();
				var hit2 = Physics2D.GetRayIntersectionAll(ray, Mathf.Infinity, cam.cullingMask & DefaultRaycastLayers).FirstOrDefault();
				if (hit3.collider != null && (hit2.collider == null || hit3.distance <= hit2.distance)) return hit3.collider;
				if (hit2.collider != null) return hit2.collider;
			}
			return null;
		}
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = Physics.DefaultRaycastLayers;
		public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

		// 2D コライダは z = transform.position.z の薄い板として光線と交わる
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray) => GetRayIntersectionAll(ray, Mathf.Infinity, DefaultRaycastLayers);
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance) => GetRayIntersectionAll(ray, distance, DefaultRaycastLayers);
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance, int layerMask)
		{
			var hits = new List<RaycastHit2D>();
			foreach (var g in Engine.objects.ToArray().Where(g => g.Live && (layerMask & 1 << g.layer) != 0))
				foreach (var c in g.comps.OfType<Collider2D>())
				{
					if (!c.enabled || c.destroyed || Math.Abs(ray.direction.z) < 1e-8f) continue;
					float d = (c.transform.position.z - ray.origin.z) / ray.direction.z;
					if (d < 0 || d > distance) continue;
					var p = ray.GetPoint(d);
					if (c.Shape().Contains2D(p)) hits.Add(new RaycastHit2D { collider = c, point = p, distance = d });
				}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit2D GetRayIntersection(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => GetRayIntersectionAll(ray, distance, layerMask).FirstOrDefault();
		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) =>
			Engine.objects.ToArray().Where(g => g.Live && (layerMask & 1 << g.layer) != 0).SelectMany(g => g.comps.OfType<Collider2D>()).FirstOrDefault(c => c.enabled && !c.destroyed && c.OverlapPoint(point));
	}
}
