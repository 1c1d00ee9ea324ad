// Stands in for the LeanTween tweening plug-in: LeanTween, LTDescr and LeanTweenType, only the members the game calls.
// Tweens run over frames on a hidden runner object, set their values, call onUpdate each frame and onComplete at the end.
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
	linear,
	easeOutQuad,
	easeInQuad,
	easeInCubic,
	easeInOutQuad,
	easeOutSine,
	easeOutCubic,
	easeInOutElastic
}

public class LTDescr
{
	public int id { get; internal set; }

	internal GameObject target;
	internal float time;
	internal float delay;
	internal float passed;
	internal bool ignoreTimeScale;
	internal bool started;
	internal bool alive = true;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal Action init;
	internal Action<float> apply;
	internal Action onComplete;
	internal Action<float> onUpdateFloat;
	internal Action<Vector2> onUpdateVector2;
	internal Action<Vector3> onUpdateVector3;
	internal Action<Color> onUpdateColor;

	public LTDescr setEase (LeanTweenType easeType) { ease = easeType; return this; }
	public LTDescr setOnComplete (Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setOnUpdate (Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
	public LTDescr setOnUpdate (Action<Vector2> onUpdate) { onUpdateVector2 = onUpdate; return this; }
	public LTDescr setOnUpdate (Action<Vector3> onUpdate) { onUpdateVector3 = onUpdate; return this; }
	public LTDescr setOnUpdate (Action<Color> onUpdate) { onUpdateColor = onUpdate; return this; }
	public LTDescr setIgnoreTimeScale (bool useUnScaledTime) { ignoreTimeScale = useUnScaledTime; return this; }
	public LTDescr setDelay (float delay) { this.delay = delay; return this; }
}

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static LeanTweenRunner runner;
	static int lastId;

	// ---- value ----
	public static LTDescr value (GameObject gameObject, float from, float to, float time)
	{
		LTDescr d = null;
		d = Add(gameObject, time, null, r => { if (d.onUpdateFloat != null) d.onUpdateFloat(from + (to - from) * r); });
		return d;
	}

	public static LTDescr value (GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
	}

	public static LTDescr value (GameObject gameObject, Vector2 from, Vector2 to, float time)
	{
		LTDescr d = null;
		d = Add(gameObject, time, null, r => { if (d.onUpdateVector2 != null) d.onUpdateVector2(new Vector2(from.x + (to.x - from.x) * r, from.y + (to.y - from.y) * r)); });
		return d;
	}

	public static LTDescr value (GameObject gameObject, Vector3 from, Vector3 to, float time)
	{
		LTDescr d = null;
		d = Add(gameObject, time, null, r => { if (d.onUpdateVector3 != null) d.onUpdateVector3(Lerp(from, to, r)); });
		return d;
	}

	public static LTDescr value (GameObject gameObject, Color from, Color to, float time)
	{
		LTDescr d = null;
		d = Add(gameObject, time, null, r => { if (d.onUpdateColor != null) d.onUpdateColor(Lerp(from, to, r)); });
		return d;
	}

	// ---- transforms ----
	public static LTDescr scale (GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		Vector3 from = Vector3.zero;
		return Add(gameObject, time, () => from = t.localScale, r => t.localScale = Lerp(from, to, r));
	}

	public static LTDescr scale (RectTransform rectTrans, Vector3 to, float time)
	{
		return scale(rectTrans.gameObject, to, time);
	}

	public static LTDescr move (GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		Vector3 from = Vector3.zero;
		return Add(gameObject, time, () => from = t.position, r => t.position = Lerp(from, to, r));
	}

	public static LTDescr move (GameObject gameObject, Vector3[] to, float time)
	{
		Transform t = gameObject.transform;
		Vector3[] pts = (Vector3[])to.Clone();
		return Add(gameObject, time, null, r => t.position = Bezier(pts, r));
	}

	public static LTDescr move (RectTransform rectTrans, Vector3 to, float time)
	{
		Vector2 from = Vector2.zero;
		return Add(rectTrans.gameObject, time, () => from = rectTrans.anchoredPosition,
			r => rectTrans.anchoredPosition = new Vector2(from.x + (to.x - from.x) * r, from.y + (to.y - from.y) * r));
	}

	public static LTDescr moveLocal (GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		Vector3 from = Vector3.zero;
		return Add(gameObject, time, () => from = t.localPosition, r => t.localPosition = Lerp(from, to, r));
	}

	public static LTDescr moveLocal (GameObject gameObject, Vector3[] to, float time)
	{
		Transform t = gameObject.transform;
		Vector3[] pts = (Vector3[])to.Clone();
		return Add(gameObject, time, null, r => t.localPosition = Bezier(pts, r));
	}

	public static LTDescr moveY (GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		float from = 0f;
		return Add(gameObject, time, () => from = t.position.y, r => {
			Vector3 p = t.position;
			t.position = new Vector3(p.x, from + (to - from) * r, p.z);
		});
	}

	public static LTDescr rotate (GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		Vector3 from = Vector3.zero;
		return Add(gameObject, time, () => from = t.eulerAngles, r => t.eulerAngles = Lerp(from, to, r));
	}

	public static LTDescr rotateLocal (GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		Vector3 from = Vector3.zero;
		return Add(gameObject, time, () => from = t.localEulerAngles, r => t.localEulerAngles = Lerp(from, to, r));
	}

	public static LTDescr rotateY (GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		float from = 0f;
		return Add(gameObject, time, () => from = t.eulerAngles.y, r => {
			Vector3 e = t.eulerAngles;
			t.eulerAngles = new Vector3(e.x, from + (to - from) * r, e.z);
		});
	}

	public static LTDescr rotateAround (RectTransform rectTrans, Vector3 axis, float add, float time)
	{
		Quaternion from = Quaternion.identity;
		return Add(rectTrans.gameObject, time, () => from = rectTrans.rotation, r => rectTrans.rotation = Quaternion.AngleAxis(add * r, axis) * from);
	}

	// ---- colours (Renderer.material, else a UI Graphic) ----
	public static LTDescr color (GameObject gameObject, Color to, float time)
	{
		Color from = Color.white;
		return Add(gameObject, time, () => from = GetColor(gameObject), r => SetColor(gameObject, Lerp(from, to, r)));
	}

	public static LTDescr alpha (GameObject gameObject, float to, float time)
	{
		float from = 1f;
		return Add(gameObject, time, () => from = GetColor(gameObject).a, r => {
			Color c = GetColor(gameObject);
			SetColor(gameObject, new Color(c.r, c.g, c.b, from + (to - from) * r));
		});
	}

	// ---- cancelling (no onComplete) ----
	public static void cancel (GameObject gameObject)
	{
		foreach (LTDescr d in tweens.ToArray()) {
			if (ReferenceEquals(d.target, gameObject)) {
				Remove(d);
			}
		}
	}

	public static void cancel (int uniqueId)
	{
		foreach (LTDescr d in tweens.ToArray()) {
			if (d.id == uniqueId) {
				Remove(d);
			}
		}
	}

	public static void cancelAll ()
	{
		cancelAll(false);
	}

	public static void cancelAll (bool callComplete)
	{
		LTDescr[] all = tweens.ToArray();
		foreach (LTDescr d in all) {
			Remove(d);
		}
		if (callComplete) {
			foreach (LTDescr d in all) {
				if (d.onComplete != null) d.onComplete();
			}
		}
	}

	// ---- the frame loop ----
	static LTDescr Add (GameObject target, float time, Action init, Action<float> apply)
	{
		if (runner == null || runner.gameObject == null) {
			// first use, or the world the old runner lived in is gone (with its tweens)
			foreach (LTDescr old in tweens) old.alive = false;
			tweens.Clear();
			// This runner is not kept across scene loads, unlike the real LeanTween's object,
			// which is marked DontDestroyOnLoad. Here, loading a scene destroys the runner, so
			// every running tween stops, and the next Add drops those tweens without calling
			// onComplete.
			runner = new GameObject("~LeanTween").AddComponent<LeanTweenRunner>();
		}
		LTDescr d = new LTDescr();
		d.id = ++lastId;
		d.target = target;
		d.time = time;
		d.init = init;
		d.apply = apply;
		tweens.Add(d);
		return d;
	}

	static void Remove (LTDescr d)
	{
		d.alive = false;
		tweens.Remove(d);
	}

	internal static void Step ()
	{
		foreach (LTDescr d in tweens.ToArray()) {
			if (!d.alive) continue;
			if (Destroyed(d.target)) {
				Remove(d);
				continue;
			}
			float dt = d.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
			if (d.delay > 0f) {
				d.delay -= dt;
				continue;
			}
			if (!d.started) {
				d.started = true;
				if (d.init != null) d.init();
			}
			d.passed += dt;
			bool done = d.passed >= d.time;
			float ratio = done ? 1f : d.passed / d.time;
			d.apply(done ? 1f : Ease(d.ease, ratio));
			if (done && d.alive) {
				Remove(d);
				if (d.onComplete != null) d.onComplete();
			}
		}
	}

	// ---- helpers ----
	// A destroyed object equals null and is no longer active (an empty made-on-demand one equals null too, but is active).
	static bool Destroyed (GameObject g)
	{
		return ReferenceEquals(g, null) || (g == null && !g.activeInHierarchy);
	}

	static float Ease (LeanTweenType type, float t)
	{
		switch (type) {
		case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
		case LeanTweenType.easeInQuad: return t * t;
		case LeanTweenType.easeInCubic: return t * t * t;
		case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
		case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
		case LeanTweenType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
		case LeanTweenType.easeInOutElastic:
			if (t <= 0f || t >= 1f) return t;
			float p = 0.45f, s = p / 4f, u = t * 2f - 1f;
			if (u < 0f) return -0.5f * Mathf.Pow(2f, 10f * u) * Mathf.Sin((u - s) * 2f * Mathf.PI / p);
			return 0.5f * Mathf.Pow(2f, -10f * u) * Mathf.Sin((u - s) * 2f * Mathf.PI / p) + 1f;
		default: return t;
		}
	}

	static Vector3 Lerp (Vector3 a, Vector3 b, float r)
	{
		return new Vector3(a.x + (b.x - a.x) * r, a.y + (b.y - a.y) * r, a.z + (b.z - a.z) * r);
	}

	static Color Lerp (Color a, Color b, float r)
	{
		return new Color(a.r + (b.r - a.r) * r, a.g + (b.g - a.g) * r, a.b + (b.b - a.b) * r, a.a + (b.a - a.a) * r);
	}

	// points in fours: start, control near the end, control near the start, end (LeanTween's order)
	static Vector3 Bezier (Vector3[] pts, float r)
	{
		int segments = Mathf.Max(1, pts.Length / 4);
		int i = Mathf.Min((int)(r * segments), segments - 1);
		float u = r * segments - i;
		Vector3 a = pts[i * 4], b = pts[i * 4 + 2], c = pts[i * 4 + 1], d = pts[i * 4 + 3];
		float v = 1f - u;
		float wa = v * v * v, wb = 3f * v * v * u, wc = 3f * v * u * u, wd = u * u * u;
		return new Vector3(a.x * wa + b.x * wb + c.x * wc + d.x * wd,
		                   a.y * wa + b.y * wb + c.y * wc + d.y * wd,
		                   a.z * wa + b.z * wb + c.z * wc + d.z * wd);
	}

	// the colour of a UI graphic, else of the renderer's material (shared with iTween)
	internal static Color GetColor (GameObject go)
	{
		Graphic g = go.GetComponents<Graphic>().FirstOrDefault();
		if (g != null) return g.color;
		Renderer ren = go.GetComponent<Renderer>();
		return ren != null ? ren.material.color : Color.white;
	}

	internal static void SetColor (GameObject go, Color c)
	{
		Graphic g = go.GetComponents<Graphic>().FirstOrDefault();
		Renderer ren = g != null ? null : go.GetComponent<Renderer>();
		if (g != null) g.color = c;
		else if (ren != null) ren.material.color = c;
	}
}

// The hidden object's component that drives every LeanTween tween once per frame.
internal sealed class LeanTweenRunner : MonoBehaviour
{
	void Update ()
	{
		LeanTween.Step();
	}
}
