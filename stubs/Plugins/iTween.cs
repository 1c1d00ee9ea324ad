// Stands in for the iTween tweening plug-in (Hashtable-driven): Hash, MoveTo, ScaleTo, ShakePosition, ValueTo, RotateAdd,
// ColorTo and Stop, with the hash keys the game uses. Tweens run over frames on a hidden runner object; callbacks
// ("oncomplete", "onupdate") are sent by method name with SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class iTween
{
	class Tween
	{
		public GameObject target;
		public string type;
		public Hashtable args;
		public float time, delay, passed;
		public bool unscaled, started, alive = true;
		public Func<float, float> ease;
		public Action init;
		public Action<float> apply;		// eased ratio
		public Func<float, object> value;	// ValueTo: the value at an eased ratio
	}

	static readonly List<Tween> tweens = new List<Tween>();
	static iTweenRunner runner;
	static readonly System.Random shakeRandom = new System.Random(1);

	public static Hashtable Hash (params object[] args)
	{
		Hashtable h = new Hashtable(args.Length / 2);
		// An odd count of arguments drops the last one here, whereas iTween logs an error and
		// returns null.
		for (int i = 0; i + 1 < args.Length; i += 2) {
			h.Add(args[i], args[i + 1]);
		}
		return h;
	}

	public static void MoveTo (GameObject target, Hashtable args)
	{
		Tween tw = Make(target, "move", args);
		Transform t = target.transform;
		bool local = Bool(tw.args, "islocal");
		if (tw.args.Contains("path")) {
			Vector3[] path = (Vector3[])tw.args["path"];
			Vector3[] spline = null;
			tw.init = () => spline = Spline(local ? t.localPosition : t.position, path);
			tw.apply = r => SetPos(t, local, Interp(spline, r));
		} else {
			Vector3 from = Vector3.zero, to = Vector3.zero;
			tw.init = () => {
				from = local ? t.localPosition : t.position;
				// Only a Vector3 is read for "position"; iTween also takes a Transform there, and
				// this cast rejects one.
				to = tw.args.Contains("position") ? (Vector3)tw.args["position"] : from;
				to = Axes(tw.args, to);
			};
			tw.apply = r => SetPos(t, local, Lerp(from, to, r));
		}
	}

	public static void ScaleTo (GameObject target, Hashtable args)
	{
		Tween tw = Make(target, "scale", args);
		Transform t = target.transform;
		Vector3 from = Vector3.zero, to = Vector3.zero;
		tw.init = () => {
			from = t.localScale;
			to = Axes(tw.args, from);
		};
		tw.apply = r => t.localScale = Lerp(from, to, r);
	}

	public static void RotateAdd (GameObject target, Hashtable args)
	{
		Tween tw = Make(target, "rotate", args);
		Transform t = target.transform;
		bool local = Bool(tw.args, "islocal");
		// Only the "x", "y" and "z" keys set the amount here; iTween's "amount" Vector3 key is not
		// read.
		Vector3 from = Vector3.zero, amount = Axes(tw.args, Vector3.zero);
		tw.init = () => from = local ? t.localEulerAngles : t.eulerAngles;
		tw.apply = r => {
			Vector3 e = Lerp(from, from + amount, r);
			if (local) t.localEulerAngles = e; else t.eulerAngles = e;
		};
	}

	public static void ShakePosition (GameObject target, Hashtable args)
	{
		Tween tw = Make(target, "shake", args);
		tw.ease = r => r;
		Transform t = target.transform;
		bool local = Bool(tw.args, "islocal");
		// As in RotateAdd, an "amount" key is ignored here, though iTween accepts one.
		Vector3 from = Vector3.zero, amount = Axes(tw.args, Vector3.zero);
		tw.init = () => from = local ? t.localPosition : t.position;
		tw.apply = r => {
			float k = 1f - r;
			Vector3 offset = new Vector3(Shake(amount.x * k), Shake(amount.y * k), Shake(amount.z * k));
			SetPos(t, local, from + offset);
		};
	}

	public static void ValueTo (GameObject target, Hashtable args)
	{
		Tween tw = Make(target, "value", args);
		object from = tw.args["from"], to = tw.args["to"];
		if (from is float) {
			float a = (float)from, b = (float)to;
			tw.value = r => a + (b - a) * r;
		} else if (from is Color) {
			Color a = (Color)from, b = (Color)to;
			tw.value = r => Lerp(a, b, r);
		} else if (from is Vector2) {
			Vector2 a = (Vector2)from, b = (Vector2)to;
			tw.value = r => new Vector2(a.x + (b.x - a.x) * r, a.y + (b.y - a.y) * r);
		} else {
			Vector3 a = (Vector3)from, b = (Vector3)to;
			tw.value = r => Lerp(a, b, r);
		}
	}

	public static void ColorTo (GameObject target, Color color, float time)
	{
		Tween tw = Make(target, "color", Hash("color", color, "time", time));
		Color from = Color.white;
		tw.init = () => from = LeanTween.GetColor(target);
		tw.apply = r => LeanTween.SetColor(target, Lerp(from, color, r));
	}

	// Stops the tweens on this object without their callbacks.
	public static void Stop (GameObject target)
	{
		foreach (Tween tw in tweens.ToArray()) {
			if (ReferenceEquals(tw.target, target)) Remove(tw);
		}
	}

	// ---- the frame loop ----
	static Tween Make (GameObject target, string type, Hashtable args)
	{
		if (runner == null || runner.gameObject == null) {
			// first use, or the world the old runner lived in is gone (with its tweens)
			foreach (Tween old in tweens) old.alive = false;
			tweens.Clear();
			runner = new GameObject("~iTween").AddComponent<iTweenRunner>();
		}
		Hashtable a = new Hashtable();
		foreach (DictionaryEntry e in args) {
			object v = e.Value;
			if (v is int || v is double) v = Convert.ToSingle(v);
			a[e.Key.ToString().ToLowerInvariant()] = v;
		}
		Tween tw = new Tween();
		tw.target = target;
		tw.type = type;
		tw.args = a;
		// Keys such as "speed", "looptype", "onstart" and "orienttopath" are never read, so a
		// tween always runs once over its time; iTween honours them.
		tw.time = a.Contains("time") ? (float)a["time"] : 1f;
		tw.delay = a.Contains("delay") ? (float)a["delay"] : 0f;
		tw.unscaled = Bool(a, "ignoretimescale");
		tw.ease = Ease(a.Contains("easetype") ? a["easetype"].ToString() : "easeOutExpo");
		tweens.Add(tw);
		return tw;
	}

	static void Remove (Tween tw)
	{
		tw.alive = false;
		tweens.Remove(tw);
	}

	internal static void Step ()
	{
		foreach (Tween tw in tweens.ToArray()) {
			if (!tw.alive) continue;
			if (Destroyed(tw.target)) {
				Remove(tw);
				continue;
			}
			if (!tw.target.activeInHierarchy) continue;	// a tween on an inactive object waits
			float dt = tw.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
			if (tw.delay > 0f) {
				tw.delay -= dt;
				continue;
			}
			if (!tw.started) {
				if (!Start(tw)) continue;
			}
			tw.passed += dt;
			bool done = tw.passed >= tw.time;
			float r = done ? 1f : tw.ease(tw.passed / tw.time);
			if (tw.apply != null) tw.apply(r);
			// Only ValueTo tweens send "onupdate" here; iTween sends it from every kind of tween.
			if (tw.value != null) Send(tw, "onupdate", tw.value(r), true);
			if (done && tw.alive) {
				Remove(tw);
				Send(tw, "oncomplete", tw.args["oncompleteparams"], tw.args.Contains("oncompleteparams"));
			}
		}
	}

	// A new tween of a kind already running on the object replaces it; an identical one is dropped instead.
	static bool Start (Tween tw)
	{
		if (tw.type != "value") {
			foreach (Tween other in tweens.ToArray()) {
				if (other == tw || !other.alive || !other.started || other.type != tw.type || !ReferenceEquals(other.target, tw.target)) continue;
				if (SameArgs(other.args, tw.args)) {
					Remove(tw);
					return false;
				}
				Remove(other);
			}
		}
		tw.started = true;
		if (tw.init != null) tw.init();
		return true;
	}

	static bool SameArgs (Hashtable a, Hashtable b)
	{
		if (a.Count != b.Count) return false;
		foreach (DictionaryEntry e in a) {
			if (!b.Contains(e.Key) || !Equals(e.Value, b[e.Key])) return false;
		}
		return true;
	}

	static void Send (Tween tw, string callback, object param, bool withParam)
	{
		if (!tw.args.Contains(callback)) return;
		GameObject to = tw.args.Contains(callback + "target") ? (GameObject)tw.args[callback + "target"] : tw.target;
		if (to == null) return;
		string method = (string)tw.args[callback];
		if (withParam) to.SendMessage(method, param); else to.SendMessage(method);
	}

	// ---- helpers ----
	// A destroyed object equals null and is no longer active (an empty made-on-demand one equals null too, but is active).
	static bool Destroyed (GameObject g)
	{
		return ReferenceEquals(g, null) || (g == null && !g.activeInHierarchy);
	}

	static bool Bool (Hashtable a, string key)
	{
		return a.Contains(key) && (bool)a[key];
	}

	static Vector3 Axes (Hashtable a, Vector3 v)
	{
		if (a.Contains("x")) v.x = (float)a["x"];
		if (a.Contains("y")) v.y = (float)a["y"];
		if (a.Contains("z")) v.z = (float)a["z"];
		return v;
	}

	static void SetPos (Transform t, bool local, Vector3 p)
	{
		if (local) t.localPosition = p; else t.position = p;
	}

	static float Shake (float amount)
	{
		return ((float)shakeRandom.NextDouble() * 2f - 1f) * amount;
	}

	static Func<float, float> Ease (string name)
	{
		// Only these six curves are known; any other name, such as iTween's easeInSine or spring,
		// falls through to easeOutExpo.
		switch (name) {
		case "linear": return t => t;
		case "easeInQuad": return t => t * t;
		case "easeOutQuad": return t => 1f - (1f - t) * (1f - t);
		case "easeOutCubic": return t => 1f - (1f - t) * (1f - t) * (1f - t);
		case "easeInOutCubic": return t => t < 0.5f ? 4f * t * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) * (2f - 2f * t) / 2f;
		case "easeOutBounce": return Bounce;
		default: return t => t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);	// easeOutExpo, iTween's default
		}
	}

	static float Bounce (float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}

	static Vector3 Lerp (Vector3 a, Vector3 b, float r)
	{
		return new Vector3(a.x + (b.x - a.x) * r, a.y + (b.y - a.y) * r, a.z + (b.z - a.z) * r);
	}

	static Color Lerp (Color a, Color b, float r)
	{
		return new Color(a.r + (b.r - a.r) * r, a.g + (b.g - a.g) * r, a.b + (b.b - a.b) * r, a.a + (b.a - a.a) * r);
	}

	// The path through the current position (when it is not the first point), with an extra control point at each end.
	static Vector3[] Spline (Vector3 current, Vector3[] path)
	{
		List<Vector3> p = new List<Vector3>();
		if (current != path[0]) p.Add(current);
		p.AddRange(path);
		if (p.Count == 1) p.Add(p[0]);
		int n = p.Count;
		Vector3[] s = new Vector3[n + 2];
		for (int i = 0; i < n; i++) s[i + 1] = p[i];
		s[0] = p[0] + (p[0] - p[1]);
		s[n + 1] = p[n - 1] + (p[n - 1] - p[n - 2]);
		return s;
	}

	// Catmull-Rom point at t (0..1) along the spline.
	static Vector3 Interp (Vector3[] pts, float t)
	{
		int sections = pts.Length - 3;
		int cur = Mathf.Min(Mathf.FloorToInt(t * sections), sections - 1);
		if (cur < 0) cur = 0;
		float u = t * sections - cur;
		Vector3 a = pts[cur], b = pts[cur + 1], c = pts[cur + 2], d = pts[cur + 3];
		float u2 = u * u, u3 = u2 * u;
		return new Vector3(
			0.5f * ((-a.x + 3f * b.x - 3f * c.x + d.x) * u3 + (2f * a.x - 5f * b.x + 4f * c.x - d.x) * u2 + (-a.x + c.x) * u + 2f * b.x),
			0.5f * ((-a.y + 3f * b.y - 3f * c.y + d.y) * u3 + (2f * a.y - 5f * b.y + 4f * c.y - d.y) * u2 + (-a.y + c.y) * u + 2f * b.y),
			0.5f * ((-a.z + 3f * b.z - 3f * c.z + d.z) * u3 + (2f * a.z - 5f * b.z + 4f * c.z - d.z) * u2 + (-a.z + c.z) * u + 2f * b.z));
	}
}

// The hidden object's component that drives every iTween tween once per frame.
internal sealed class iTweenRunner : MonoBehaviour
{
	void Update ()
	{
		iTween.Step();
	}
}
