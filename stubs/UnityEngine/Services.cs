// Stand-in for the Unity engine: Time, Input, Debug, PlayerPrefs, Application, Resources, WWW and the other services.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get { return scale; } set { scale = value; } }

		internal static void Advance (float dt)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * scale;
			time += deltaTime;
			realtimeSinceStartup += dt;
		}
		internal static void Reset () { scale = 1f; deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<string> queued = new HashSet<string> ();
		static HashSet<string> down = new HashSet<string> (), up = new HashSet<string> ();
		static Touch? queuedTouch, touch;

		public static bool GetKey (string name) { return down.Contains (name); }
		/// <summary>
		/// In Unity, GetKey stays true while a key is held and GetKeyDown is true only on the frame
		/// it was pressed. In this stub, down holds just the keys pressed for the current frame, so
		/// both calls give the same answer.
		/// </summary>
		public static bool GetKeyDown (string name) { return down.Contains (name); }
		public static bool GetButton (string name) { return down.Contains (name); }
		public static bool GetButtonDown (string name) { return down.Contains (name); }
		public static bool GetButtonUp (string name) { return up.Contains (name); }
		/// <summary>
		/// In this stub there is never a joystick, whatever is connected.
		/// </summary>
		public static string[] GetJoystickNames () { return new string[0]; }
		public static int touchCount { get { return touch.HasValue ? 1 : 0; } }
		public static Touch GetTouch (int index) { return touch.Value; }
		public static Vector3 mousePosition { get; private set; }

		internal static void Press (string name) { queued.Add (name); }
		internal static void SetTouch (TouchPhase phase, Vector2 position)
		{
			queuedTouch = new Touch { phase = phase, position = position };
			mousePosition = position;
		}
		internal static void NextFrame ()
		{
			up = down;
			down = new HashSet<string> (queued);
			queued.Clear ();
			touch = queuedTouch;
			queuedTouch = null;
		}
		internal static void Reset ()
		{
			queued.Clear ();
			down.Clear ();
			up.Clear ();
			touch = queuedTouch = null;
		}
	}

	public static class Debug
	{
		public static void Log (object message) { Engine.Log.WriteLine (message); }
		public static void LogError (object message) { Engine.Log.WriteLine ("Error: " + message); }
		public static void LogException (Exception e) { Engine.Error (e); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static Dictionary<string, string> Values {
			get {
				string file = Path.Combine (Application.persistentDataPath, "PlayerPrefs.json");
				if (values == null || loadedFrom != file) {
					loadedFrom = file;
					values = File.Exists (file) ? JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (file)) : new Dictionary<string, string> ();
				}
				return values;
			}
		}
		static void Set (string key, string value)
		{
			Values [key] = value;
			// Every Set writes the file at once, whereas Unity writes its preferences to disk on
			// Save or when the application quits.
			Save ();
		}
		public static void Save ()
		{
			Directory.CreateDirectory (Application.persistentDataPath);
			File.WriteAllText (loadedFrom, JsonSerializer.Serialize (Values));
		}
		internal static void Reload () { values = null; }

		public static bool HasKey (string key) { return Values.ContainsKey (key); }
		public static void DeleteKey (string key) { if (Values.Remove (key)) Save (); }
		public static void SetInt (string key, int value) { Set (key, "i" + value); }
		public static void SetFloat (string key, float value) { Set (key, "f" + value.ToString ("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetString (string key, string value) { Set (key, "s" + value); }
		public static int GetInt (string key, int defaultValue = 0)
		{
			return Values.TryGetValue (key, out string v) && v [0] == 'i' ? int.Parse (v.Substring (1)) : defaultValue;
		}
		public static float GetFloat (string key, float defaultValue = 0)
		{
			return Values.TryGetValue (key, out string v) && v [0] == 'f' ? float.Parse (v.Substring (1), System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
		}
		public static string GetString (string key, string defaultValue = "")
		{
			return Values.TryGetValue (key, out string v) && v [0] == 's' ? v.Substring (1) : defaultValue;
		}
	}

	public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public enum SystemLanguage { Japanese, English }

	public static class Application
	{
		public static string persistentDataPath { get { return Engine.DataPath; } }
		/// <summary>
		/// This stub always reports Android, and English below, whatever machine it runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		/// <summary>
		/// This stub only sets a flag and logs the call; the process is not ended here.
		/// </summary>
		public static void Quit () { Engine.QuitRequested = true; Debug.Log ("Application.Quit"); }
		public static void OpenURL (string url) { Debug.Log ("Application.OpenURL " + url); }
		public static void CaptureScreenshot (string filename)
		{
			Directory.CreateDirectory (persistentDataPath);
			// The screenshot written is always the same blank PNG, since nothing is drawn.
			File.WriteAllBytes (Path.Combine (persistentDataPath, filename), Texture2D.BlankPng);
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int sleepTimeout;
		public static int width = 1080, height = 1920;
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString (); } }
	}

	public static class QualitySettings
	{
		public static int level;
		public static void SetQualityLevel (int index, bool applyExpensiveChanges) { level = index; }
	}

	public static class RenderSettings
	{
		public static Color ambientLight;
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public static class Resources
	{
		public static Object Load (string path) { return Engine.Load (path, null); }
		public static Object Load (string path, Type systemTypeInstance) { return Engine.Load (path, systemTypeInstance); }
		public static Object GetBuiltinResource (Type type, string path) { return Engine.Load (path, type); }
		/// <summary>
		/// In this stub the call does nothing, whereas Unity frees the assets that are no longer
		/// referenced.
		/// </summary>
		public static void UnloadUnusedAssets () { }
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>> ();
		public void AddField (string fieldName, string value) { fields.Add (new KeyValuePair<string, string> (fieldName, value)); }
		public void AddField (string fieldName, int i) { AddField (fieldName, i.ToString ()); }
	}

	/// Real HTTP, through the same proxy setting as the game's HttpWebRequest (WebRequest.DefaultWebProxy).
	public class WWW : IDisposable
	{
		readonly Task task;
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return task.IsCompleted; } }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString (bytes); } }
		public string url { get; private set; }
		public Texture2D texture {
			get {
				var t = new Texture2D (2, 2);
				if (bytes != null) t.LoadImage (bytes);
				return t;
			}
		}

		public WWW (string url) : this (url, (WWWForm)null) { }
		public WWW (string url, WWWForm form)
		{
			this.url = url;
			task = Fetch (form);
		}

		async Task Fetch (WWWForm form)
		{
			try {
				if (url.StartsWith ("file://")) {
					bytes = File.ReadAllBytes (url.Substring (7));
					return;
				}
				using (var handler = new HttpClientHandler { Proxy = WebRequest.DefaultWebProxy, UseProxy = WebRequest.DefaultWebProxy != null })
				using (var client = new HttpClient (handler)) {
					client.Timeout = TimeSpan.FromSeconds (10);
					HttpResponseMessage res = form == null ? await client.GetAsync (url)
						: await client.PostAsync (url, new FormUrlEncodedContent (form.fields));
					bytes = await res.Content.ReadAsByteArrayAsync ();
					if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			} catch (Exception e) {
				error = e.Message;
			}
		}

		public void Dispose () { }
	}

	/// Stands in for Unity's bridge to an Android Java plug-in: a call is written to the log.
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;
		/// <summary>
		/// The constructor arguments are ignored, and no Java object is created.
		/// </summary>
		public AndroidJavaObject (string className, params object[] args) { this.className = className; }
		public void Call (string methodName, params object[] args)
		{
			Debug.Log ("AndroidJavaObject " + className + "." + methodName + "(" + string.Join (", ", args) + ")");
		}
		public void Dispose () { }
	}

	[AttributeUsage (AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage (AttributeTargets.Field)] public class SerializeField : Attribute { }
	/// <summary>
	/// The type is ignored, whereas Unity adds the required component to the object.
	/// </summary>
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent (Type type) { } }
}
