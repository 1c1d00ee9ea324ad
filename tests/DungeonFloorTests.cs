/*
 * Plays runs floor by floor through the Game harness and checks what each kind of floor does. That
 * covers the stairs and the goal's exit with the result sent to the test server and its ranking,
 * the boss hall, the side dungeon behind a portal, the cellar and tutorial entered from town, and
 * the ending after the last floor. The helpers at the top find cells as x + y * map.xsize, the
 * same index Floor.Cells and map.events use, and fight the boss by walking into it and firing
 * arrows from beside it. Later tests call getGoal and bossListID directly on state they set up.
 * The last ones cover a cancelled exit, a server that is down when a result is sent, and giving up
 * where that changes the outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// the floors of a run: stairs and the goal's exit with the result the server ranks, a boss floor, the side dungeon,
// the tutorial and the ending; then the rules they rest on and the error paths
public class DungeonFloorTests
{
	/// <summary>
	/// Reads a Text under the clear panel by its transform path.
	/// </summary>
	static string ClearText (Game g, string path) { return g.GC.clearPanel.transform.Find (path).GetComponent<Text> ().text; }

	/// Walks after the boss (a step into it is a bump) until done holds.
	static bool Chase (Game g, bossController boss, Func<bool> done)
	{
		for (int i = 0; i < 300; i++)
			if (Floor.WalkTo (g, boss.x + boss.y * Floor.D (g).map.xsize, done, 1)) return true;
		return false;
	}

	/// The hero stands beside the boss, facing it, and can act.
	static bool Beside (Game g, bossController boss)
	{
		// Facing the boss's cell is not enough: the hero must also be idle, neither moving nor
		// attacking.
		return Floor.Facing (g) == boss.x + boss.y * Floor.D (g).map.xsize && !g.Player.nowMoving && !g.Player.attack;
	}

	/// Shoots the HUD's arrows at the boss from beside it until it dies; the arrows do some of it.
	static void KillBoss (Game g)
	{
		bossController boss = Floor.D (g).bosstemp.GetComponent<bossController> ();
		// byArrows sums only the hp lost across each arrow click, so bumps during the chase are
		// not counted in it.
		int byArrows = 0;
		// At most ten rounds of chase, then arrow; the loop stops early once the boss's hp reaches
		// 0.
		for (int i = 0; i < 10 && boss.hp > 0; i++) {
			// The chase may also end with the boss already dead from bumps on the way.
			Assert.True (Chase (g, boss, () => Beside (g, boss) || boss.hp <= 0));
			int hp = boss.hp;
			g.Do ("call gameController itemArrowClick");
			byArrows += hp - boss.hp;
		}
		// Exactly 0: the boss's hp ends at zero, not below it.
		Assert.Equal (0, boss.hp);
		Assert.True (byArrows > 0);
	}

	/// A floor with the side dungeon's portal (action 89).
	static bool SidePortal (mapData m, List<eventTable> t) { return m.events.Any (e => e != 0 && t [e - 1].eventActions [0].action == 89); }

	/// Steps onto the portal the dead boss leaves (event 15 on its cell).
	static void TakeBossPortal (Game g, int bossCell)
	{
		// Waits until the fallen boss's cell holds event 15, then walks onto it until either the
		// clear panel or, after the last floor, the ending shows.
		Assert.True (g.RunUntil (() => Floor.D (g).map.events [bossCell] == 15, 120));
		Assert.True (Floor.WalkTo (g, bossCell, () => g.GC.clearPanel.activeSelf || Floor.Front ("ending").activeSelf));
	}

	// ---- stairs, the goal's exit, the clear panel and the ranking ----

	[Fact]
	public void StairsDownToTheGoalWhoseExitClearsTheRunAndRanksIt ()
	{
		using (var g = new Game ()) {
			Floor.EnterDepths (g);
			// Four descents, floorLevel 1 to 4, ending with the HUD on B5.
			for (int floor = 1; floor < 5; floor++) {
				Assert.True (Floor.WalkTo (g, Floor.D (g).map.goalXY, () => g.GC.floorLevel == floor));
				Assert.True (Floor.Ready (g, floor));
			}
			Assert.Equal ("B5", Floor.Text ("gameCanvas/HUD/floor"));
			// B5 is the first goal in a new save; its single action-16 cell opens the exit dialog.
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 16).Single (), Floor.DialogOpen));
			g.Do ("key Fire1");
			Assert.True (g.RunUntil (() => g.GC.clearPanel.activeSelf));
			Assert.Equal ("B5F cleared!", ClearText (g, "backblack/clearMessageSub"));
			Assert.Equal ("SCORE " + g.GC.score, ClearText (g, "backblack/score"));
			Assert.True (g.RunUntil (() => g.Server.State.Results.Count == 1));
			ServerResult sent = g.Server.State.Results [0];
			// Sent as dungeon 1, floor 5, Type 2 for a clear, the same score, and FloorRecorded
			// true because the run started from B1.
			Assert.Equal ((1, 5, 2, g.GC.score, true), (sent.Dungeon, sent.Floor, sent.Type, sent.Score, sent.FloorRecorded));

			// back in town the goal has moved on, and the gate's ranking holds the run
			g.Do ("call gameController clickReturnTown");
			// The treasure screen shows only when the run holds finds, which depends on the floors
			// generated; if it opens, everything is taken.
			if (Floor.Front ("backpackTreasure").activeSelf) {
				g.Do ("call frontCanvas/backpackTreasure allGetClick");
				g.Do ("key Fire1");
			}
			// Back in town, a dialog announces the cleared goal.
			Assert.True (g.RunUntil (() => g.GC.dungeonStates == 0 && Floor.DialogOpen ()));
			Assert.Contains ("cleared B5", Floor.Text ("frontCanvas/dialog/waku/comment"));
			g.Do ("key Fire1");
			Assert.True (g.InTown ());
			// The town gate cell, action 84, opens the dungeon dialog, which now names B10 as the
			// goal.
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 84).Single (), () => Floor.Front ("dungeonDialog").activeSelf));
			Assert.Contains ("B10", Floor.Text ("frontCanvas/dungeonDialog/box/kuro/floor"));
			// The ranking grid appears after the dialog, so it is waited for.
			Assert.True (g.RunUntil (() => Floor.Front ("dungeonDialog/box/ranking/GridGroup").activeSelf));
			Assert.Equal ("B5", Floor.Text ("frontCanvas/dungeonDialog/box/ranking/GridGroup/myData/floor"));
			// The only player on this server ranks first, on B5.
			Assert.Equal ("1", Floor.Text ("frontCanvas/dungeonDialog/box/ranking/GridGroup/myData/rank"));
			Assert.Empty (Engine.Errors);
		}
	}

	// ---- the boss floor, the side dungeon, the tutorial and the ending ----

	[Fact]
	public void TheBossWakesFallsToArrowsLeavesAPortalAndOpensTheWayDown ()
	{
		using (var g = new Game ()) {
			Floor.EnterDepths (g, 20, 99);
			// A boss floor reads dungeonStates 4.
			Assert.Equal (4, g.GC.dungeonStates);
			Assert.Equal ("B20", Floor.Text ("gameCanvas/HUD/floor"));
			bossController boss = Floor.D (g).bosstemp.GetComponent<bossController> ();
			// The door cell, action 9, is not walkable until the boss dies.
			int door = Floor.Cells (g, 9).Single ();
			Assert.True (g.GC.bosshpBar.activeSelf);
			Assert.True (boss.Hibernation);
			Assert.False (Floor.D (g).map.walkable [door]);
			// the line of wake events across the hall
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 104) [0], () => !boss.Hibernation));
			Assert.Equal (8, g.GC.nowPlayBGM);
			int score = g.GC.score;
			KillBoss (g);
			int bossCell = boss.x + boss.y * Floor.D (g).map.xsize;	// where it fell: awake, it walks
			g.Do ("frames 15");
			// The boss hp bar's scale reads 0 after 15 frames.
			Assert.Equal (0f, g.GC.bosshpBar.GetComponent<bossHpBar> ().hpBar.transform.localScale.x);
			// The boss adds 5000 to the score.
			Assert.Equal (score + 5000, g.GC.score);
			Assert.Equal (99, GM.MyData.bossFloorLevel [0]);
			Assert.Contains ("guardian falls", g.GC.shortMessagePanel.transform.Find ("TextArea").GetComponent<Text> ().text);
			// its portal home, and the door to the stairs down
			Assert.True (g.RunUntil (() => Floor.D (g).map.events [bossCell] == 15, 120));
			// The portal's first action is 16, the same action as the goal's exit.
			Assert.Equal (16, Floor.Action (g, bossCell));
			Assert.True (Floor.D (g).map.walkable [door]);
			// With the door open, the action-49 stairs lead on to floorLevel 20, B21, back in
			// dungeonStates 1.
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 49).Single (), () => g.GC.floorLevel == 20));
			Assert.True (Floor.Ready (g, 20));
			Assert.Equal ((1, "B21"), (g.GC.dungeonStates, Floor.Text ("gameCanvas/HUD/floor")));
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void AHallResumedWithItsGuardianBeatenHasNoGuardian ()
	{
		string save = Directory.CreateTempSubdirectory ().FullName, server = Directory.CreateTempSubdirectory ().FullName;
		using (var g = new Game (save, serverState: server)) {
			// The boss is killed and the game quit on its floor, so the save holds a hall whose
			// guardian is beaten.
			Floor.EnterDepths (g, 20, 99);
			KillBoss (g);
			g.Do ("quit");
		}
		using (var g = new Game (save, serverState: server)) {
			// The run resumes on the hall, index 19.
			Assert.True (Floor.Ready (g, 19));
			Assert.Equal (4, g.GC.dungeonStates);
			int wake = Floor.Cells (g, 104) [0];	// a cell of the line that wakes the guardian
			// Stepping onto a wake cell must raise no error; the wait ends once the hero stands on
			// it.
			Assert.True (Floor.WalkTo (g, wake, () => g.Player.x + g.Player.y * Floor.D (g).map.xsize == wake));
			g.Do ("frames 15");
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void TheBossTakesABumpAndABombAndStrikesBack ()
	{
		using (var g = new Game ()) {
			Floor.EnterDepths (g, 20, 99);
			bossController boss = Floor.D (g).bosstemp.GetComponent<bossController> ();
			// The bar's scale is below 1 once the boss has taken damage and reaches 0 on its
			// death.
			Transform bar = g.GC.bosshpBar.GetComponent<bossHpBar> ().hpBar.transform;
			int hp = g.GC.playerStatus.hp;
			// woken on the way, it rolls over the hero; a step into it is a bump
			Assert.True (Chase (g, boss, () => boss.hp < 800));
			Assert.True (g.GC.playerStatus.hp < hp);
			// a bomb dropped beside it blasts it; the hero steps back out of reach
			Assert.True (Chase (g, boss, () => Beside (g, boss)));
			hp = boss.hp;
			// The bomb is used from beside the boss; the hero then steps twice in one direction.
			g.Do ("call gameController itemBomClick");
			// direction is in degrees, in steps of 90, and divides into an index: 0 gives down, 90
			// left, 180 up, 270 right.
			string away = new[] { "down", "left", "up", "right" } [(int)g.Player.direction / 90];
			g.Do ("key " + away);
			g.Do ("key " + away);
			// The blast must cut the boss's hp within a limit of 90.
			Assert.True (g.RunUntil (() => boss.hp < hp, 90));
			g.Do ("frames 15");
			Assert.True (bar.localScale.x < 1f);
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void TheSideDungeonPortalLeadsInAndItsExitOnToTheNextFloor ()
	{
		using (var g = new Game ()) {
			Floor.EnterDepths (g);
			// Descends until a floor holds the side portal.
			Floor.DownTo (g, SidePortal);
			// Walking onto the portal switches to dungeonStates 2, whose floor shows ?? on the
			// HUD.
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 89).Single (), () => g.GC.dungeonStates == 2));
			Assert.True (Floor.Ready (g, 1));
			Assert.Equal ("??", Floor.Text ("gameCanvas/HUD/floor"));
			// itemPanel_kinshi is active inside the side dungeon and inactive again after leaving
			// it.
			Assert.True (g.GC.itemPanel_kinshi.activeSelf);
			int items = g.GC.getItem.Count;
			// The action-90 cell yields one find.
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 90).Single (), () => g.GC.getItem.Count == items + 1));
			Assert.True (g.RunUntil (() => Floor.Text ("gameCanvas/HUD/backpacknum") == (items + 1).ToString ()));
			int score = g.GC.score;
			// The action-91 exit returns to dungeonStates 1 one floor further down: taken on B2,
			// the run goes on at B3, with 5000 added to the score and the find kept.
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 91).Single (), () => g.GC.dungeonStates == 1));
			Assert.True (Floor.Ready (g, 2));
			Assert.Equal ("B3", Floor.Text ("gameCanvas/HUD/floor"));
			Assert.Equal (score + 5000, g.GC.score);
			Assert.Equal (items + 1, g.GC.getItem.Count);
			Assert.False (g.GC.itemPanel_kinshi.activeSelf);
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void TheCellarEnteredFromTownIsLeftWithWhatWasBroughtIn ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			int gold = GM.MyData.gold, arrows = GM.MyData.itemArrow;
			// Action 72 in town leads to the cellar, dungeonStates 3.
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 72).Single (), () => g.GC.dungeonStates == 3));
			Assert.True (Floor.Ready (g, 0));
			// Here the gold pile raises GM.MyData.gold directly.
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 999).Single (), () => GM.MyData.gold > gold));
			g.Do ("call gameController itemArrowClick");
			Assert.Equal (arrows - 1, GM.MyData.itemArrow);
			// giving up here ends the visit, not the player's goods
			g.Do ("call gameController pauseClick");
			g.Do ("call gameController pauseQuitClick");
			g.Do ("key Fire1");
			Assert.True (g.InTown ());
			// Giving up restores both gold and arrows to their values on entry, and the town menu
			// shows the gold padded to seven digits.
			Assert.Equal ((gold, arrows), (GM.MyData.gold, GM.MyData.itemArrow));
			Assert.Equal (gold.ToString ("D7"), Floor.Text ("frontCanvas/menuPanel/status/gold/goldnum"));
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void TheTutorialRunsOnItsOwnItemsAndItsPortalLeadsBackToTown ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			int arrows = GM.MyData.itemArrow;
			// Cells(g, 75, 8) yields a single cell; walking onto it starts the tutorial,
			// dungeonStates 5.
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 75, 8).Single (), () => g.GC.dungeonStates == 5));
			Assert.True (g.RunUntil (() => Floor.D (g).active && Floor.DialogOpen ()));
			Assert.Contains ("training room", Floor.Text ("frontCanvas/dialog/waku/comment"));
			Assert.False (Floor.Front ("menuPanel").activeSelf);
			// Inside the tutorial the arrow count reads 0; the player's own count is back after
			// leaving.
			Assert.Equal (0, GM.MyData.itemArrow);
			g.Do ("key Fire1");
			// the first step opens the first lesson
			g.Do ("key up");
			Assert.True (g.RunUntil (() => GameObject.Find ("tutrialView(Clone)") != null));
			Assert.Contains ("arrow keys", Floor.Text ("tutrialView(Clone)/waku/comment"));
			// The tutorial's action-16 exit leads straight back to town, not to a clear panel.
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 16).Single (), () => g.GC.dungeonStates == 0));
			Assert.True (g.InTown ());
			Assert.Equal (arrows, GM.MyData.itemArrow);
			// Config 19 reads 1 after the tutorial.
			Assert.Equal (1, GM.MyData.getConfig (19));
			Assert.True (Floor.Front ("menuPanel").activeSelf);
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void BeatingTheLastFloorRollsTheEndingThenTheClearPanel ()
	{
		using (var g = new Game ()) {
			Floor.EnterDepths (g, 100, 99);
			bossController boss = Floor.D (g).bosstemp.GetComponent<bossController> ();
			// Kills the B100 boss and steps onto its portal, which on this floor starts the ending
			// instead of the clear panel.
			KillBoss (g);
			TakeBossPortal (g, boss.x + boss.y * Floor.D (g).map.xsize);
			Assert.True (g.RunUntil (() => Floor.Front ("ending").activeSelf));
			// The ending text and its closing dialog are GM.message entries 226 and 227.
			Assert.Equal (GM.message [226], Floor.Text ("frontCanvas/ending/Mask/Text"));
			Assert.Equal (9, g.GC.nowPlayBGM);
			// The ending runs long, so the wait for its closing dialog allows 8000.
			Assert.True (g.RunUntil (() => Floor.DialogOpen (), 8000));
			Assert.Equal (GM.message [227], Floor.Text ("frontCanvas/dialog/waku/comment"));
			g.Do ("key Fire1");
			Assert.True (g.RunUntil (() => !Floor.Front ("ending").activeSelf && g.GC.clearPanel.activeSelf));
			Assert.Equal ("B100F cleared!", ClearText (g, "backblack/clearMessageSub"));
			// Config 11 reads 1 once the ending has been seen, the flag the skip test sets
			// beforehand.
			Assert.Equal (1, GM.MyData.getConfig (11));
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void SkippingTheEndingLeavesOnlyItsLastDialog ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.setConfig (11, 1);	// the ending was seen before, so it offers skip
			Floor.EnterDepths (g, 100, 99);
			bossController boss = Floor.D (g).bosstemp.GetComponent<bossController> ();
			KillBoss (g);
			TakeBossPortal (g, boss.x + boss.y * Floor.D (g).map.xsize);
			Assert.True (g.RunUntil (() => Floor.Front ("ending").activeSelf));
			Assert.True (Floor.Front ("ending/skip").activeSelf);
			// skip a moment before the hero's jump is due: the last dialog fades in meanwhile
			Assert.True (g.RunUntil (() => Floor.Front ("ending/black").GetComponent<Image> ().color.a == 1f));
			g.Do ("frames 27");
			RectTransform hero = Floor.Front ("ending/hero").GetComponent<RectTransform> ();
			Vector2 before = hero.anchoredPosition;
			g.Do ("call frontCanvas/ending clickSkip");
			Assert.True (g.RunUntil (() => Floor.DialogOpen ()));
			g.Do ("frames 200");
			// Two hundred frames later the hero has not moved: the skip cancelled the jump.
			Assert.Equal (before, hero.anchoredPosition);
			Assert.Equal (GM.message [227], Floor.Text ("frontCanvas/dialog/waku/comment"));
			g.Do ("key Fire1");
			Assert.True (g.RunUntil (() => !Floor.Front ("ending").activeSelf && g.GC.clearPanel.activeSelf));
			Assert.Empty (Engine.Errors);
		}
	}

	// ---- the rules they rest on ----

	[Fact]
	public void TheGoalFollowsTheMilestonesReached ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			var goals = new List<int> { g.GC.getGoal () };
			// Milestone flags are set in turn and never cleared, and each raises the goal: 5 with
			// none, then 10, 30, 50, 70, 90, 100, and 999999 with all seven set.
			foreach (int config in new[] { 3, 4, 5, 6, 12, 13, 7 }) {
				GM.MyData.setConfig (config, 1);
				goals.Add (g.GC.getGoal ());
			}
			Assert.Equal (new[] { 5, 10, 30, 50, 70, 90, 100, 999999 }, goals);
		}
	}

	[Fact]
	public void BossFloorsComeEveryTwentyFloors ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			var bosses = new List<int> ();
			foreach (int floorLevel in new[] { 18, 19, 20, 39, 59, 79, 99, 100 }) {
				g.GC.floorLevel = floorLevel;
				// bossListID gives -1 off boss floors; floorLevel 19 (B20) gives 0, and each 20
				// floors deeper gives the next id, up to 4 at floorLevel 99 (B100), while
				// floorLevel 100 is -1.
				bosses.Add (g.GC.bossListID ());
			}
			Assert.Equal (new[] { -1, 0, -1, 1, 2, 3, 4, -1 }, bosses);
		}
	}

	[Fact]
	public void ARunStartedDeeperIsSentButNotRanked ()
	{
		using (var g = new Game ()) {
			// Starting at B5 rather than B1, the clear is still sent, but with FloorRecorded
			// false.
			Floor.EnterDepths (g, 5);
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 16).Single (), Floor.DialogOpen));
			g.Do ("key Fire1");
			Assert.True (g.RunUntil (() => g.Server.State.Results.Count == 1));
			Assert.Equal ((5, 2, false), (g.Server.State.Results [0].Floor, g.Server.State.Results [0].Type, g.Server.State.Results [0].FloorRecorded));
			// Over the widest range of long values, dungeon 1's ranking is empty, since nothing
			// was recorded.
			Assert.Empty (g.Server.State.Ranking (1, long.MinValue, long.MaxValue, out _));
		}
	}

	// ---- error paths ----

	[Fact]
	public void CancellingTheExitKeepsTheHeroOnTheFloor ()
	{
		using (var g = new Game ()) {
			Floor.EnterDepths (g, 5);
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 16).Single (), Floor.DialogOpen));
			// Cancel closes the dialog, and play resumes on the same floor.
			g.Do ("call frontCanvas/dialog clickCancel");
			Assert.True (g.RunUntil (() => g.GC.nowPlaying));
			Assert.False (g.GC.clearPanel.activeSelf);
			Assert.Equal ("B5", Floor.Text ("gameCanvas/HUD/floor"));
		}
	}

	[Fact]
	public void AResultTheServerCannotTakeIsKeptToSendLater ()
	{
		using (var g = new Game ()) {
			Floor.EnterDepths (g, 5);
			// The server is down before the exit, so the result cannot be sent.
			g.Server.Stop ();
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 16).Single (), Floor.DialogOpen));
			g.Do ("key Fire1");
			// The unsent result waits in GM.resultData with its floor, type and score.
			Assert.True (g.RunUntil (() => g.GC.clearPanel.activeSelf && GM.resultData != null));
			Assert.Equal ((5, 2, g.GC.score), (GM.resultData.floor_num, GM.resultData.result_type, GM.resultData.result_score));
			using (GameServer again = GameServer.Start (g.Server.Port, Game.DataFolder, null)) {	// the server is back
				// A new server on the same port; the users are copied from the stopped one so the
				// player is still known.
				again.State.Users = g.Server.State.Users;
				g.Do ("call gameController clickReturnTown");
				Assert.True (g.RunUntil (() => g.GC.dungeonStates == 0 && Floor.DialogOpen ()));	// cleared B5
				g.Do ("key Fire1");
				Floor.EnterDepths (g, 10);	// the goal now
				Assert.True (Floor.WalkTo (g, Floor.Cells (g, 16).Single (), Floor.DialogOpen));
				g.Do ("key Fire1");
				// On the next send, the kept result goes first and resultData is cleared.
				Assert.True (g.RunUntil (() => again.State.Results.Count == 2 && GM.resultData == null));
				Assert.Equal (new[] { 5, 10 }, again.State.Results.Select (r => r.Floor));	// the kept result, then the new one
			}
		}
	}

	[Fact]
	public void GivingUpInTheSideDungeonLosesItsTreasure ()
	{
		using (var g = new Game ()) {
			Floor.EnterDepths (g);
			Floor.DownTo (g, SidePortal);
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 89).Single (), () => g.GC.dungeonStates == 2));
			Assert.True (Floor.Ready (g, 1));
			int items = g.GC.getItem.Count;
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 90).Single (), () => g.GC.getItem.Count == items + 1));
			g.Do ("call gameController pauseClick");
			g.Do ("call gameController pauseQuitClick");
			g.Do ("key Fire1");
			// Giving up in the side dungeon returns to the run, dungeonStates 1, rather than to
			// the game over, and takes back the find made there.
			Assert.True (g.RunUntil (() => g.GC.dungeonStates == 1 && g.GC.nowPlaying));
			Assert.Equal (items, g.GC.getItem.Count);
			// The run goes on at B3, one floor below the portal's floor, as after the side exit.
			Assert.Equal ("B3", Floor.Text ("gameCanvas/HUD/floor"));
			Assert.Equal ("The treasure from the secret place was lost.", g.GC.shortMessagePanel.transform.Find ("TextArea").GetComponent<Text> ().text);
		}
	}

	[Fact]
	public void TheTutorialRefillsTheBloodInsteadOfEndingTheRun ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 75, 8).Single (), () => g.GC.dungeonStates == 5));
			Assert.True (Floor.Ready (g, 0));
			// Half a second of blood left in the tutorial.
			g.GC.dungeonTime = 0.5f;
			Assert.True (g.RunUntil (() => Floor.DialogOpen (), 300));
			Assert.Contains ("blood ran out", Floor.Text ("frontCanvas/dialog/waku/comment"));
			g.Do ("key Fire1");
			// After Fire1 the blood climbs above 290 within a limit of 60, and dungeonStates stays
			// 5, so the run goes on.
			Assert.True (g.RunUntil (() => g.GC.dungeonTime > 290, 60));
			Assert.Equal (5, g.GC.dungeonStates);
		}
	}
}
