// Stand-in for iTween (outside library): each tween is a component on its target that moves position, scale, rotation, colour or a value over game time, then sends its callback messages.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutExpo, easeInOutExpo }
	public enum LoopType { none, loop, pingPong }

	// "move", "scale", "rotate", "color", "fade", "value", "shake"
	public string type;
	// "to", "from", "position", "rotation", "scale"
	public string method;

	string tweenName;
	Hashtable args;
	float time = 1f;
	float delay;
	float speed;
	EaseType easeType = EaseType.easeOutExpo;
	LoopType loopType = LoopType.none;
	bool isLocal;
	bool prepared;
	bool started;
	bool stopped;
	bool reverse;
	float elapsed;
	Action<float> apply;

	// ---- launching ----

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { launch(target, args, "move", "to", "MoveTo"); }
	public static void MoveFrom(GameObject target, Hashtable args) { launch(target, args, "move", "from", "MoveFrom"); }
	public static void ScaleTo(GameObject target, Hashtable args) { launch(target, args, "scale", "to", "ScaleTo"); }
	public static void RotateFrom(GameObject target, Hashtable args) { launch(target, args, "rotate", "from", "RotateFrom"); }
	public static void FadeTo(GameObject target, Hashtable args) { launch(target, args, "fade", "to", "FadeTo"); }
	public static void FadeFrom(GameObject target, Hashtable args) { launch(target, args, "fade", "from", "FadeFrom"); }
	public static void ColorTo(GameObject target, Hashtable args) { launch(target, args, "color", "to", "ColorTo"); }
	public static void ColorTo(GameObject target, Color color, float time) { ColorTo(target, Hash("color", color, "time", time)); }
	public static void ValueTo(GameObject target, Hashtable args) { launch(target, args, "value", "to", "ValueTo"); }
	public static void ShakePosition(GameObject target, Hashtable args) { launch(target, args, "shake", "position", "ShakePosition"); }
	public static void ShakeRotation(GameObject target, Hashtable args) { launch(target, args, "shake", "rotation", "ShakeRotation"); }
	public static void ShakeScale(GameObject target, Hashtable args) { launch(target, args, "shake", "scale", "ShakeScale"); }

	/// <summary>
	/// Adds the tween to the target. A running tween of the same kind (except value tweens; for
	/// shakes, of the same shake) is replaced. A From tween puts the target at its start values at once.
	/// </summary>
	static void launch(GameObject target, Hashtable args, string type, string method, string defaultName)
	{
		if (target == null) return;
		if (type != "value")
		{
			foreach (iTween other in target.GetComponents<iTween>())
			{
				if (!other.stopped && other.type == type && (type != "shake" || other.method == method)) other.dispose();
			}
		}
		iTween tw = target.AddComponent<iTween>();
		tw.type = type;
		tw.method = method;
		tw.args = (Hashtable)args.Clone();
		tw.tweenName = args.Contains("name") ? (string)args["name"] : defaultName;
		if (args.Contains("time")) tw.time = toFloat(args["time"]);
		if (args.Contains("delay")) tw.delay = toFloat(args["delay"]);
		if (args.Contains("speed")) tw.speed = toFloat(args["speed"]);
		if (args.Contains("easetype")) tw.easeType = toEnum<EaseType>(args["easetype"]);
		if (args.Contains("looptype")) tw.loopType = toEnum<LoopType>(args["looptype"]);
		tw.isLocal = args.Contains("islocal") && (bool)args["islocal"];
		if (type == "shake") tw.easeType = EaseType.linear;
		if (method == "from") tw.prepare();
	}

	// ---- stopping ----

	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTween tw in target.GetComponents<iTween>()) tw.dispose();
	}

	public static void Stop(GameObject target, bool includechildren)
	{
		Stop(target);
		if (!includechildren || target == null) return;
		foreach (Transform child in target.transform) Stop(child.gameObject, true);
	}

	/// <summary>
	/// Stops the tweens whose kind and method start with the text, e.g. "move" or "scaleto".
	/// </summary>
	public static void Stop(GameObject target, string type)
	{
		if (target == null) return;
		foreach (iTween tw in target.GetComponents<iTween>())
		{
			if ((tw.type + tw.method).StartsWith(type, StringComparison.OrdinalIgnoreCase)) tw.dispose();
		}
	}

	/// <summary>
	/// Stops the tweens with that name: the "name" argument, else the launching method's name ("ValueTo" ...).
	/// </summary>
	public static void StopByName(GameObject target, string name)
	{
		if (target == null) return;
		foreach (iTween tw in target.GetComponents<iTween>())
		{
			if (tw.tweenName == name) tw.dispose();
		}
	}

	void dispose()
	{
		stopped = true;
		Destroy(this);
	}

	// ---- running ----

	void Update()
	{
		if (stopped) return;
		float dt = Time.deltaTime;
		if (!started)
		{
			if (delay > 0f)
			{
				delay -= dt;
				if (delay > 0f) return;
			}
			started = true;
			if (!prepared) prepare();
			send("onstart", null);
		}
		elapsed += dt;
		float p = time > 0f ? elapsed / time : 1f;
		if (p < 1f)
		{
			step(reverse ? 1f - p : p);
			return;
		}
		if (loopType == LoopType.none)
		{
			step(1f);
			stopped = true;
			send("oncomplete", null);
			Destroy(this);
			return;
		}
		step(reverse ? 0f : 1f);
		elapsed = time > 0f ? elapsed - time * Mathf.Floor(p) : 0f;
		if (loopType == LoopType.pingPong) reverse = !reverse;
	}

	void step(float p)
	{
		apply(ease(p));
		if (type == "value") return;
		send("onupdate", null);
	}

	float ease(float p)
	{
		switch (easeType)
		{
		case EaseType.linear:
			return p;
		case EaseType.easeInOutExpo:
			if (p <= 0f || p >= 1f) return p;
			return p < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * p - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * p + 10f);
		default:
			return p >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * p);
		}
	}

	/// <summary>
	/// Takes the start and end values from the target and the arguments, and sets how a step applies them.
	/// </summary>
	void prepare()
	{
		prepared = true;
		Transform t = transform;
		bool from = method == "from";
		switch (type)
		{
		case "move":
			{
				Vector3 cur = isLocal ? t.localPosition : t.position;
				Vector3 end = vector(cur, "position");
				Vector3 a = from ? end : cur, b = from ? cur : end;
				if (speed > 0f) time = Vector3.Distance(a, b) / speed;
				apply = p => { Vector3 v = a + (b - a) * p; if (isLocal) t.localPosition = v; else t.position = v; };
				break;
			}
		case "scale":
			{
				Vector3 cur = t.localScale;
				Vector3 end = vector(cur, "scale");
				Vector3 a = from ? end : cur, b = from ? cur : end;
				if (speed > 0f) time = Vector3.Distance(a, b) / speed;
				apply = p => t.localScale = a + (b - a) * p;
				break;
			}
		case "rotate":
			{
				Vector3 cur = isLocal ? t.localEulerAngles : t.eulerAngles;
				Vector3 end = vector(cur, "rotation");
				Vector3 a = from ? end : cur, b = from ? cur : end;
				if (speed > 0f) time = Vector3.Distance(a, b) / speed;
				apply = p => { Vector3 v = a + (b - a) * p; if (isLocal) t.localEulerAngles = v; else t.eulerAngles = v; };
				break;
			}
		case "color":
		case "fade":
			{
				List<Material> mats = new List<Material>();
				bool children = !args.Contains("includechildren") || (bool)args["includechildren"];
				foreach (Renderer r in children ? GetComponentsInChildren<Renderer>() : GetComponents<Renderer>()) mats.Add(r.material);
				Color[] a = new Color[mats.Count], b = new Color[mats.Count];
				for (int i = 0; i < mats.Count; i++)
				{
					Color cur = mats[i].color;
					Color end = color(cur);
					a[i] = from ? end : cur;
					b[i] = from ? cur : end;
				}
				apply = p => { for (int i = 0; i < mats.Count; i++) mats[i].color = Color.Lerp(a[i], b[i], p); };
				break;
			}
		case "value":
			{
				float a = toFloat(args["from"]), b = toFloat(args["to"]);
				apply = p => send("onupdate", a + (b - a) * p);
				break;
			}
		case "shake":
			{
				Vector3 amount = vector(Vector3.zero, "amount");
				Vector3 rest = method == "position" ? (isLocal ? t.localPosition : t.position) : method == "scale" ? t.localScale : t.localEulerAngles;
				apply = p =>
				{
					float k = 1f - p;
					Vector3 v = rest + new Vector3(UnityEngine.Random.Range(-amount.x, amount.x) * k, UnityEngine.Random.Range(-amount.y, amount.y) * k, UnityEngine.Random.Range(-amount.z, amount.z) * k);
					if (method == "scale") t.localScale = v;
					else if (method == "rotation") t.localEulerAngles = v;
					else if (isLocal) t.localPosition = v;
					else t.position = v;
				};
				break;
			}
		}
		if (from) apply(0f);
	}

	// The vector argument (a Vector3, or a Transform for position/scale/rotation), else the current value with x, y, z replaced.
	Vector3 vector(Vector3 cur, string key)
	{
		object v = args[key];
		if (v is Vector3) return (Vector3)v;
		Transform tr = v as Transform;
		if (tr != null) return key == "position" ? (isLocal ? tr.localPosition : tr.position) : key == "scale" ? tr.localScale : (isLocal ? tr.localEulerAngles : tr.eulerAngles);
		if (args.Contains("x")) cur.x = toFloat(args["x"]);
		if (args.Contains("y")) cur.y = toFloat(args["y"]);
		if (args.Contains("z")) cur.z = toFloat(args["z"]);
		return cur;
	}

	// The colour argument, else the current colour with r, g, b, a (or alpha) replaced.
	Color color(Color cur)
	{
		if (args.Contains("color")) return (Color)args["color"];
		if (args.Contains("r")) cur.r = toFloat(args["r"]);
		if (args.Contains("g")) cur.g = toFloat(args["g"]);
		if (args.Contains("b")) cur.b = toFloat(args["b"]);
		if (args.Contains("a")) cur.a = toFloat(args["a"]);
		if (args.Contains("alpha")) cur.a = toFloat(args["alpha"]);
		return cur;
	}

	/// <summary>
	/// Sends the callback message named by the argument to its "...target" object (else the tweened
	/// object), with the "...params" argument, or the given value.
	/// </summary>
	void send(string key, object value)
	{
		string name = args[key] as string;
		if (string.IsNullOrEmpty(name)) return;
		GameObject target = args[key + "target"] as GameObject;
		if (target == null) target = gameObject;
		object param = args.Contains(key + "params") ? args[key + "params"] : value;
		if (param == null) target.SendMessage(name, SendMessageOptions.DontRequireReceiver);
		else target.SendMessage(name, param, SendMessageOptions.DontRequireReceiver);
	}

	static float toFloat(object v)
	{
		return Convert.ToSingle(v, System.Globalization.CultureInfo.InvariantCulture);
	}

	static T toEnum<T>(object v) where T : struct
	{
		if (v is T) return (T)v;
		return (T)Enum.Parse(typeof(T), v.ToString(), true);
	}
}
