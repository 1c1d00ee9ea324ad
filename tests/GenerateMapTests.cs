using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// The floors of a run as the player meets them: the stone gate of the town, arrow keys, and what lies on a floor.
static class Floor
{
	static readonly string[] Keys = { "up", "down", "left", "right" };
	static readonly int[] DX = { 0, 0, -1, 1 }, DY = { -1, 1, 0, 0 };

	public static dungeonController D (Game g) { return g.GC.newdungeon; }

	public static int Action (Game g, int xy)
	{
		int ev = D (g).map.events [xy];
		return ev == 0 ? 0 : D (g).eventTableData [ev - 1].eventActions [0].action;
	}

	/// The cells whose event has that action (and, if given, that first option).
	public static List<int> Cells (Game g, int action, int op0 = -1)
	{
		var cells = new List<int> ();
		for (int xy = 0; xy < D (g).map.events.Length; xy++)
			if (Action (g, xy) == action && (op0 == -1 || D (g).eventTableData [D (g).map.events [xy] - 1].eventActions [0].option [0] == op0)) cells.Add (xy);
		return cells;
	}

	public static GameObject Front (string path) { return GameObject.Find ("frontCanvas").transform.Find (path).gameObject; }
	public static string Text (string path) { return GameObject.Find (path.Split ('/') [0]).transform.Find (path.Substring (path.IndexOf ('/') + 1)).GetComponent<Text> ().text; }
	/// The dialog is up and takes an answer (its opening has ended and stopped the time).
	public static bool DialogOpen () { return Front ("dialog").activeSelf && Time.timeScale == 0f; }

	/// The cell the hero faces.
	public static int Facing (Game g)
	{
		int d = (int)g.Player.direction;
		return g.Player.x + (d == 90 ? 1 : d == 270 ? -1 : 0) + (g.Player.y + (d == 180 ? 1 : d == 0 ? -1 : 0)) * D (g).map.xsize;
	}

	/// Walks by arrow keys toward the cell (onto it, or into it when it can't be entered) until done holds.
	/// Dialogs and tutorial panels on the way are closed with Fire1; no key is pressed while an event holds the game;
	/// stairs and portals are stepped round.
	public static bool WalkTo (Game g, int target, Func<bool> done, int keys = 400)
	{
		for (int i = 0; i < keys; i++) {
			if (done ()) return true;
			if (DialogOpen () || GameObject.Find ("tutrialView(Clone)") != null) { g.Do ("key Fire1"); continue; }
			int d = g.GC.nowPlaying && !g.Player.nowMoving ? Toward (g, target) : -1;
			g.Do (d == -1 ? "frames 15" : "key " + Keys [d]);
		}
		return done ();
	}

	/// The first step of a shortest way: round monsters and events if it can, else round monsters, else through them.
	static int Toward (Game g, int target)
	{
		mapData m = D (g).map;
		int from = g.Player.x + g.Player.y * m.xsize;
		for (int pass = 0; pass < 3; pass++) {
			var first = new Dictionary<int, int> { [from] = -1 };
			var queue = new Queue<int> ();
			queue.Enqueue (from);
			while (queue.Count > 0) {
				int p = queue.Dequeue ();
				if (p == target) return first [p];
				for (int d = 0; d < 4; d++) {
					int x = p % m.xsize + DX [d], y = p / m.xsize + DY [d], n = x + y * m.xsize;
					if (x < 0 || y < 0 || x >= m.xsize || y >= m.ysize || first.ContainsKey (n)) continue;
					int act = Action (g, n);
					bool blocked = !m.walkable [n] || pass < 2 && m.monsterXY [n] != -1 || pass == 0 && act != 0
						|| act == 16 || act == 49 || act == 89 || act == 91;
					if (n != target && blocked) continue;
					first [n] = p == from ? d : first [p];
					queue.Enqueue (n);
				}
			}
		}
		return -1;
	}

	/// The walkable cells reached from the start over walkable cells (monsters move; they don't wall off).
	public static HashSet<int> Reachable (Game g, int from)
	{
		mapData m = D (g).map;
		var seen = new HashSet<int> { from };
		var queue = new Queue<int> ();
		queue.Enqueue (from);
		while (queue.Count > 0) {
			int p = queue.Dequeue ();
			for (int d = 0; d < 4; d++) {
				int x = p % m.xsize + DX [d], y = p / m.xsize + DY [d], n = x + y * m.xsize;
				if (x >= 0 && y >= 0 && x < m.xsize && y < m.ysize && m.walkable [n] && seen.Add (n)) queue.Enqueue (n);
			}
		}
		return seen;
	}

	/// The floor is built and the hero can move; a floor's opening message is read and closed.
	public static bool Ready (Game g, int floorLevel)
	{
		bool up = g.RunUntil (() => D (g) != null && D (g).active && g.GC.floorLevel == floorLevel);
		if (up && D (g).startMessage.action == 3) {
			up = g.RunUntil (DialogOpen);
			g.Do ("key Fire1");
		}
		return up && g.RunUntil (() => g.GC.nowPlaying && !g.Player.nowMoving);
	}

	/// From the town through the stone gate (action 84) and its dialog into the run: Fire1 starts at B1; a deeper
	/// floor or level is typed into the dialog's DEBUG fields, as the code allows in a DEBUG build.
	public static void EnterDepths (Game g, int floor = 1, int level = 1)
	{
		Assert.True (g.InTown ());
		GameObject dialog = Front ("dungeonDialog");
		Assert.True (WalkTo (g, Cells (g, 84).Single (), () => dialog.activeSelf));
		if (floor == 1 && level == 1) {
			g.Do ("key Fire1");
		} else {
			dialog.transform.Find ("DebugFloor").GetComponent<InputField> ().text = floor.ToString ();
			dialog.transform.Find ("DebugLevel").GetComponent<InputField> ().text = level.ToString ();
			GM.DEBUG = true;
			dialog.GetComponent<dungeonDialog> ().clickOK ();
			GM.DEBUG = false;
		}
		Assert.True (Ready (g, floor - 1));
	}

	/// How many events table 253 has as served, before a floor adds its own.
	public static int Table253 ()
	{
		return System.Text.Json.JsonDocument.Parse (System.IO.File.ReadAllText (Game.DataFolder + "/eventTable/253.json")).RootElement.GetArrayLength ();
	}

	/// Takes the stairs: walks beside them, then steps on with the engine's Random reseeded each frame until the next
	/// floor is laid out, with a seed that makes generateMap lay out one that holds what is wanted (the same seed and
	/// inputs give the same floor).
	public static void DownTo (Game g, Func<mapData, List<eventTable>, bool> wanted)
	{
		dungeonController before = D (g);
		int stairs = before.map.goalXY, x = stairs % before.map.xsize, y = stairs / before.map.xsize, floor = g.GC.floorLevel + 1;
		Assert.True (WalkTo (g, stairs, () => Mathf.Abs (g.Player.x - x) + Mathf.Abs (g.Player.y - y) == 1));
		Assert.True (g.RunUntil (() => g.GC.nowPlaying && !g.Player.nowMoving));
		generateMap gen = GameObject.Find ("generate").GetComponent<generateMap> ();
		int seed = 1;
		for (; seed < 500; seed++) {
			var map = new mapData ();
			var table = before.eventTableData.Take (Table253 ()).ToList ();
			UnityEngine.Random.InitState (seed);
			gen.initialize (map, table, floor, g.GC.genID, g.GC.genGoal, null, g.GC.level, Mathf.Max (0, g.GC.wantedPerson - 1));
			if (wanted (map, table)) break;
		}
		Assert.True (seed < 500, "no seed lays out such a floor");
		Engine.PressKey (g.Player.x > x ? "left" : g.Player.x < x ? "right" : g.Player.y > y ? "up" : "down");
		for (int i = 0; i < 300 && (D (g) == before || D (g) == null || D (g).map == null || D (g).map.xsize == 0); i++) {
			UnityEngine.Random.InitState (seed);
			Engine.Step ();
		}
		Assert.True (Ready (g, floor));
	}
}

// the generated floors of the endless dungeon, through the town gate and dungeonController
public class GenerateMapTests
{
	[Fact]
	public void TheGateLeadsToAFloorWithOneStartOneStairsMonstersAndTreasureAllWithinReach ()
	{
		using (var g = new Game ()) {
			Floor.EnterDepths (g);
			Assert.Equal ("B1", Floor.Text ("gameCanvas/HUD/floor"));
			int start = Floor.Cells (g, 1).Single ();
			Assert.Equal (start, g.Player.x + g.Player.y * Floor.D (g).map.xsize);
			Assert.Equal (Floor.D (g).map.goalXY, Floor.Cells (g, 49).Single ());
			Assert.Empty (Floor.Cells (g, 16));
			HashSet<int> reach = Floor.Reachable (g, start);
			for (int xy = 0; xy < Floor.D (g).map.walkable.Length; xy++)
				if (Floor.D (g).map.walkable [xy]) Assert.Contains (xy, reach);
			Assert.True (Floor.D (g).monster.Count >= 3);
			Assert.NotEmpty (Floor.Cells (g, 14));
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void DeeperFloorsGetMoreAndStrongerMonsters ()
	{
		int[] count = new int[2], weakest = new int[2], strongest = new int[2];
		int[] floors = { 1, 31 };
		for (int i = 0; i < 2; i++) {
			using (var g = new Game ()) {
				Floor.EnterDepths (g, floors [i]);
				// the floor's monsters, not the traveller who may stand there too
				var mons = Floor.D (g).monster.Where (m => g.GC.monsterLibraryData.Contains (m.monsterLib)).ToList ();
				count [i] = mons.Count;
				weakest [i] = mons.Min (m => m.monsterLib.maxhp);
				strongest [i] = mons.Max (m => m.monsterLib.maxhp);
			}
		}
		Assert.True (count [1] > count [0]);
		Assert.True (weakest [1] > strongest [0]);
	}

	[Fact]
	public void TheFloorBeforeTheGoalGetsTheExitInsteadOfStairs ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			Assert.Equal (5, g.GC.getGoal ());
			Floor.EnterDepths (g, 5);
			Assert.Equal ("B5", Floor.Text ("gameCanvas/HUD/floor"));
			Assert.Equal (Floor.D (g).map.goalXY, Floor.Cells (g, 16).Single ());
			Assert.Empty (Floor.Cells (g, 49));
		}
	}

	[Fact]
	public void WalkingOntoTheStairsMakesTheNextFloor ()
	{
		using (var g = new Game ()) {
			Floor.EnterDepths (g);
			for (int floor = 1; floor <= 2; floor++) {
				mapData before = Floor.D (g).map;
				int stairs = before.goalXY, score = 0;
				Assert.True (Floor.WalkTo (g, stairs, () => Mathf.Abs (g.Player.x - stairs % before.xsize) + Mathf.Abs (g.Player.y - stairs / before.xsize) == 1));
				score = g.GC.score;
				Assert.True (Floor.WalkTo (g, stairs, () => g.GC.floorLevel == floor));
				Assert.True (Floor.Ready (g, floor));
				Assert.Equal ("B" + (floor + 1), Floor.Text ("gameCanvas/HUD/floor"));
				Assert.Equal (score + 500, g.GC.score);
				Assert.NotSame (before, Floor.D (g).map);
				Assert.Single (Floor.Cells (g, 1));
			}
		}
	}

	[Fact]
	public void TheSameSeedAndInputsGiveTheSameFloorWithADyingMessageForEachLine ()
	{
		using (var g = new Game ()) {
			Floor.EnterDepths (g);
			generateMap gen = GameObject.Find ("generate").GetComponent<generateMap> ();
			string[] dying = { "beware the slime", "so close" };
			var maps = new mapData[2];
			var tables = new List<eventTable>[2];
			for (int i = 0; i < 2; i++) {
				maps [i] = new mapData ();
				tables [i] = Floor.D (g).eventTableData.Take (Floor.Table253 ()).ToList ();
				UnityEngine.Random.InitState (42);
				gen.initialize (maps [i], tables [i], 3, 1, 5, dying, 1, 0);
			}
			Assert.Equal (maps [0].mapchip, maps [1].mapchip);
			Assert.Equal (maps [0].events, maps [1].events);
			Assert.Equal (maps [0].rotate, maps [1].rotate);
			Assert.Equal (maps [0].goalXY, maps [1].goalXY);
			Assert.Equal (tables [0].Count, tables [1].Count);
			var messages = maps [0].events.Where (e => e != 0).Select (e => tables [0] [e - 1].eventActions [0])
				.Where (a => a.action == 92).Select (a => a.message [0]);
			Assert.Equal (dying, messages.OrderBy (s => Array.IndexOf (dying, s)));
		}
	}
}
