using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The map gimmicks of the town and the cellar (dungeon 1001, its water wing below row 10): door and floor
// switch, lever and bridge, the cracked floor, the needle trap, the raft, the warp pad, the NPC and the boards.
public class GimmickTests
{
	const int XS = 13;	// the cellar's width

	static int At (int x, int y) { return x + y * XS; }

	/// From the town's old door into the cellar, past its opening message.
	static void EnterCellar (Game g)
	{
		Assert.True (g.InTown ());
		Assert.True (Floor.WalkTo (g, Floor.Cells (g, 72).Single (), () => g.GC.dungeonStates == 3));
		Assert.True (g.RunUntil (() => Floor.D (g).active && Floor.DialogOpen ()));
		g.Do ("key Fire1");
		Assert.True (g.RunUntil (() => g.GC.nowPlaying && !g.Player.nowMoving));
	}

	static bool Walkable (Game g, int xy) { return Floor.D (g).map.walkable [xy]; }

	static bool Idle (Game g) { return g.GC.nowPlaying && !g.Player.nowMoving; }

	static string Banner (Game g) { return g.GC.shortMessagePanel.transform.Find ("TextArea").GetComponent<Text> ().text; }

	static string Said () { return Floor.Text ("frontCanvas/dialog/waku/comment"); }

	static bool There (Game g, int x, int y) { return g.Player.x == x && g.Player.y == y && Idle (g); }

	[Fact]
	public void TheFloorSwitchOpensTheIronDoor ()
	{
		using (var g = new Game ()) {
			EnterCellar (g);
			Assert.True (Floor.WalkTo (g, At (5, 3), () => Banner (g) != ""));	// bumped while shut
			Assert.Equal ("The door is shut. Maybe a switch opens it.", Banner (g));
			Assert.False (Walkable (g, At (5, 3)));
			Assert.True (Floor.WalkTo (g, At (2, 7), () => There (g, 2, 7)));
			Assert.True (Walkable (g, At (5, 3)));
			eventAction door = Floor.D (g).activeEvents.Single (e => e.action == 9);
			Assert.True (door.eventObj.transform.Find ("door1").GetComponent<Animator> ().GetBool ("open"));	// a double door
			Assert.True (Floor.WalkTo (g, At (6, 3), () => There (g, 6, 3)));
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void AWallWhoseRollGivesGoldIsBuiltAndTheCellarStarts ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			UnityEngine.Random.InitState (20);	// the breakable wall (item 0) rolls gold as it is built
			EnterCellar (g);
			Assert.False (Walkable (g, At (5, 1)));
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void ABombBreaksTheBreakableWallOpen ()
	{
		using (var g = new Game ()) {
			EnterCellar (g);
			Assert.False (Walkable (g, At (5, 1)));
			Assert.True (Floor.WalkTo (g, At (4, 1), () => There (g, 4, 1)));
			g.Do ("call gameController itemBomClick");
			Assert.True (Floor.WalkTo (g, At (2, 1), () => There (g, 2, 1)));	// out of the blast
			Assert.True (g.RunUntil (() => Walkable (g, At (5, 1)), 60));
			g.Do ("frames 60");	// the blast dies down
			Assert.True (Floor.WalkTo (g, At (3, 1), () => There (g, 3, 1)));	// facing right along row 1
			g.Do ("call gameController itemArrowClick");
			Assert.True (GameObject.Find ("arrow(Clone)").transform.position.x > 6 * 1.6f);	// past the broken wall
			Assert.True (Floor.WalkTo (g, At (6, 1), () => There (g, 6, 1)));	// through
			Assert.Equal (3, g.GC.dungeonStates);	// still in the cellar
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void TheLeverRaisesTheBridgeOverTheWaterAndLowersItAgain ()
	{
		using (var g = new Game ()) {
			EnterCellar (g);
			g.Do ("call gameController itemArrowClick");	// down from the start: it stops at the wall below
			Assert.True (g.RunUntil (() => GameObject.Find ("arrow(Clone)") == null, 90));
			Assert.False (Walkable (g, At (5, 13)));
			Assert.True (Floor.D (g).map.pitfall [At (5, 13)]);
			Assert.True (Floor.WalkTo (g, At (3, 11), () => There (g, 3, 11)));
			g.Do ("key down");	// into the lever
			g.Do ("frames 30");
			Assert.True (Walkable (g, At (5, 13)));
			Assert.False (Floor.D (g).map.pitfall [At (5, 13)]);
			Assert.True (Floor.D (g).leverSwitch [0].eventObj.transform.Find ("lever").GetComponent<Animator> ().GetBool ("onswitch"));
			Assert.True (Floor.WalkTo (g, At (5, 14), () => There (g, 5, 14)));	// over the bridge
			// an arrow shot at the lever, from back over the bridge and a step left, pulls it back
			Assert.True (Floor.WalkTo (g, At (4, 12), () => There (g, 4, 12)));
			g.Do ("call gameController itemArrowClick");
			Assert.False (Floor.D (g).leverSwitch [0].active);
			g.Do ("frames 30");
			Assert.False (Walkable (g, At (5, 13)));
			Assert.True (Floor.D (g).map.pitfall [At (5, 13)]);
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void TheWarpPadThrowsTheHeroAcrossTheWater ()
	{
		using (var g = new Game ()) {
			EnterCellar (g);
			Assert.True (Floor.WalkTo (g, At (2, 11), () => There (g, 2, 11)));
			g.Do ("key left");
			Assert.True (g.RunUntil (() => There (g, 1, 15), 300));
			g.Do ("key right");
			Assert.Equal ((2, 15), (g.Player.x, g.Player.y));
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void TheCrackedFloorGivesWayUnderAHeroWhoStandsOnIt ()
	{
		using (var g = new Game ()) {
			EnterCellar (g);
			g.GC.stopMonster = true;	// monsters held still: a hit on the way would leave too little hp for the fall
			Assert.True (Floor.WalkTo (g, At (2, 11), () => There (g, 2, 11)));
			g.Do ("call gameController itemPotionClick");	// for the needle trap's stab on the way
			g.Do ("key left");	// the warp pad, to (1,15)
			Assert.True (g.RunUntil (() => There (g, 1, 15), 300));
			Assert.True (Floor.WalkTo (g, At (4, 15), () => There (g, 4, 15)));
			int hp = g.GC.playerStatus.hp;
			Assert.True (g.RunUntil (() => g.Player.pitfall, 60));	// it sinks a second later
			Assert.True (g.RunUntil (() => Idle (g) && !g.Player.pitfall, 300));
			Assert.Equal (hp - 100, g.GC.playerStatus.hp);
			Assert.Equal ((3, 15), (g.Player.x, g.Player.y));	// back on the last firm cell
			Assert.False (Walkable (g, At (4, 15)));
			Assert.True (g.RunUntil (() => Walkable (g, At (4, 15)), 300));	// and rises again
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void TheNeedleTrapStabsTheHeroWhoStepsOnItOnceAStroke ()
	{
		using (var g = new Game ()) {
			EnterCellar (g);
			Assert.True (Floor.WalkTo (g, At (7, 11), () => There (g, 7, 11)));
			int hp = g.GC.playerStatus.hp;
			g.Do ("key left");	// onto the trap
			Assert.Equal (hp - 10, g.GC.playerStatus.hp);
			g.Do ("key left");	// off and back on within the stroke
			g.Do ("key right");
			Assert.Equal (hp - 10, g.GC.playerStatus.hp);
			Animator needle = GameObject.Find ("needletrap0(Clone)").transform.Find ("needle").GetComponent<Animator> ();
			Assert.True (g.RunUntil (() => needle.GetBool ("up"), 90));
			Assert.True (g.RunUntil (() => !needle.GetBool ("up"), 90));
			g.Do ("frames 15");
			g.Do ("key left");
			g.Do ("key right");
			Assert.Equal (hp - 20, g.GC.playerStatus.hp);
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void TheHeroBoardsTheRaftAndRidesItAcrossTheWater ()
	{
		using (var g = new Game ()) {
			EnterCellar (g);
			raft boat = GameObject.FindGameObjectsWithTag ("raft").Single ().GetComponent<raft> ();
			Assert.True (Floor.WalkTo (g, At (4, 12), () => There (g, 4, 12)));
			int hp = g.GC.playerStatus.hp;
			// a step down onto the water as it passes boards it
			Assert.True (g.RunUntil (() => Mathf.Abs (boat.transform.position.x - 4 * 1.6f) < 0.2f, 900));
			g.Do ("key down");
			Assert.Equal ((4, 13), (g.Player.x, g.Player.y));
			// the hero sails with it to the east wall, where it turns, and back, then steps off onto the far shore
			Assert.True (g.RunUntil (() => g.Player.x == 11, 900));
			Assert.True (g.RunUntil (() => g.Player.x == 7, 900));
			g.Do ("key down");
			Assert.True (g.RunUntil (() => There (g, 7, 14)));
			Assert.Equal (hp, g.GC.playerStatus.hp);
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void TheTownsNPCAndBoardsAndTheCellarsSignSpeak ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			monsterController traveller = Floor.D (g).monster.Single ();	// the town's one NPC
			int npc = traveller.x + traveller.y * Floor.D (g).map.xsize;
			Assert.True (Floor.WalkTo (g, npc, Floor.DialogOpen, 60));
			Assert.StartsWith ("Welcome, traveler!", Said ());
			g.Do ("key Fire1");
			Assert.True (g.RunUntil (() => Idle (g)));
			Assert.True (Floor.WalkTo (g, npc, Floor.DialogOpen, 60));
			Assert.Equal ("Your blood drains while you explore. Go down the stairs before it runs out!", Said ());
			g.Do ("key Fire1");
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 3).Single (c => !Floor.D (g).map.walkable [c]), Floor.DialogOpen, 60));
			Assert.StartsWith ("Town board:", Said ());
			g.Do ("key Fire1");
			// the cellar's sign asks first
			EnterCellar (g);
			Assert.True (Floor.WalkTo (g, At (10, 12), Floor.DialogOpen, 60));
			Assert.Equal ("A sign by the water: the lever raises a bridge. Read on?", Said ());
			g.Do ("frames 10");
			g.Do ("key Fire1");
			Assert.Equal ("Past the bridge the floor is cracked. Don't stand still.", Banner (g));
			Assert.Equal (1, Floor.D (g).dungeonFlag [3]);
			Assert.Empty (Engine.Errors);
		}
	}
}
