// Stand-in for the Unity engine: the built-in components and assets. They hold values; nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		internal static readonly byte[] BlankPng = Convert.FromBase64String (
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
		public Texture2D () { }
		public Texture2D (int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// Unity decodes PNG or JPG into the texture; this only reads the size from a PNG header
		/// and gives false for anything else.
		/// </summary>
		public bool LoadImage (byte[] data)
		{
			if (data == null || data.Length < 24 || data [1] != 'P' || data [2] != 'N' || data [3] != 'G') return false;
			width = (data [16] << 24) | (data [17] << 16) | (data [18] << 8) | data [19];
			height = (data [20] << 24) | (data [21] << 16) | (data [22] << 8) | data [23];
			return true;
		}
	}

	public class Sprite : Object { }
	public class Font : Object { }
	public class AudioClip : Object { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Vector2 mainTextureOffset;
		public Material () { }
		public Material (Material source) { color = source.color; mainTextureOffset = source.mainTextureOffset; name = source.name; }
		/// <summary>
		/// The property name is ignored: any offset goes to mainTextureOffset.
		/// </summary>
		public void SetTextureOffset (string propertyName, Vector2 offset) { mainTextureOffset = offset; }
	}

	public class Mesh : Object
	{
		public int parts;
		public void CombineMeshes (CombineInstance[] combine) { parts = combine.Length; }
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh ()); } set { sharedMesh = value; } }
	}

	public class Renderer : Component
	{
		Material own;
		public Material sharedMaterial;
		public bool enabled = true;
		// as in Unity, the first read of material gives this renderer its own copy
		public Material material {
			get { return own ?? (own = sharedMaterial == null ? new Material () : new Material (sharedMaterial)); }
			set { own = value; }
		}
	}
	public class MeshRenderer : Renderer { }

	public class Collider : Component
	{
		public bool enabled = true;
	}
	public class BoxCollider : Collider { }

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5;
		public static Camera main {
			get {
				GameObject g = GameObject.FindWithTag ("MainCamera");
				return g == null ? null : g.GetComponent<Camera> ();
			}
		}
		// a plain orthographic projection onto a Screen.width x Screen.height screen
		public Vector3 WorldToScreenPoint (Vector3 p)
		{
			Vector3 local = Quaternion.Inverse (transform.rotation) * (p - transform.position);
			float unit = Screen.height / (2f * Mathf.Max (orthographicSize, 0.01f));
			return new Vector3 (Screen.width / 2f + local.x * unit, Screen.height / 2f + local.y * unit, local.z);
		}
	}

	public enum LightType { Spot, Directional, Point, Area }

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1;
		public float range = 10;
		public LightType type = LightType.Point;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Pause or Stop; in Unity a non-looping clip turns it false
		/// when it ends.
		/// </summary>
		public void Play () { isPlaying = true; }
		public void Pause () { isPlaying = false; }
		public void Stop () { isPlaying = false; }
		public void PlayOneShot (AudioClip c) { }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; } = true;	// plays on awake, as Unity's default
		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
	}

	public struct AnimatorStateInfo
	{
	}

	/// Keeps the parameters set and the state asked for.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object> ();
		public float speed = 1;
		public string state;
		public bool playing = true;

		public void SetBool (string name, bool value) { parameters [name] = value; }
		public bool GetBool (string name) { return parameters.TryGetValue (name, out object v) && v is bool b && b; }
		[Obsolete] public void Stop () { playing = false; }
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public static class RectTransformUtility
	{
		/// <summary>
		/// Unity projects through the camera and can give false; this ignores the camera, always
		/// gives true and subtracts the rect's position.
		/// </summary>
		public static bool ScreenPointToLocalPointInRectangle (RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 p = rect == null ? Vector3.zero : rect.position;
			localPoint = new Vector2 (screenPoint.x - p.x, screenPoint.y - p.y);
			return true;
		}
	}
}
