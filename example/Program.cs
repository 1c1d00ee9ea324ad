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
//
// Input, one command a line:
//   key NAME              a key or button ("up", "down", "left", "right", "space", "Fire1", "Fire2")
//   touch PHASE X Y       a touch (Began, Moved, Stationary, Ended, Canceled) at screen point X Y
//   click PATH            a Button's onClick ("frontCanvas/dungeonSelect/Mask/GridGroup/dungeonGroup(Clone)")
//   call OBJECT METHOD [ARG]   what a button wired in the scene would call, through SendMessage
//   frames N              run N frames (1/30 s each)
//   show PATH             print that object's subtree: names, texts, inactive ones marked
//   quit                  the app closes (it is paused, then quits)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main ()
	{
		string save = Environment.GetEnvironmentVariable ("GAME_SAVE") ?? "save";
		string log = Environment.GetEnvironmentVariable ("GAME_LOG");
		if (!string.IsNullOrEmpty (log)) Engine.Log = new StreamWriter (log) { AutoFlush = true };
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
		string[] w = line.Trim ().Split (' ', StringSplitOptions.RemoveEmptyEntries);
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
			case "quit":
				Engine.Quit ();
				break;
			default:
				output.AppendLine ("? key NAME | touch PHASE X Y | click PATH | call OBJECT METHOD [ARG] | frames N | show PATH | quit");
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

	/// A path from an active object found by name; inactive objects below it are found too.
	public static GameObject Find (string path)
	{
		string[] p = path.Split ('/', 2);
		GameObject root = GameObject.Find (p [0]);
		Transform t = root == null ? null : p.Length == 1 ? root.transform : root.transform.Find (p [1]);
		if (t == null) throw new Exception ("no object " + path);
		return t.gameObject;
	}

	static void Show (Transform t, string indent, StringBuilder output)
	{
		GameObject g = t.gameObject;
		if (g == null) return;
		Text text = g.GetComponents<Text> ().FirstOrDefault ();
		InputField input = g.GetComponents<InputField> ().FirstOrDefault ();
		output.AppendLine (indent + g.name + (g.activeSelf ? "" : " (off)")
			+ (text != null && text.text != "" ? ": " + text.text : "")
			+ (input != null ? " [" + input.text + "]" : "")
			+ (g.GetComponents<Button> ().Length > 0 ? " (button)" : ""));
		foreach (Transform child in t) Show (child, indent + "  ", output);
	}
}
