using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

/// The game as the start runs it (example/Program.cs): a stand-in server on a free port with the game data,
/// a fresh device, the scene, frames and typed input.
public sealed class Game : IDisposable
{
	public readonly GameServer Server;
	public readonly string Save;

	/// save and serverState: the device's and the server's folders, kept for a later start (default: fresh ones).
	public Game (string save = null, Action<GameServer> configure = null, string serverState = null)
	{
		Engine.Reset ();
		Engine.Log = TextWriter.Null;
		UnityEngine.Random.InitState (1);
		GM.MyData = null;
		GM.IdentifierData = null;
		GM.resultData = null;
		GM.message = null;
		Save = save ?? Directory.CreateTempSubdirectory ().FullName;
		Server = GameServer.Start (0, DataFolder, serverState);
		configure?.Invoke (Server);
		Program.Boot (Save, "127.0.0.1:" + Server.Port, DataFolder, null, 0);
	}

	public static string DataFolder { get { return Path.Combine (Path.GetDirectoryName (Here ()), "..", "data"); } }

	static string Here ([CallerFilePath] string path = "") { return path; }

	public string Do (string line) { return Program.Do (line); }

	/// Runs frames until done holds; false if it never did within that many frames.
	public bool RunUntil (Func<bool> done, int frames = 3000)
	{
		for (int i = 0; i < frames; i++) {
			if (done ()) return true;
			Engine.Step ();
		}
		return done ();
	}

	public gameController GC { get { return GameObject.Find ("gameController").GetComponent<gameController> (); } }
	public playerController Player { get { return GameObject.Find ("playerController").GetComponent<playerController> (); } }

	/// The town is up and the hero can move.
	public bool InTown ()
	{
		return RunUntil (() => GC.dungeonStates == 0 && GC.newdungeon != null && GC.newdungeon.active && !Player.nowMoving);
	}

	public void Dispose () { Server.Dispose (); }
}
