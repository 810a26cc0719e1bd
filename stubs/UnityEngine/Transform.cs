// Stand-in for UnityEngine.Transform: a plain TRS hierarchy; Find creates missing children as placeholders.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp = Vector3.zero, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		internal Transform() { }

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value.Norm; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

		Vector3 Local(Vector3 p) => lp + lr * Vector3.Scale(ls, p);
		Vector3 InvLocal(Vector3 p) { var q = Quaternion.Inverse(lr) * (p - lp); return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z)); }
		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public Vector3 TransformPoint(Vector3 p) { p = Local(p); return parentT == null ? p : parentT.TransformPoint(p); }
		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
		public Vector3 InverseTransformPoint(Vector3 p) => InvLocal(parentT == null ? p : parentT.InverseTransformPoint(p));
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
		public Vector3 TransformVector(Vector3 v) => TransformPoint(v) - TransformPoint(Vector3.zero);

		public Vector3 position
		{
			get => parentT == null ? lp : parentT.TransformPoint(lp);
			set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentT == null ? lr : parentT.rotation * lr;
			set => lr = parentT == null ? value.Norm : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
		public Vector3 right { get => rotation * Vector3.right; }
		public Vector3 up { get => rotation * Vector3.up; }
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

		public void Translate(Vector3 t) => Translate(t, Space.Self);
		public void Translate(Vector3 t, Space relativeTo) => position += relativeTo == Space.World ? t : TransformDirection(t);
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
		public void Translate(float x, float y, float z, Space relativeTo) => Translate(new Vector3(x, y, z), relativeTo);
		public void Translate(Vector3 t, Transform relativeTo) => position += relativeTo != null ? relativeTo.TransformDirection(t) : t;
		public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) lr = lr * q; else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
		public void Rotate(float x, float y, float z, Space relativeTo) => Rotate(new Vector3(x, y, z), relativeTo);
		public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) lr = lr * Quaternion.AngleAxis(angle, axis); else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) => rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);

		// --- hierarchy ---
		public Transform parent { get => parentT; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentT) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			Engine.ChangeActivity(go, () =>
			{
				parentT?.children.Remove(this);
				parentT = p;
				p?.children.Add(this);
			});
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				var s = p == null ? Vector3.one : p.lossyScale;
				ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z));
			}
		}
		public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
		public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }
		public void DetachChildren() { foreach (var c in children.ToArray()) c.parent = null; }
		public int GetSiblingIndex() => parentT == null ? Engine.objects.IndexOf(go) : parentT.children.IndexOf(this);
		/// <summary>
		/// On a root transform this stub does nothing, while Unity reorders root objects in the
		/// scene as well.
		/// </summary>
		public void SetSiblingIndex(int i) { if (parentT == null) return; parentT.children.Remove(this); parentT.children.Insert(System.Math.Min(System.Math.Max(i, 0), parentT.children.Count), this); }
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		// 見つからない子は空のプレースホルダとして作る (DESIGN §3 rule 6)
		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				if (part == "..") { t = t.parentT ?? t; continue; }
				Transform next = null;
				foreach (var c in t.children) if (c.go.name == part && !c.destroyed) { next = c; break; }
				// A name with no live child makes a new placeholder GameObject here, on the same
				// layer, and links it in, so Find never returns null in this stub, unlike Unity,
				// which returns null.
				if (next == null)
				{
					var g = new GameObject(part, t.go.inScene) { placeholder = true, layer = t.go.layer };
					next = g.tr;
					next.parentT = t;
					t.children.Add(next);
				}
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) => Find(name);
	}
}
