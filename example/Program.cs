// The start: does the engine's part of starting the game. It starts the stand-in game server (or uses the one
// GAME_SERVER names) and makes it the game's HTTP proxy, builds the scene, runs frames and delivers typed input.
//
// Settings (environment variables):
//   GAME_DATA         the game data folder the server hands out (default: data)
//   GAME_SAVE         the device's storage: PlayerPrefs and downloads (default: save)
//   GAME_SERVER_STATE the server's storage (default: save/server)
//   GAME_SERVER_PORT  the port of the server it starts (default: a free port)
//   GAME_SERVER       host:port of a server already running; then none is started
//   GAME_LOG          a file for the game's log (default: standard error)
//   GAME_SEED         seeds the engine's Random, so that a run can be played again the same way (default: unseeded)
//
// Input, one command a line:
//   key NAME              a key or button ("up", "down", "left", "right", "space", "Fire1", "Fire2")
//   touch PHASE X Y       a touch (Began, Moved, Stationary, Ended, Canceled) at screen point X Y
//   click PATH            a Button's onClick ("frontCanvas/dungeonSelect/Mask/GridGroup/dungeonGroup(Clone)")
//   call OBJECT METHOD [ARG]   what a button wired in the scene would call, through SendMessage
//   frames N              run N frames (1/30 s each)
//   show PATH             print that object's subtree: names, texts, inactive ones marked, a camera's height and zoom
//   map                   the 3D world as text: the floor's cells, the hero, monsters and what stands on the floor
//   type PATH TEXT        TEXT (the rest of the line) typed into the InputField at PATH
//   drag PATH DX          a finger drags the control at PATH by DX screen units
//   quit                  the app closes (it is paused, then quits)
// A PATH names objects from a root: "a/b/c"; NAME#N is the N-th (from 1) of children so named; in double quotes
// it may hold spaces ("Main Camera").
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	public static void Main ()
	{
		string save = Environment.GetEnvironmentVariable ("GAME_SAVE") ?? "save";
		string log = Environment.GetEnvironmentVariable ("GAME_LOG");
		if (!string.IsNullOrEmpty (log)) Engine.Log = new StreamWriter (log) { AutoFlush = true };
		string seed = Environment.GetEnvironmentVariable ("GAME_SEED");
		if (!string.IsNullOrEmpty (seed)) UnityEngine.Random.InitState (int.Parse (seed));
		GameServer started = Boot (save, Environment.GetEnvironmentVariable ("GAME_SERVER"),
			Environment.GetEnvironmentVariable ("GAME_DATA") ?? "data",
			Environment.GetEnvironmentVariable ("GAME_SERVER_STATE") ?? Path.Combine (save, "server"),
			int.Parse (Environment.GetEnvironmentVariable ("GAME_SERVER_PORT") ?? "0"));
		Run (300);
		Console.WriteLine ("ready");
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine ()) != null) Console.Write (Do (line));
		started?.Dispose ();
	}

	/// Starts the stand-in server (unless server names one), makes it the game's proxy and builds the scene.
	public static GameServer Boot (string save, string server, string data, string serverState, int port)
	{
		GameServer started = null;
		if (string.IsNullOrEmpty (server)) {
			started = GameServer.Start (port, data, serverState);
			server = "127.0.0.1:" + started.Port;
		}
		WebRequest.DefaultWebProxy = new WebProxy ("http://" + server);
		Engine.DataPath = Path.GetFullPath (save);
		Scene.Build ();
		return started;
	}

	/// One typed command; returns what it prints.
	public static string Do (string line)
	{
		MatchCollection words = Regex.Matches (line, "\"[^\"]*\"|\\S+");
		string[] w = words.Select (m => m.Value.Trim ('"')).ToArray ();
		if (w.Length == 0) return "";
		var output = new StringBuilder ();
		try {
			switch (w [0]) {
			case "key":
				Engine.PressKey (w [1]);
				Run (15);
				break;
			case "touch":
				Engine.Touch (Enum.Parse<TouchPhase> (w [1]), float.Parse (w [2]), float.Parse (w [3]));
				Run (1);
				break;
			case "click":
				Find (w [1]).GetComponent<Button> ().onClick.Invoke ();
				Run (15);
				break;
			case "call":
				GameObject target = Find (w [1]);
				if (w.Length > 3) target.SendMessage (w [2], int.TryParse (w [3], out int n) ? n : (object)w [3]);
				else target.SendMessage (w [2]);
				Run (15);
				break;
			case "frames":
				Run (int.Parse (w [1]));
				break;
			case "show":
				Show (Find (w [1]).transform, "", output);
				break;
			case "map":
				World.Draw (output);
				break;
			case "type":
				Type (Find (w [1]), line.Substring (Math.Min (line.Length, words [1].Index + words [1].Length + 1)));
				Run (1);
				break;
			case "drag":
				Drag (Find (w [1]), float.Parse (w [2]));
				Run (15);
				break;
			case "quit":
				Engine.Quit ();
				break;
			default:
				output.AppendLine ("? key NAME | touch PHASE X Y | click PATH | call OBJECT METHOD [ARG] | frames N | show PATH | map | type PATH TEXT | drag PATH DX | quit");
				break;
			}
		} catch (Exception e) {
			output.AppendLine ("! " + e.Message);
		}
		return output.ToString ();
	}

	public static void Run (int frames)
	{
		for (int i = 0; i < frames && !Engine.QuitRequested; i++) Engine.Step ();
	}

	/// A path from an active object found by name; inactive objects below it are found too. NAME#N is the N-th
	/// (from 1) of the children so named.
	public static GameObject Find (string path)
	{
		string[] p = path.Split ('/');
		GameObject root = GameObject.Find (p [0]);
		Transform t = root == null ? null : root.transform;
		for (int i = 1; i < p.Length && t != null; i++) {
			string[] n = p [i].Split ('#');
			t = n.Length == 1 ? t.Find (p [i]) : t.Cast<Transform> ().Where (c => c.name == n [0] && c.gameObject != null).ElementAtOrDefault (int.Parse (n [1]) - 1);
		}
		if (t == null) throw new Exception ("no object " + path);
		return t.gameObject;
	}

	/// Typing into an InputField: its text, which its Text child shows.
	static void Type (GameObject field, string text)
	{
		field.GetComponent<InputField> ().text = text;
		field.transform.Find ("Text").GetComponent<Text> ().text = text;
	}

	/// A finger on the control, moved by dx in five frames and lifted: the drag handlers get each step.
	static void Drag (GameObject control, float dx)
	{
		var pointer = new PointerEventData { position = control.transform.position };
		Vector2 from = pointer.position;
		Engine.Touch (TouchPhase.Began, from.x, from.y);
		Run (1);
		foreach (var h in control.GetComponents<IBeginDragHandler> ()) h.OnBeginDrag (pointer);
		for (int i = 1; i <= 5; i++) {
			pointer.position = from + new Vector2 (dx * i / 5, 0);
			Engine.Touch (i < 5 ? TouchPhase.Moved : TouchPhase.Ended, pointer.position.x, pointer.position.y);
			Run (1);
			foreach (var h in control.GetComponents<IDragHandler> ()) h.OnDrag (pointer);
		}
		foreach (var h in control.GetComponents<IEndDragHandler> ()) h.OnEndDrag (pointer);
	}

	static void Show (Transform t, string indent, StringBuilder output)
	{
		GameObject g = t.gameObject;
		if (g == null) return;
		Text text = g.GetComponents<Text> ().FirstOrDefault ();
		InputField input = g.GetComponents<InputField> ().FirstOrDefault ();
		Camera cam = g.GetComponents<Camera> ().FirstOrDefault ();
		output.AppendLine (indent + g.name + (g.activeSelf ? "" : " (off)")
			+ (text != null && text.text != "" ? ": " + text.text : "")
			+ (input != null ? " [" + input.text + "]" : "")
			+ (cam != null ? "  camera height " + t.position.y.ToString ("0.#") + " zoom " + cam.orthographicSize.ToString ("0.#") : "")
			+ (g.GetComponents<Button> ().Length > 0 ? " (button)" : "")
			+ (g.GetComponents<Selectable> ().Any (b => !b.interactable) ? " (disabled)" : ""));
		foreach (Transform child in t) Show (child, indent + "  ", output);
	}
}
