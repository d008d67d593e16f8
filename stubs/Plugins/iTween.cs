// Stand-in for the iTween tweening plugin: each call adds an iTween component that tweens its object over frames.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>Member order as in iTween: prefabs store these values.</summary>
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart,
		easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc,
		linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce,
		easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic,
		punch
	}

	enum Kind { Move, Scale, Rotate, RotateBy, Color }

	Kind kind;
	bool live, reverse, isLocal, captured;
	float time, delay, elapsed, lastEase;
	EaseType ease;
	Hashtable args;
	Vector3[] points;
	Vector3 fromV, toV;
	Quaternion fromQ, toQ;
	Component[] painted;
	Color[] fromC, toC;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			h[args[i]] = args[i + 1];
		}
		return h;
	}

	/// <summary>
	/// Init has an empty body in this stub and adds nothing, unlike iTween, which starts a
	/// zero-length move on the object.
	/// </summary>
	public static void Init(GameObject target)
	{
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween t in Running(target))
		{
			t.Kill();
		}
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, false, args); }
	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, false, args); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, Kind.Scale, true, args); }
	public static void RotateTo(GameObject target, Vector3 rotation, float time) { Launch(target, Kind.Rotate, false, Hash("rotation", rotation, "time", time)); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, Kind.RotateBy, false, args); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, Kind.Color, false, args); }
	public static void FadeTo(GameObject target, float alpha, float time) { FadeTo(target, Hash("alpha", alpha, "time", time)); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, Kind.Color, false, args); }
	public static void ColorTo(GameObject target, Color color, float time) { ColorTo(target, Hash("color", color, "time", time)); }
	public static void ColorFrom(GameObject target, Hashtable args) { Launch(target, Kind.Color, true, args); }

	static List<iTween> Running(GameObject target)
	{
		List<iTween> found = new List<iTween>();
		foreach (iTween t in target.GetComponentsInChildren<iTween>(true))
		{
			if (t.live && t.gameObject == target)
			{
				found.Add(t);
			}
		}
		return found;
	}

	/// <summary>
	/// Replaces a running tween of the same kind. A From tween jumps to its start values at once; a tween
	/// without delay takes its start values now, and one of zero time also ends now.
	/// </summary>
	static void Launch(GameObject target, Kind kind, bool reverse, Hashtable args)
	{
		Hashtable a = new Hashtable();
		foreach (DictionaryEntry e in args)
		{
			a[e.Key.ToString().ToLowerInvariant()] = e.Value;
		}
		foreach (iTween old in Running(target))
		{
			if (old.kind == kind)
			{
				old.Kill();
			}
		}
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.reverse = reverse;
		t.args = a;
		t.live = true;
		t.time = t.Get("time", 1f);
		t.delay = t.Get("delay", 0f);
		t.isLocal = a.Contains("islocal") && (bool)a["islocal"];
		object ease = a["easetype"];
		t.ease = ease == null ? EaseType.easeOutExpo : ease is EaseType ? (EaseType)ease : (EaseType)Enum.Parse(typeof(EaseType), ease.ToString(), true);
		if (reverse)
		{
			t.Capture();
			t.Apply(0f);
		}
		t.Advance(0f);
	}

	void Update()
	{
		if (live)
		{
			Advance(Time.deltaTime);
		}
	}

	void Kill()
	{
		live = false;
		Destroy(this);
	}

	void Advance(float dt)
	{
		elapsed += dt;
		if (elapsed < delay)
		{
			return;
		}
		if (!captured)
		{
			Capture();
		}
		float p = time > 0f ? Math.Min((elapsed - delay) / time, 1f) : 1f;
		Apply(Ease(ease, p));
		Call("onupdate");
		if (p >= 1f)
		{
			Kill();
			Call("oncomplete");
		}
	}

	float Get(string key, float value)
	{
		return args.Contains(key) ? Convert.ToSingle(args[key]) : value;
	}

	Vector3 Axes(Vector3 v)
	{
		return new Vector3(Get("x", v.x), Get("y", v.y), Get("z", v.z));
	}

	/// <summary>Takes the start and end values; for a From tween the given value is the start and the current one the end.</summary>
	void Capture()
	{
		captured = true;
		switch (kind)
		{
			case Kind.Move:
				Vector3 here = isLocal ? transform.localPosition : transform.position;
				List<Vector3> path = new List<Vector3> { here };
				if (args["path"] is Vector3[] vs)
				{
					path.AddRange(vs);
				}
				else if (args["path"] is Transform[] ts)
				{
					foreach (Transform t in ts)
					{
						path.Add(isLocal ? t.localPosition : t.position);
					}
				}
				else
				{
					path.Add(Axes(args.Contains("position") ? (Vector3)args["position"] : here));
				}
				if (path.Count > 2 && path[0] == path[1])
				{
					path.RemoveAt(0);
				}
				points = path.ToArray();
				break;
			case Kind.Scale:
				Vector3 given = Axes(args.Contains("scale") ? (Vector3)args["scale"] : transform.localScale);
				fromV = reverse ? given : transform.localScale;
				toV = reverse ? transform.localScale : given;
				break;
			case Kind.Rotate:
				Vector3 euler = Axes(args.Contains("rotation") ? (Vector3)args["rotation"] : Vector3.zero);
				fromQ = isLocal ? transform.localRotation : transform.rotation;
				toQ = Quaternion.Euler(euler.x, euler.y, euler.z);
				break;
			case Kind.RotateBy:
				toV = Axes(args.Contains("amount") ? (Vector3)args["amount"] : Vector3.zero) * 360f;
				break;
			case Kind.Color:
				List<Component> found = new List<Component>();
				Paintable(transform, found, !args.Contains("includechildren") || (bool)args["includechildren"]);
				painted = found.ToArray();
				fromC = new Color[painted.Length];
				toC = new Color[painted.Length];
				for (int i = 0; i < painted.Length; i++)
				{
					Color own = GetColor(painted[i]);
					Color tint = args.Contains("color") ? (Color)args["color"] : own;
					tint = new Color(Get("r", tint.r), Get("g", tint.g), Get("b", tint.b), Get("alpha", Get("a", tint.a)));
					fromC[i] = reverse ? tint : own;
					toC[i] = reverse ? own : tint;
				}
				break;
		}
	}

	/// <summary>Each object's renderer material, or its TextMesh when it has no renderer.</summary>
	static void Paintable(Transform t, List<Component> found, bool children)
	{
		Component c = t.gameObject.renderer;
		if (c == null)
		{
			c = t.GetComponent<TextMesh>();
		}
		if (c != null)
		{
			found.Add(c);
		}
		if (children)
		{
			foreach (Transform child in t)
			{
				Paintable(child, found, true);
			}
		}
	}

	static Color GetColor(Component c)
	{
		Renderer r = c as Renderer;
		return r != null ? r.material.color : ((TextMesh)c).color;
	}

	void Apply(float e)
	{
		switch (kind)
		{
			case Kind.Move:
				Vector3 p = points.Length == 2 ? Lerp(points[0], points[1], e) : Spline(e);
				if (isLocal)
				{
					transform.localPosition = p;
				}
				else
				{
					transform.position = p;
				}
				break;
			case Kind.Scale:
				transform.localScale = Lerp(fromV, toV, e);
				break;
			case Kind.Rotate:
				Quaternion q = Quaternion.Slerp(fromQ, toQ, e);
				if (isLocal)
				{
					transform.localRotation = q;
				}
				else
				{
					transform.rotation = q;
				}
				break;
			case Kind.RotateBy:
				transform.Rotate(toV * (e - lastEase));
				lastEase = e;
				break;
			case Kind.Color:
				for (int i = 0; i < painted.Length; i++)
				{
					Color a = fromC[i], b = toC[i];
					Color c = new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
					Renderer r = painted[i] as Renderer;
					if (r != null)
					{
						r.material.color = c;
					}
					else if (painted[i] != null)
					{
						((TextMesh)painted[i]).color = c;
					}
				}
				break;
		}
	}

	void Call(string key)
	{
		if (args[key] is string method)
		{
			GameObject receiver = args[key + "target"] as GameObject;
			(receiver != null ? receiver : gameObject).SendMessage(method, args[key + "params"]);
		}
	}

	static Vector3 Lerp(Vector3 a, Vector3 b, float t)
	{
		return a + (b - a) * t;
	}

	/// <summary>Catmull-Rom curve through the points, each span taking an equal share of the time.</summary>
	Vector3 Spline(float u)
	{
		int spans = points.Length - 1;
		int i = Math.Clamp((int)Math.Floor(u * spans), 0, spans - 1);
		float t = u * spans - i;
		Vector3 p0 = points[Math.Max(i - 1, 0)], p1 = points[i], p2 = points[i + 1], p3 = points[Math.Min(i + 2, spans)];
		Vector3 c1 = p2 - p0;
		Vector3 c2 = p0 * 2f - p1 * 5f + p2 * 4f - p3;
		Vector3 c3 = p1 * 3f - p0 - p2 * 3f + p3;
		return p1 + (c1 * t + c2 * (t * t) + c3 * (t * t * t)) * 0.5f;
	}

	/// <summary>Each family's ease-in curve; ease-out mirrors it and ease-in-out joins the two halves.</summary>
	static float Ease(EaseType type, float t)
	{
		int n = (int)type;
		if (type == EaseType.linear)
		{
			return t;
		}
		if (type == EaseType.spring || type == EaseType.punch)
		{
			// Here spring shares punch's damped curve, which is not the curve iTween uses for
			// spring.
			return 1f - (1f - t) * (1f - t) * MathF.Cos(3f * MathF.PI * t);
		}
		int family = n < 21 ? n / 3 : 7 + (n - 23) / 3;
		int mode = n < 21 ? n % 3 : (n - 23) % 3;
		switch (mode)
		{
			case 0:
				return EaseIn(family, t);
			case 1:
				return 1f - EaseIn(family, 1f - t);
			default:
				return t < 0.5f ? EaseIn(family, 2f * t) / 2f : 1f - EaseIn(family, 2f - 2f * t) / 2f;
		}
	}

	/// <summary>Families: 0-3 powers 2 to 5, 4 sine, 5 expo, 6 circ, 7 bounce, 8 back, 9 elastic.</summary>
	static float EaseIn(int family, float t)
	{
		switch (family)
		{
			case 4:
				return 1f - MathF.Cos(t * MathF.PI / 2f);
			case 5:
				return t <= 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
			case 6:
				return 1f - MathF.Sqrt(Math.Max(0f, 1f - t * t));
			case 7:
				return 1f - BounceOut(1f - t);
			case 8:
				return 2.70158f * t * t * t - 1.70158f * t * t;
			case 9:
				return t <= 0f || t >= 1f ? t : -MathF.Pow(2f, 10f * t - 10f) * MathF.Sin((10f * t - 10.75f) * 2f * MathF.PI / 3f);
			default:
				return MathF.Pow(t, family + 2);
		}
	}

	static float BounceOut(float t)
	{
		if (t < 1f / 2.75f)
		{
			return 7.5625f * t * t;
		}
		if (t < 2f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return 7.5625f * t * t + 0.75f;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return 7.5625f * t * t + 0.9375f;
		}
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
