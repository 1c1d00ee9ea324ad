// Stand-in for the Unity engine: the host's entry (Engine) and the player loop behind it: frames, lifecycle calls,
// coroutines, Invoke, SendMessage, Instantiate/Destroy and the placeholders that stand for the missing scene and prefabs.
// It renders nothing; its plain physics (contacts and rays on one rule for colliders) is in Physics.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		// settings of the host
		public static float FrameTime = 1f / 30f;
		public static string DataPath = Path.Combine (Directory.GetCurrentDirectory (), "persistentData");
		public static TextWriter Log = Console.Error;
		public static bool QuitRequested;
		public static readonly List<string> Errors = new List<string> ();

		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine> ();
		internal static readonly List<InvokeCall> invokes = new List<InvokeCall> ();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>> ();
		static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]> ();
		static readonly Dictionary<string, string> prefabTags = new Dictionary<string, string> ();
		static readonly Dictionary<string, int> prefabLayers = new Dictionary<string, int> ();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object> ();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo> ();
		internal static int frame;

		// ---- the host's entry ----

		/// Runs one frame: Start, Update, Invoke, coroutines, LateUpdate, the destroys due, then the contacts begun.
		public static void Step ()
		{
			// what the host's input destroyed goes at the end of the frame that input belongs to, before the next
			RunDestroys ();
			frame++;
			Time.Advance (FrameTime);
			Input.NextFrame ();
			foreach (var mb in behaviours.ToArray ())
				if (!mb.started && mb.awoken && Runs (mb)) {
					mb.started = true;
					Call (mb, "Start");
				}
			foreach (var mb in behaviours.ToArray ())
				if (mb.started && Runs (mb)) Call (mb, "Update");
			RunInvokes ();
			RunCoroutines ();
			foreach (var mb in behaviours.ToArray ())
				if (mb.started && Runs (mb)) Call (mb, "LateUpdate");
			RunDestroys ();
			// Unity simulates physics in its fixed-step loop before Update; here one physics step
			// runs once per frame, after the destroys.
			Physics.Step ();
		}

		/// Empties the scene and every queue, and sets time back to zero.
		public static void Reset ()
		{
			foreach (var g in objects.ToArray ()) g.destroyed = true;
			objects.Clear ();
			behaviours.Clear ();
			coroutines.Clear ();
			invokes.Clear ();
			destroys.Clear ();
			resources.Clear ();
			prefabs.Clear ();
			prefabTags.Clear ();
			prefabLayers.Clear ();
			Physics.Reset ();
			Errors.Clear ();
			frame = 0;
			QuitRequested = false;
			Time.Reset ();
			Input.Reset ();
			PlayerPrefs.Reload ();
		}

		/// The app closes, as a phone sends it to the background and ends it: OnApplicationPause(true), then
		/// OnApplicationQuit, to the running behaviours; the host's loop then ends.
		public static void Quit ()
		{
			foreach (var mb in behaviours.ToArray ()) {
				MethodInfo m = FindMethod (mb.GetType (), "OnApplicationPause", true);
				if (Runs (mb) && m != null && m.GetParameters ().Length == 1) Invoke (m, mb, new object[] { true });
			}
			foreach (var mb in behaviours.ToArray ())
				if (Runs (mb)) Call (mb, "OnApplicationQuit");
			QuitRequested = true;
		}

		/// A key or button ("up", "space", "Fire1", ...) pressed in the next frame and released in the one after.
		public static void PressKey (string name) { Input.Press (name); }

		/// A touch (and the mouse) at x, y in the next frame.
		public static void Touch (TouchPhase phase, float x, float y) { Input.SetTouch (phase, new Vector2 (x, y)); }

		/// The class a prefab carries that the code can't name (Resources.Load(path) then holds it); a path below the
		/// prefab's ("event/needletrap0/needle") puts it on that child.
		public static void RegisterPrefab (string path, params Type[] components) { prefabs [path] = components; }

		/// The tag the prefabs under that path ("event/", "event/box") carry; the longest path given wins.
		public static void TagPrefabs (string pathPrefix, string tag) { prefabTags [pathPrefix] = tag; }

		/// The layer ("BossRaft") the prefabs under that path are on; the longest path given wins.
		public static void LayerPrefabs (string pathPrefix, string layer) { prefabLayers [pathPrefix] = LayerMask.NameToLayer (layer); }

		/// A scene object at that path ("frontCanvas/blackScreen"), made as a placeholder where missing.
		public static GameObject SceneObject (string path)
		{
			string[] parts = path.Split ('/');
			GameObject root = objects.FirstOrDefault (g => !g.destroyed && !g.asset && ReferenceEquals (g.transform.parentRaw, null) && g.name == parts [0]);
			if (ReferenceEquals (root, null)) root = new GameObject (parts [0]);
			root.placeholder = true;
			root.onDemand = false;
			Transform t = root.transform;
			for (int i = 1; i < parts.Length; i++) {
				t = t.Child (parts [i]);
				t.go.onDemand = false;
			}
			return t.go;
		}

		// ---- lifecycle ----

		static bool Runs (MonoBehaviour mb)
		{
			return !mb.destroyed && mb.enabled && !ReferenceEquals (mb.go, null) && mb.go.activeInHierarchy;
		}

		internal static void Added (Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null) return;
			behaviours.Add (mb);
			Physics.Give (mb);
			if (c.go.activeInHierarchy) {
				mb.awoken = true;
				Call (mb, "Awake");
				if (mb.enabled) Call (mb, "OnEnable");
			}
		}

		internal static void ChangeActivity (GameObject root, Action change)
		{
			var nodes = root.transform.Subtree ().Select (t => t.go).ToList ();
			var before = nodes.Select (g => g.activeInHierarchy).ToList ();
			change ();
			for (int i = 0; i < nodes.Count; i++) {
				bool after = nodes [i].activeInHierarchy;
				if (after == before [i]) continue;
				foreach (var mb in nodes [i].components.OfType<MonoBehaviour> ().ToArray ()) {
					if (after) {
						if (!mb.awoken) {
							mb.awoken = true;
							Call (mb, "Awake");
						}
						if (mb.enabled) Call (mb, "OnEnable");
					} else {
						if (mb.enabled && mb.awoken) Call (mb, "OnDisable");
						StopCoroutines (mb, co => true);
					}
				}
			}
		}

		internal static void Call (MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod (mb.GetType (), name, false);
			if (m == null || m.GetParameters ().Length != 0) return;
			// a Start that returns IEnumerator runs as a coroutine
			if (Invoke (m, mb, null) is IEnumerator routine) StartCoroutine (mb, routine, name);
		}

		static object Invoke (MethodInfo m, object target, object[] args)
		{
			try {
				return m.Invoke (target, args);
			} catch (TargetInvocationException e) {
				Error (e.InnerException ?? e);
				return null;
			}
		}

		internal static void Error (Exception e)
		{
			Errors.Add (e.ToString ());
			Log.WriteLine ("Exception: " + e);
		}

		internal static MethodInfo FindMethod (Type type, string name, bool withArgument)
		{
			string key = type.FullName + "." + name + "/" + withArgument;
			if (methods.TryGetValue (key, out MethodInfo found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			MethodInfo best = null;
			for (Type t = type; !ReferenceEquals (t, null) && best == null; t = t.BaseType) {
				var named = t.GetMethods (flags).Where (m => m.Name == name && m.GetParameters ().Length <= 1).ToList ();
				best = named.FirstOrDefault (m => m.GetParameters ().Length == (withArgument ? 1 : 0)) ?? named.FirstOrDefault ();
			}
			methods [key] = best;
			return best;
		}

		internal static Type FindType (string name)
		{
			return typeof (Engine).Assembly.GetTypes ().FirstOrDefault (t => t.Name == name && typeof (Component).IsAssignableFrom (t));
		}

		// ---- SendMessage ----

		internal static void Send (GameObject go, string name, object value, bool hasValue, bool broadcast)
		{
			var targets = broadcast ? go.transform.Subtree ().Select (t => t.go).ToList () : new List<GameObject> { go };
			bool received = false;
			foreach (var g in targets)
				foreach (var mb in g.components.OfType<MonoBehaviour> ().ToArray ()) {
					MethodInfo m = FindMethod (mb.GetType (), name, hasValue);
					if (m == null || mb.destroyed) continue;
					received = true;
					var ps = m.GetParameters ();
					if (ps.Length == 0) {
						Invoke (m, mb, null);
					} else if (!hasValue) {
						Debug.LogError ("Failed to call function " + name + " of class " + mb.GetType ().Name + ": calling it with no parameters, but it requires 1.");
					} else if (value == null ? ps [0].ParameterType.IsValueType : !ps [0].ParameterType.IsInstanceOfType (value)) {
						Debug.LogError ("Failed to call function " + name + " of class " + mb.GetType ().Name + ": the argument " + value + " is not a " + ps [0].ParameterType.Name + ".");
					} else {
						Invoke (m, mb, new[] { value });
					}
				}
			if (!received) Debug.LogError ("SendMessage " + name + " has no receiver on " + go.name + "!");
		}

		// ---- finding ----

		static IEnumerable<GameObject> Scene ()
		{
			return objects.Where (g => !g.destroyed && g.activeInHierarchy);
		}

		internal static GameObject Find (string name)
		{
			if (name.Contains ("/")) {
				string[] parts = name.TrimStart ('/').Split (new[] { '/' }, 2);
				foreach (var g in Scene ().Where (g => g.name == parts [0]).OrderBy (g => g.Alive ? 0 : 1)) {
					Transform t = g.transform.Find (parts [1]);
					if (!ReferenceEquals (t, null) && t.go.activeInHierarchy) return t.go;
				}
				return null;
			}
			return Scene ().Where (g => g.name == name).OrderBy (g => g.Alive ? 0 : 1).FirstOrDefault ();
		}

		internal static IEnumerable<GameObject> FindWithTag (string tag)
		{
			return Scene ().Where (g => g.Alive && g.CompareTag (tag));
		}

		// ---- placeholders: the references a scene would have wired ----

		internal static void Wire (Component c)
		{
			GameObject owner = c.go;
			// Unity fills serialized references from saved scene data. Here a null field or null
			// array entry declared by a game class is filled instead. A game-class component type
			// takes the first such component in the scene. A GameObject or engine component comes
			// from the owner's child, else any scene object, with the field's name (the index
			// appended for arrays). Where none exists, it is made as a placeholder child.
			for (Type t = c.GetType (); !ReferenceEquals (t, null) && t.Assembly != typeof (Engine).Assembly; t = t.BaseType) {
				foreach (var f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!Serialized (f) || f.IsDefined (typeof (HideInInspector))) continue;
					Type ft = f.FieldType;
					if (ft.IsArray && Wirable (ft.GetElementType ())) {
						var arr = (Array)f.GetValue (c);
						for (int i = 0; arr != null && i < arr.Length; i++)
							if (arr.GetValue (i) == null) arr.SetValue (WireValue (owner, f.Name + i, ft.GetElementType ()), i);
					} else if (Wirable (ft) && f.GetValue (c) == null) {
						f.SetValue (c, WireValue (owner, f.Name, ft));
					}
				}
			}
		}

		static bool Wirable (Type t)
		{
			return t == typeof (GameObject) || typeof (Component).IsAssignableFrom (t);
		}

		static object WireValue (GameObject owner, string name, Type type)
		{
			if (typeof (Component).IsAssignableFrom (type) && type.Assembly != typeof (Engine).Assembly) {
				// a game class: the scene's object that holds it, if there is one
				return objects.Where (g => !g.destroyed && !g.InAsset).SelectMany (g => g.components)
					.FirstOrDefault (x => type.IsInstanceOfType (x) && !x.destroyed);
			}
			GameObject target = owner.transform.children.Select (x => x.go).FirstOrDefault (g => g.name == name && !g.destroyed);
			if (ReferenceEquals (target, null) && !owner.InAsset)
				target = objects.FirstOrDefault (g => g.name == name && !g.destroyed && !g.InAsset);
			if (ReferenceEquals (target, null)) {
				target = new GameObject (name) { placeholder = true };
				target.transform.SetParent (owner.transform, false);
			}
			target.onDemand = false;
			if (type == typeof (GameObject)) return target;
			return target.GetComponent (type);
		}

		static bool Serialized (FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsDefined (typeof (NonSerializedAttribute))) return false;
			return f.IsPublic || f.IsDefined (typeof (SerializeField));
		}

		// ---- Resources ----

		internal static Object Load (string path, Type type)
		{
			// Unity gives null for a path with no resource; here every path yields an object, a
			// placeholder GameObject carrying the registered tag, layer and classes, cached per
			// type and path.
			if (type == null || type == typeof (Object)) type = typeof (GameObject);
			string key = type.Name + ":" + path;
			if (resources.TryGetValue (key, out Object found) && found) return found;
			string name = path.Substring (path.LastIndexOf ('/') + 1);
			Object made;
			if (type == typeof (GameObject)) {
				var g = new GameObject (name) { placeholder = true, asset = true };
				string prefix = Longest (prefabTags.Keys, path), layer = Longest (prefabLayers.Keys, path);
				if (prefix != null) g.tag = prefabTags [prefix];
				if (layer != null) g.layer = prefabLayers [layer];
				if (prefabs.TryGetValue (path, out Type[] cs))
					foreach (var ct in cs) g.Add (ct, true);
				// a class registered for a child of the prefab ("event/needletrap0/needle") is on that child
				foreach (var child in prefabs.Where (p => p.Key.StartsWith (path + "/"))) {
					Transform t = g.transform;
					foreach (string part in child.Key.Substring (path.Length + 1).Split ('/')) t = t.Child (part);
					foreach (var ct in child.Value) t.go.Add (ct, true);
				}
				made = g;
			} else if (typeof (Component).IsAssignableFrom (type)) {
				made = ((GameObject)Load (path, typeof (GameObject))).GetComponent (type);
			} else {
				made = (Object)Activator.CreateInstance (type);
				made.name = name;
			}
			resources [key] = made;
			return made;
		}

		static string Longest (IEnumerable<string> prefixes, string path)
		{
			return prefixes.Where (path.StartsWith).OrderByDescending (k => k.Length).FirstOrDefault ();
		}

		// ---- Instantiate ----

		internal static Object Clone (Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if (ReferenceEquals (src, null)) {
				Object copy = original.ShallowCopy ();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object> ();
			GameObject root = CloneTree (src, null, map);
			foreach (var pair in map.ToArray ())
				if (pair.Key is Component sc && !(sc is Transform)) CopyFields (sc, (Component)pair.Value, map);
			root.name = src.name + "(Clone)";
			if (position.HasValue) {
				root.transform.localPosition = position.Value;
				root.transform.localRotation = rotation.Value;
			} else {
				root.transform.localPosition = src.transform.position;
				root.transform.localRotation = src.transform.rotation;
			}
			foreach (var t in root.transform.Subtree ().ToList ())
				foreach (var mb in t.go.components.OfType<MonoBehaviour> ().ToArray ())
					Added (mb);
			return original is GameObject ? root : map [original];
		}

		static GameObject CloneTree (GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject (src.name) {
				placeholder = src.placeholder, onDemand = src.onDemand, activeFlag = src.activeFlag, layer = src.layer, tag = src.tag
			};
			map [src] = g;
			map [src.transform] = g.transform;
			Transform st = src.transform, dt = g.transform;
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			if (st is RectTransform sr && dt is RectTransform dr) dr.sizeDelta = sr.sizeDelta;
			if (!ReferenceEquals (parent, null)) {
				dt.parentRaw = parent;
				parent.children.Add (dt);
			}
			foreach (var c in src.components.Skip (1).Where (c => !c.destroyed)) {
				var copy = (Component)Activator.CreateInstance (c.GetType ());
				copy.go = g;
				g.components.Add (copy);
				map [c] = copy;
			}
			foreach (var child in st.children.ToArray ())
				if (!child.go.destroyed) CloneTree (child.go, dt, map);
			return g;
		}

		static void CopyFields (Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType (); t != typeof (MonoBehaviour) && t != typeof (Behaviour) && t != typeof (Component); t = t.BaseType) {
				bool engine = t.Assembly == typeof (Engine).Assembly;
				foreach (var f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					// Unity copies an engine component's whole state; here only public, value-type
					// and string fields of engine classes are copied, and their List fields are
					// skipped. Game classes copy their serialized fields, with references into the
					// cloned tree remapped to the copies.
					if (f.IsInitOnly || !(engine ? f.IsPublic || f.FieldType.IsValueType || f.FieldType == typeof (string) : Serialized (f))) continue;
					object v = f.GetValue (src);
					Type ft = f.FieldType;
					if (v is Object o) {
						f.SetValue (dst, map.TryGetValue (o, out Object mapped) ? mapped : o);
					} else if (v is Array a) {
						var copy = (Array)a.Clone ();
						for (int i = 0; i < copy.Length; i++)
							if (copy.GetValue (i) is Object e && map.TryGetValue (e, out Object me)) copy.SetValue (me, i);
						f.SetValue (dst, copy);
					} else if (v is IList list && ft.IsGenericType && ft.GetGenericTypeDefinition () == typeof (List<>)) {
						if (engine) continue;
						var copy = (IList)Activator.CreateInstance (ft);
						foreach (var e in list) copy.Add (e is Object eo && map.TryGetValue (eo, out Object me) ? me : e);
						f.SetValue (dst, copy);
					} else if (v == null || ft.IsValueType || v is string || !engine) {
						f.SetValue (dst, v);
					}
				}
			}
		}

		// ---- Destroy ----

		internal static void ScheduleDestroy (Object obj, float t)
		{
			destroys.Add (new KeyValuePair<Object, float> (obj, t <= 0 ? -1f : Time.time + t));
		}

		static void RunDestroys ()
		{
			var due = destroys.Where (d => d.Value < 0 || d.Value <= Time.time).ToList ();
			destroys.RemoveAll (d => d.Value < 0 || d.Value <= Time.time);
			foreach (var d in due) DestroyNow (d.Key);
		}

		static void DestroyNow (Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject g) {
				foreach (var t in g.transform.Subtree ().Reverse ().ToList ()) {
					foreach (var c in t.go.components.ToArray ()) DestroyComponent (c);
					t.go.destroyed = true;
					objects.Remove (t.go);
				}
				if (!ReferenceEquals (g.transform.parentRaw, null)) g.transform.parentRaw.children.Remove (g.transform);
			} else if (obj is Transform) {
				Debug.LogError ("Destroying the transform component is not allowed.");
			} else if (obj is Component c) {
				DestroyComponent (c);
				c.go?.components.Remove (c);
			} else {
				obj.destroyed = true;
			}
		}

		static void DestroyComponent (Component c)
		{
			if (c is MonoBehaviour mb) {
				if (mb.awoken && mb.enabled && !ReferenceEquals (mb.go, null) && mb.go.activeInHierarchy) Call (mb, "OnDisable");
				if (mb.awoken) Call (mb, "OnDestroy");
				StopCoroutines (mb, co => true);
				invokes.RemoveAll (i => i.owner == mb);
				behaviours.Remove (mb);
			}
			c.destroyed = true;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!ReferenceEquals (owner.go, null) && !owner.go.activeInHierarchy) {
				Debug.LogError ("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add (co);
			Advance (co);
			return co;
		}

		internal static void StopCoroutines (MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var co in coroutines.Where (c => c.owner == owner && which (c)).ToList ()) {
				co.done = true;
				coroutines.Remove (co);
			}
		}

		static void Advance (Coroutine co)
		{
			while (true) {
				bool more;
				try {
					more = co.routine.MoveNext ();
				} catch (Exception e) {
					Error (e);
					more = false;
				}
				if (co.done) return;
				if (!more) {
					co.done = true;
					coroutines.Remove (co);
					foreach (var w in co.waiters.ToArray ())
						if (!w.done && w.child == co) {
							w.child = null;
							Advance (w);
						}
					return;
				}
				object y = co.routine.Current;
				if (y is IEnumerator nested && !(y is string)) y = StartCoroutine (co.owner, nested, null);
				if (y is Coroutine child) {
					if (child.done) continue;
					co.child = child;
					child.waiters.Add (co);
				} else if (y is WaitForSeconds w) {
					co.resumeTime = Time.time + w.seconds;
				} else if (y is WWW www) {
					co.www = www;
				} else {
					co.resumeFrame = frame + 1;
				}
				return;
			}
		}

		static void RunCoroutines ()
		{
			foreach (var co in coroutines.ToArray ()) {
				if (co.done || co.child != null) continue;
				if (co.owner.destroyed) {
					co.done = true;
					coroutines.Remove (co);
					continue;
				}
				if (co.www != null) {
					if (!co.www.isDone) continue;
					co.www = null;
				} else if (co.resumeTime >= 0) {
					if (Time.time < co.resumeTime) continue;
					co.resumeTime = -1;
				} else if (co.resumeFrame > frame) {
					continue;
				}
				Advance (co);
			}
		}

		// ---- Invoke ----

		internal class InvokeCall
		{
			public MonoBehaviour owner;
			public string method;
			public float due, repeat;
		}

		internal static void Invoke (MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add (new InvokeCall { owner = owner, method = method, due = Time.time + time, repeat = repeat });
		}

		static void RunInvokes ()
		{
			foreach (var call in invokes.Where (i => i.due <= Time.time).ToList ()) {
				if (call.owner.destroyed) {
					invokes.Remove (call);
					continue;
				}
				if (!ReferenceEquals (call.owner.go, null) && !call.owner.go.activeInHierarchy) continue;
				if (call.repeat > 0) call.due += call.repeat;
				else invokes.Remove (call);
				MethodInfo m = FindMethod (call.owner.GetType (), call.method, false);
				if (m != null && m.GetParameters ().Length == 0) Invoke (m, call.owner, null);
				else Debug.LogError ("Trying to Invoke method: " + call.owner.GetType ().Name + "." + call.method + " couldn't be called.");
			}
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal int resumeFrame;
		internal float resumeTime = -1;
		internal Coroutine child;
		internal WWW www;
		internal readonly List<Coroutine> waiters = new List<Coroutine> ();
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}
}
