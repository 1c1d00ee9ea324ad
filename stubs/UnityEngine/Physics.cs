// Stand-in for the Unity engine: physics, the plainest that lets the game's own code make its contacts and rays.
//
// The rule: an object has a collider when it carries a script of the game (a MonoBehaviour of src/, the
// Assembly-CSharp): the hero, monsters, bosses, gimmicks, traps, items and shots. It gets a BoxCollider with its
// first script; floors and other props carry no script and have none, but for a prefab that carries a collider of its
// own (the start gives one to the walls' map chips, so that shots stop at walls). The collider is a column over the
// object's position, 1 unit square (Unity's default box) times the object's x and z scale, of any height: the game is
// played on one floor of 1.6-unit cells, so things on different cells stay 0.6 apart and never touch, and a shot, a
// blast or a boss drawn higher up still meets what is on its cell. Inactive and destroyed objects and disabled
// colliders take no part.
// - Contacts, checked once a frame after Update, coroutines, tweens and destroys (Engine.Step): OnTriggerEnter(Collider
//   other) is raised on each component that declares it when its object's collider starts to overlap another's.
// - Particles: a playing ParticleSystem's particles fly one cell (1.6) along its object's forward; the first collider
//   on that way gets OnParticleCollision(the particle object) when it comes into them, and the particle object gets
//   OnParticleCollision(the one hit).
// - Raycast meets the nearest column that the ray enters within maxDistance (measured along the ray) on a layer of the
//   mask; as in Unity a ray that starts inside a column does not meet it (so a ray straight up or down meets none).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		const float Side = 1f, Flight = 1.6f;
		static HashSet<(Object, Object)> touching = new HashSet<(Object, Object)> ();

		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast (origin, direction, out hitInfo, maxDistance, ~(1 << 2));	// all but "Ignore Raycast"
		}
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			Vector3 d = direction.normalized;
			hitInfo = new RaycastHit ();
			float nearest = maxDistance;
			foreach (Collider c in Colliders ().Where (c => (layerMask & (1 << c.go.layer)) != 0)) {
				float enter = float.NegativeInfinity, leave = float.PositiveInfinity;
				Vector3 p = c.transform.position, s = c.transform.lossyScale;
				Slab (origin.x, d.x, p.x, Side * Mathf.Abs (s.x) / 2, ref enter, ref leave);
				Slab (origin.z, d.z, p.z, Side * Mathf.Abs (s.z) / 2, ref enter, ref leave);
				if (enter >= 0 && enter <= leave && enter <= nearest) {
					nearest = enter;
					hitInfo.collider = c;
				}
			}
			return hitInfo.collider != null;
		}

		// narrows [enter, leave] to where the ray is within half of centre on one axis
		static void Slab (float origin, float dir, float centre, float half, ref float enter, ref float leave)
		{
			if (dir == 0) {
				if (Mathf.Abs (origin - centre) >= half) enter = float.PositiveInfinity;
				return;
			}
			float a = (centre - half - origin) / dir, b = (centre + half - origin) / dir;
			enter = Mathf.Max (enter, Mathf.Min (a, b));
			leave = Mathf.Min (leave, Mathf.Max (a, b));
		}

		static List<Collider> Colliders () { return Live<Collider> (c => c.enabled); }

		static List<T> Live<T> (Func<T, bool> on) where T : Component
		{
			var found = new List<T> ();
			foreach (GameObject g in Engine.objects)
				foreach (Component c in g.components)
					if (c is T t && on (t) && !c.destroyed && g.activeInHierarchy) found.Add (t);
			return found;
		}

		static bool Overlap (Collider a, Collider b)
		{
			Vector3 pa = a.transform.position, pb = b.transform.position, sa = a.transform.lossyScale, sb = b.transform.lossyScale;
			return Mathf.Abs (pa.x - pb.x) < Side * (Mathf.Abs (sa.x) + Mathf.Abs (sb.x)) / 2
				&& Mathf.Abs (pa.z - pb.z) < Side * (Mathf.Abs (sa.z) + Mathf.Abs (sb.z)) / 2;
		}

		/// The rule: a script of the game gives its object a collider.
		internal static void Give (MonoBehaviour script)
		{
			if (script.GetType ().Assembly.GetName ().Name == "Assembly-CSharp" && script.go.GetComponents<Collider> ().Length == 0)
				script.go.components.Add (new BoxCollider { go = script.go });
		}

		/// Raises the contacts that began this frame.
		internal static void Step ()
		{
			var now = new HashSet<(Object, Object)> ();
			List<Collider> all = Colliders ();
			foreach (Collider a in all.Where (a => Declares (a.go, "OnTriggerEnter")))
				foreach (Collider b in all.Where (b => b.go != a.go && Overlap (a, b)))
					if (now.Add ((a, b)) && !touching.Contains ((a, b))) Engine.Send (a.go, "OnTriggerEnter", b, true, false);
			foreach (ParticleSystem p in Live<ParticleSystem> (p => p.isPlaying)) {
				if (!Raycast (p.transform.position, p.transform.forward, out RaycastHit hit, Flight) || !now.Add ((p, hit.collider)) || touching.Contains ((p, hit.collider))) continue;
				if (Declares (hit.collider.go, "OnParticleCollision")) Engine.Send (hit.collider.go, "OnParticleCollision", p.go, true, false);
				if (Declares (p.go, "OnParticleCollision")) Engine.Send (p.go, "OnParticleCollision", hit.collider.go, true, false);
			}
			touching = now;
		}

		static bool Declares (GameObject g, string method)
		{
			return g.components.OfType<MonoBehaviour> ().Any (mb => !mb.destroyed && Engine.FindMethod (mb.GetType (), method, true) != null);
		}

		internal static void Reset () { touching.Clear (); }
	}

	public static class LayerMask
	{
		static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "BossRaft" };
		public static int NameToLayer (string name) { return layers.IndexOf (name); }
		public static int GetMask (params string[] names)
		{
			int mask = 0;
			foreach (var n in names) if (NameToLayer (n) >= 0) mask |= 1 << NameToLayer (n);
			return mask;
		}
	}
}
