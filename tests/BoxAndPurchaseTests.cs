/*
 * Each test builds a Game in a using block, reaches a fixed spot by a scripted key path (ToTheBox
 * or ToTheGoldShop), acts through Walk or Buy, and checks positions, map flags, gold and the
 * message shown. Each test ends by asserting that Engine.Errors stayed empty. Walk waits after
 * each key until the hero is neither moving nor attacking, so every step is complete before the
 * next is sent. The purchase tests set the static Billing.PaidByTest inside try/finally, so that
 * it is cleared even when an assertion fails and cannot carry over into later tests.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The push box (map event 11 in the fixed dungeon 1001) and the gold purchase (town event 75, option 0 = 3)
public class BoxAndPurchaseTests
{
	/// From the town gate into dungeon 1001, past its opening message, then down to (3,7), above the box at (3,8).
	static void ToTheBox (Game g)
	{
		Assert.True (g.InTown ());
		// These town moves are sent through g.Do without Walk's wait. The RunUntil that follows is
		// what waits for the dungeon and its message.
		foreach (string k in new[] { "up", "up", "up", "up", "right", "right", "right", "right", "right", "up" }) g.Do ("key " + k);
		Assert.True (g.RunUntil (() => g.GC.dungeonStates == 3 && g.GC.dialogueON));	// the cellar's opening message
		g.Do ("frames 15");
		Engine.PressKey ("Fire1");
		Assert.True (g.RunUntil (() => !g.GC.stopMonster));	// the opening ends
		g.GC.stopMonster = true;	// the slime beside the box held still there, out of the box's way
		Assert.True (g.RunUntil (() => g.GC.nowPlaying && !g.GC.dialogueON && !g.Player.nowMoving));
		foreach (string k in new[] { "down", "down", "down", "right", "right", "down", "down", "down" }) Walk (g, k);
		Assert.Equal ((3, 7), (g.Player.x, g.Player.y));
	}

	static void Walk (Game g, string key)
	{
		g.Do ("key " + key);
		// The result of RunUntil is not asserted here. Callers check the positions afterwards
		// instead.
		g.RunUntil (() => !g.Player.nowMoving && !g.Player.attack, 200);
	}

	/// <summary>
	/// The map's flags form one array, row by row, xsize cells wide. So cell (3,8) is index 3 + 8 *
	/// xsize.
	/// </summary>
	static bool Walkable (Game g, int x, int y) { return g.GC.newdungeon.map.walkable [x + y * g.GC.newdungeon.map.xsize]; }

	[Fact]
	public void TheHeroPushesTheBoxOneCellButNotIntoAWall ()
	{
		using (var g = new Game ()) {
			ToTheBox (g);
			box b = g.GC.newdungeon.boxes [0];
			// The box standing on (3,8) makes that cell unwalkable.
			Assert.False (Walkable (g, 3, 8));
			// Pushing down from (3,7) moves the box to (3,9) and the hero into (3,8). The box's
			// old cell is freed, and its new cell is blocked for both the hero and monsters.
			Walk (g, "down");
			Assert.Equal ((3, 9), (b.x, b.y));
			Assert.Equal ((3, 8), (g.Player.x, g.Player.y));
			Assert.True (Walkable (g, 3, 8));
			Assert.False (Walkable (g, 3, 9));
			Assert.False (g.GC.newdungeon.map.monserWalkable [3 + 9 * g.GC.newdungeon.map.xsize]);
			// A second push leaves both where they are, because the box is not moved into a wall.
			Walk (g, "down");
			Assert.Equal ((3, 9), (b.x, b.y));
			Assert.Equal ((3, 8), (g.Player.x, g.Player.y));
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void ABoxPushedIntoAPitFillsIt ()
	{
		using (var g = new Game ()) {
			ToTheBox (g);
			box b = g.GC.newdungeon.boxes [0];
			// From (3,7): left to (2,7), down to (2,8) beside the box. Each of the four rights
			// then pushes the box one cell: (4,8), (5,8), (6,8), (7,8). This leaves the hero on
			// (6,8).
			foreach (string k in new[] { "left", "down", "right", "right", "right", "right" }) Walk (g, k);
			g.Do ("frames 30");
			Assert.Equal ((7, 8), (b.x, b.y));
			Assert.True (b.nowFall);
			Assert.True (Walkable (g, 7, 8));
			// The box fills the pit: the cell becomes walkable and its pitfall flag is cleared.
			// That is why the hero can step onto (7,8) next without falling.
			Assert.False (g.GC.newdungeon.map.pitfall [7 + 8 * g.GC.newdungeon.map.xsize]);
			Walk (g, "right");
			Assert.Equal ((7, 8), (g.Player.x, g.Player.y));
			Assert.False (g.Player.pitfall);
			Assert.Empty (Engine.Errors);
		}
	}

	/// From the town start to the gold shop's counter (12,2), which opens the gold purchase.
	static void ToTheGoldShop (Game g)
	{
		Assert.True (g.InTown ());
		foreach (string k in new[] { "up", "up", "up", "up", "up", "up", "right", "right", "right", "right", "right", "up", "up", "up", "up" })
			g.Do ("key " + k);
		// Reaching the counter opens the purchase panel, with three products in its grid.
		Assert.True (Program.Find ("frontCanvas/purchacePanel").activeSelf);
		Assert.Equal (3, Program.Find ("frontCanvas/purchacePanel/Mask/GridGroup").transform.childCount);
	}

	/// A product's row; returns the message the player is told.
	static string Buy (Game g, int row)
	{
		// The message is read before clickMe closes the message view. This way each Buy starts
		// with the view closed.
		g.Do ("click frontCanvas/purchacePanel/Mask/GridGroup/goods" + row);
		string said = Program.Find ("frontCanvas/messageView/waku/comment").GetComponent<Text> ().text;
		g.Do ("call frontCanvas/messageView clickMe");
		return said;
	}

	[Fact]
	public void AnUnpaidGoldPurchaseAddsNoGoldAndSaysSo ()
	{
		using (var g = new Game ()) {
			ToTheGoldShop (g);
			Assert.Equal ("1000G", Program.Find ("frontCanvas/purchacePanel/Mask/GridGroup/goods0/name").GetComponent<Text> ().text);
			// Without payment, row 0 gives message 251 and the gold stays at the starting 100.
			Assert.Equal (GM.message [251], Buy (g, 0));
			Assert.Equal (100, GM.MyData.gold);
			try {
				Billing.PaidByTest = true;	// paid at the store, but the server's check answers unpaid
				Assert.Equal (GM.message [251], Buy (g, 0));
				Assert.Equal (100, GM.MyData.gold);
			} finally {
				Billing.PaidByTest = false;
			}
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void APaidGoldPurchaseAddsTheProductsGoldOnceAndOnlyForThePlayersToken ()
	{
		string token = null;
		// The purchase check is replaced so that it always answers paid. While token is null, the
		// check keeps its own APITOKEN; once token is set, the check carries that token instead.
		using (var g = new Game (configure: s => s.PurchaseCheckByTest = p => { p.status = true; p.APITOKEN = token ?? p.APITOKEN; return p; })) {
			try {
				Billing.PaidByTest = true;
				ToTheGoldShop (g);
				Assert.Equal (GM.message [15], Buy (g, 1));
				// Row 1 adds 5500 to the starting 100. The user's data held by the server,
				// unpacked with MsgPack, shows the same total, so the purchase was also saved
				// there.
				Assert.Equal (100 + 5500, GM.MyData.gold);
				Assert.Equal (100 + 5500, new MsgPack.ObjectPacker ().Unpack<savedata> (g.Server.State.Users [GM.MyData.identifier].Data).gold);
				// From here on, the check answers with a token other than the player's. The same
				// paid row is then refused with message 251, and the gold stays at 5600.
				token = "not the player's";
				Assert.Equal (GM.message [251], Buy (g, 1));
				Assert.Equal (100 + 5500, GM.MyData.gold);
			} finally {
				Billing.PaidByTest = false;
			}
			// Fire2 closes the purchase panel.
			g.Do ("key Fire2");
			Assert.False (Program.Find ("frontCanvas/purchacePanel").activeSelf);
			Assert.Empty (Engine.Errors);
		}
	}
}
