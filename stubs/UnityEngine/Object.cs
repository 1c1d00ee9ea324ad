// Stand-in for the Unity engine: Object, GameObject, Component and MonoBehaviour (the scene graph and its lifecycle).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;

		public virtual string name { get { return objectName ?? ""; } set { objectName = value; } }

		internal virtual bool Alive { get { return !destroyed; } }

		static bool IsAlive (Object o) { return !ReferenceEquals (o, null) && o.Alive; }

		public static bool operator == (Object a, Object b)
		{
			bool an = !IsAlive (a), bn = !IsAlive (b);
			if (an || bn) return an && bn;
			return ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return IsAlive (o); }
		public override bool Equals (object o) { return o is Object ob ? this == ob : (o == null && !Alive); }
		public override int GetHashCode () { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode (this); }
		/// <summary>
		/// Gives only the name, unlike Unity, which adds the type in parentheses after it.
		/// </summary>
		public override string ToString () { return name; }

		public static void Destroy (Object obj) { Destroy (obj, 0f); }
		public static void Destroy (Object obj, float t) { if (!ReferenceEquals (obj, null)) Engine.ScheduleDestroy (obj, t); }

		public static Object Instantiate (Object original) { return Engine.Clone (original, null, null); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) { return Engine.Clone (original, position, rotation); }
		public static T Instantiate<T> (T original) where T : Object { return (T)Engine.Clone (original, null, null); }
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone (original, position, rotation); }

		internal Object ShallowCopy () { return (Object)MemberwiseClone (); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		internal bool activeFlag = true;
		internal bool placeholder;	// stands for scene or prefab content: Find makes what is missing, GetComponent adds
		internal bool onDemand;		// made by a Find that found nothing: equal to null until it holds something or is shown or hidden
		internal bool asset;		// a Resources asset, not part of the scene
		string tagName = "Untagged";
		public int layer;

		public GameObject () : this ("New Game Object") { }
		public GameObject (string name)
		{
			this.name = name;
			// Every object gets a RectTransform here, unlike Unity, where a plain GameObject gets
			// a Transform, so casting transform to RectTransform never fails in this stub.
			var t = new RectTransform ();
			t.go = this;
			components.Add (t);
			Engine.objects.Add (this);
		}

		internal bool InAsset { get { return transform.root.go.asset; } }
		internal bool Empty { get { return components.Count <= 1 && transform.children.Count == 0; } }
		internal override bool Alive { get { return !destroyed && !(onDemand && Empty); } }

		public Transform transform { get { return (Transform)components [0]; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted, and CompareTag only compares strings, unlike Unity, which throws
		/// for a tag that is not defined.
		/// </summary>
		public string tag { get { return tagName; } set { tagName = value; } }
		public bool CompareTag (string t) { return tagName == t; }

		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy {
			get {
				if (destroyed) return false;
				for (Transform t = transform; !ReferenceEquals (t, null); t = t.parentRaw) {
					if (!t.go.activeFlag) return false;
					if (ReferenceEquals (t.parentRaw, null) && t.go.asset) return false;
				}
				return true;
			}
		}
		[Obsolete] public bool active { get { return activeSelf; } set { SetActive (value); } }
		public void SetActive (bool value)
		{
			onDemand = false;
			if (activeFlag == value) return;
			Engine.ChangeActivity (this, () => activeFlag = value);
		}

		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }
		public Component AddComponent (Type type) { return Add (type, Engine.frame == 0); }
		// wire: its fields are filled as the scene would have them, for the scene as built before the first frame, a
		// prefab's registered classes and a component a placeholder is asked for; not for the game's AddComponent in play
		internal Component Add (Type type, bool wire)
		{
			if (typeof (Transform).IsAssignableFrom (type)) return transform;
			var c = (Component)Activator.CreateInstance (type);
			c.go = this;
			components.Add (c);
			if (placeholder && wire) Engine.Wire (c);
			Engine.Added (c);
			return c;
		}

		public T GetComponent<T> () { return (T)(object)GetComponent (typeof (T)); }
		public Component GetComponent (Type type)
		{
			foreach (var c in components)
				if (type.IsInstanceOfType (c) && !c.destroyed) return c;
			if (placeholder && !destroyed && !type.IsAbstract && !type.IsInterface && typeof (Component).IsAssignableFrom (type))
				return Add (type, true);
			return null;
		}
		public Component GetComponent (string type)
		{
			Type t = Engine.FindType (type);
			return ReferenceEquals (t, null) ? null : GetComponent (t);
		}
		public T[] GetComponents<T> () { return components.Where (c => c is T && !c.destroyed).Cast<T> ().ToArray (); }
		public T GetComponentInChildren<T> () { return transform.FirstInChildren<T> (); }
		public T[] GetComponentsInChildren<T> () { return transform.AllInChildren<T> (false); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) { return transform.AllInChildren<T> (includeInactive); }
		public T GetComponentInParent<T> () { return transform.FirstInParent<T> (); }

		public void SendMessage (string methodName) { Engine.Send (this, methodName, null, false, false); }
		public void SendMessage (string methodName, object value) { Engine.Send (this, methodName, value, true, false); }
		public void BroadcastMessage (string methodName) { Engine.Send (this, methodName, null, false, true); }
		public void BroadcastMessage (string methodName, object value) { Engine.Send (this, methodName, value, true, true); }

		public static GameObject Find (string name) { return Engine.Find (name); }
		public static GameObject FindWithTag (string tag) { return Engine.FindWithTag (tag).FirstOrDefault (); }
		public static GameObject[] FindGameObjectsWithTag (string tag) { return Engine.FindWithTag (tag).ToArray (); }
	}

	public class Component : Object
	{
		internal GameObject go;

		internal override bool Alive {
			get {
				if (destroyed) return false;
				if (ReferenceEquals (go, null)) return true;
				return this is Transform ? go.Alive : !go.destroyed;
			}
		}

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return ReferenceEquals (go, null) ? null : go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public override string name { get { return ReferenceEquals (go, null) ? base.name : go.name; } set { if (ReferenceEquals (go, null)) base.name = value; else go.name = value; } }
		public bool CompareTag (string t) { return go.CompareTag (t); }

		public T GetComponent<T> () { return go.GetComponent<T> (); }
		public Component GetComponent (Type type) { return go.GetComponent (type); }
		public Component GetComponent (string type) { return go.GetComponent (type); }
		public T[] GetComponents<T> () { return go.GetComponents<T> (); }
		public T GetComponentInChildren<T> () { return go.GetComponentInChildren<T> (); }
		public T[] GetComponentsInChildren<T> () { return go.GetComponentsInChildren<T> (); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) { return go.GetComponentsInChildren<T> (includeInactive); }
		public T GetComponentInParent<T> () { return go.GetComponentInParent<T> (); }

		public void SendMessage (string methodName) { go.SendMessage (methodName); }
		public void SendMessage (string methodName, object value) { go.SendMessage (methodName, value); }
		public void BroadcastMessage (string methodName) { go.BroadcastMessage (methodName); }
		public void BroadcastMessage (string methodName, object value) { go.BroadcastMessage (methodName, value); }
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;
		public bool enabled {
			get { return enabledFlag; }
			set {
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (this is MonoBehaviour mb && !ReferenceEquals (go, null) && go.activeInHierarchy && mb.awoken)
					Engine.Call (mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine (IEnumerator routine) { return Engine.StartCoroutine (this, routine, null); }
		public Coroutine StartCoroutine (string methodName) { return StartCoroutine (methodName, null); }
		public Coroutine StartCoroutine (string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod (GetType (), methodName, value != null);
			if (m == null) {
				Debug.LogError ("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType ().Name);
				return null;
			}
			var routine = (IEnumerator)m.Invoke (this, m.GetParameters ().Length == 0 ? null : new object[] { value });
			return Engine.StartCoroutine (this, routine, methodName);
		}
		public void StopCoroutine (Coroutine routine) { Engine.StopCoroutines (this, c => c == routine); }
		public void StopCoroutine (IEnumerator routine) { Engine.StopCoroutines (this, c => c.routine == routine); }
		public void StopCoroutine (string methodName) { Engine.StopCoroutines (this, c => c.methodName == methodName); }
		public void StopAllCoroutines () { Engine.StopCoroutines (this, c => true); }

		public void Invoke (string methodName, float time) { Engine.Invoke (this, methodName, time, -1f); }
		public void InvokeRepeating (string methodName, float time, float repeatRate) { Engine.Invoke (this, methodName, time, repeatRate); }
		public void CancelInvoke () { Engine.invokes.RemoveAll (i => i.owner == this); }
		public void CancelInvoke (string methodName) { Engine.invokes.RemoveAll (i => i.owner == this && i.method == methodName); }

	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentRaw;
		internal readonly List<Transform> children = new List<Transform> ();
		Vector3 lpos;
		Quaternion lrot = Quaternion.identity;
		Vector3 lscale = Vector3.one;

		public Vector3 localPosition { get { return lpos; } set { lpos = value; } }
		public Quaternion localRotation { get { return lrot; } set { lrot = value; } }
		public Vector3 localScale { get { return lscale; } set { lscale = value; } }
		public Vector3 localEulerAngles { get { return lrot.eulerAngles; } set { lrot = Quaternion.Euler (value); } }
		public Vector3 lossyScale { get { return ReferenceEquals (parentRaw, null) ? lscale : Vector3.Scale (parentRaw.lossyScale, lscale); } }

		public Vector3 position {
			get { return ReferenceEquals (parentRaw, null) ? lpos : parentRaw.TransformPoint (lpos); }
			set { lpos = ReferenceEquals (parentRaw, null) ? value : parentRaw.InverseTransformPoint (value); }
		}
		public Quaternion rotation {
			get { return ReferenceEquals (parentRaw, null) ? lrot : parentRaw.rotation * lrot; }
			set { lrot = ReferenceEquals (parentRaw, null) ? value : Quaternion.Inverse (parentRaw.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler (value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		/// <summary>
		/// Scales by lossyScale, then rotates, then adds position, unlike Unity, which uses the
		/// full local-to-world matrix; results differ where a rotated child sits under a
		/// non-uniformly scaled ancestor.
		/// </summary>
		public Vector3 TransformPoint (Vector3 p) { return position + rotation * Vector3.Scale (lossyScale, p); }
		public Vector3 InverseTransformPoint (Vector3 p)
		{
			Vector3 s = lossyScale, v = Quaternion.Inverse (rotation) * (p - position);
			return new Vector3 (s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}
		public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS (position, rotation, lossyScale); } }

		public void Rotate (Vector3 eulers) { lrot = lrot * Quaternion.Euler (eulers); }
		public void LookAt (Transform target) { LookAt (target.position); }
		public void LookAt (Vector3 target)
		{
			Vector3 d = target - position;
			if (d.magnitude > 0) rotation = Quaternion.LookRotation (d);
		}

		public Transform parent { get { return parentRaw; } set { SetParent (value, true); } }
		public void SetParent (Transform p) { SetParent (p, true); }
		public void SetParent (Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals (p, parentRaw)) return;
			Vector3 wp = position;
			Quaternion wr = rotation;
			Engine.ChangeActivity (go, () => {
				if (!ReferenceEquals (parentRaw, null)) parentRaw.children.Remove (this);
				parentRaw = p;
				if (!ReferenceEquals (p, null)) p.children.Add (this);
			});
			if (worldPositionStays) {
				position = wp;
				rotation = wr;
			}
		}
		public Transform root { get { Transform t = this; while (!ReferenceEquals (t.parentRaw, null)) t = t.parentRaw; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild (int index) { return children [index]; }
		public IEnumerator GetEnumerator () { return children.ToArray ().GetEnumerator (); }

		public Transform Find (string path)
		{
			Transform t = this;
			foreach (string part in path.Split ('/')) {
				if (part.Length == 0) continue;
				Transform next = t.Child (part);
				if (ReferenceEquals (next, null)) return null;
				t = next;
			}
			return t;
		}
		[Obsolete] public Transform FindChild (string path) { return Find (path); }

		// the child named so, a real one before a made-on-demand one; made on demand under a placeholder
		internal Transform Child (string name)
		{
			Transform empty = null;
			foreach (var c in children) {
				if (c.go.destroyed || c.go.name != name) continue;
				if (c.go.Alive) return c;
				if (ReferenceEquals (empty, null)) empty = c;
			}
			if (!ReferenceEquals (empty, null)) return empty;
			if (!go.placeholder || go.destroyed) return null;
			var made = new GameObject (name) { placeholder = true, onDemand = true };
			made.transform.SetParent (this, false);
			return made.transform;
		}

		internal IEnumerable<Transform> Subtree ()
		{
			yield return this;
			foreach (var c in children.ToArray ())
				foreach (var d in c.Subtree ()) yield return d;
		}
		internal T FirstInChildren<T> ()
		{
			foreach (var t in Subtree ()) {
				if (!t.go.activeInHierarchy && t != this) continue;
				var c = t.go.components.FirstOrDefault (x => x is T && !x.destroyed);
				if (!ReferenceEquals (c, null)) return (T)(object)c;
			}
			return go.placeholder ? go.GetComponent<T> () : default (T);
		}
		internal T[] AllInChildren<T> (bool includeInactive)
		{
			return Subtree ().Where (t => includeInactive || t.go.activeInHierarchy)
				.SelectMany (t => t.go.components).Where (c => c is T && !c.destroyed).Cast<T> ().ToArray ();
		}
		internal T FirstInParent<T> ()
		{
			// Inactive objects are searched too, unlike Unity's GetComponentInParent without
			// includeInactive, which skips them.
			for (Transform t = this; !ReferenceEquals (t, null); t = t.parentRaw) {
				var c = t.go.components.FirstOrDefault (x => x is T && !x.destroyed);
				if (!ReferenceEquals (c, null)) return (T)(object)c;
			}
			return default (T);
		}
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// Reads and writes localPosition directly, unlike Unity, where anchoredPosition is
		/// measured from the anchors and pivot; sizeDelta and the anchor, pivot and offset fields
		/// are plain fields that move nothing in this stub.
		/// </summary>
		public Vector2 anchoredPosition { get { return new Vector2 (localPosition.x, localPosition.y); } set { localPosition = new Vector3 (value.x, value.y, localPosition.z); } }
		public Vector2 sizeDelta;
		public Vector2 anchorMin, anchorMax, pivot, offsetMin, offsetMax;
	}
}
