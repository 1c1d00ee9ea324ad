/*
 * Drives a whole game through the Game harness to check how a run in the depths ends and what
 * carries over. Each test starts a Game and reaches the dungeon through the Floor helpers. It then
 * forces an ending, usually by setting dungeonTime to 1 so the blood runs out, presses buttons
 * with g.Do calls, and reads the outcome from UI text, GM.MyData and the recorded server state.
 * Tests that resume a run open two Game instances in turn on the same save and server folders, so
 * the second start sees what the first left. Most tests end by asserting that Engine.Errors stayed
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The end of a run: game over (retry with gold, after a video, quit with a dying message), pause, the backpack and
// giving up, back to town through the treasure screen; an interrupted run resumed at the next start. Then the rules
// they rest on (the retry's price, the lost gold waiting on the floor) and the error paths (too little gold).
public class DungeonEndTests
{
	/// <summary>
	/// Looks up a child of the game-over panel by transform path; Transform.Find gives null for an
	/// unknown path, so a mistyped path fails with an exception on .gameObject rather than a false
	/// assertion.
	/// </summary>
	static GameObject Over (Game g, string path) { return g.GC.gameOverPanel.transform.Find (path).gameObject; }

	/// <summary>
	/// Reads the Text component under a panel, so the asserts compare exactly what the player sees,
	/// rich-text colour tags included.
	/// </summary>
	static string Text (GameObject panel, string path) { return panel.transform.Find (path).GetComponent<Text> ().text; }

	/// <summary>
	/// True when some cell of the floor holds an event whose first action is the given number.
	/// Event ids in m.events are 1-based into the table and 0 marks an empty cell, hence the e != 0
	/// guard and the e - 1 index: an event id of 3 is read from t[2].
	/// </summary>
	static bool Has (mapData m, List<eventTable> t, int action) { return m.events.Any (e => e != 0 && t [e - 1].eventActions [0].action == action); }

	/// Through the town gate, and down the stairs to a B2 that holds what is wanted (Floor.DownTo).
	static void EnterDepths (Game g, Func<mapData, List<eventTable>, bool> wanted)
	{
		Floor.EnterDepths (g);
		// DownTo keeps descending until wanted accepts a floor's map and event table, so the
		// caller then stands on a floor that has the event it needs.
		Floor.DownTo (g, wanted);
	}

	/// The last second of blood runs out; the game-over panel's buttons come up (a video offered on the way is
	/// declined with the back button).
	static void BleedOut (Game g)
	{
		// One second of blood left; the game's own countdown takes it to zero, so the real death
		// path runs instead of a direct call.
		g.GC.dungeonTime = 1;
		// The wait ends on either the panel with its gold-retry button showing or a dialog,
		// because when the video offer is on, its dialog comes first.
		Assert.True (g.RunUntil (() => g.GC.gameOverPanel.activeSelf && Over (g, "retrygold").activeSelf || Floor.DialogOpen ()));
		if (Floor.DialogOpen ()) {
			// Ten frames run before Fire2, the back button, declines the video offer.
			g.Do ("frames 10");
			g.Do ("key Fire2");
		}
		// Declined or never offered, the run must reach the panel with its buttons up before the
		// caller presses one.
		Assert.True (g.RunUntil (() => g.GC.gameOverPanel.activeSelf && Over (g, "retrygold").activeSelf));
	}

	/// <summary>
	/// The HUD shows the blood as a whole number; int.Parse throws if the label holds anything
	/// else.
	/// </summary>
	static int Blood () { return int.Parse (Floor.Text ("gameCanvas/HUD/bloodtx")); }

	// ---- game over ----

	[Fact]
	public void TheBloodRunsOutAndGoldBuysARetryOfTheFloor ()
	{
		using (var g = new Game ()) {
			Floor.EnterDepths (g);
			BleedOut (g);
			// Floors are counted from one on screen: the first floor of the depths is B1F.
			Assert.Equal ("You fell on B1F", Text (g.GC.gameOverPanel, "backblack/deadMessageSub"));
			// Nothing was picked up this run, so half of zero gold is dropped.
			Assert.Equal ("0G", Text (g.GC.gameOverPanel, "backblack/dropbar/dropGold"));
			Assert.Equal ("Retry 50G", Text (g.GC.gameOverPanel, "retrygold/Text"));
			Assert.Equal ("Retry (video)", Text (g.GC.gameOverPanel, "retryReward/Text"));
			Assert.Equal ("Back to town", Text (g.GC.gameOverPanel, "QuitButton/Text"));
			// The retry on B1 costs 50G; the free video retry in the next test leaves 100 gold, so
			// paying here takes 100 down to the 50 asserted below.
			g.Do ("call gameController clickRetrygold");
			Assert.True (Floor.Ready (g, 0));
			Assert.False (g.GC.gameOverPanel.activeSelf);
			Assert.Equal (50, GM.MyData.gold);
			Assert.Equal ("B1", Floor.Text ("gameCanvas/HUD/floor"));
			// The retry refills the blood; the range leaves room for the seconds that tick away
			// before the check.
			Assert.InRange (Blood (), 1750, 1800);
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void AWatchedVideoRetriesTheFloorAndItsButtonThenWaitsAnHour ()
	{
		using (var g = new Game ()) {
			Floor.EnterDepths (g);
			GM.MyData.setConfig (9, 1);	// the next game over offers the video
			g.GC.dungeonTime = 1;
			// With the video offered, the bleed-out stops at the dialog instead of the panel.
			Assert.True (g.RunUntil (Floor.DialogOpen));
			Assert.Equal ("Watch a video and try this floor again?", Floor.Text ("frontCanvas/dialog/waku/comment"));
			g.Do ("frames 10");
			// Fire1 accepts: the floor restarts at once, no gold is taken and the game-over panel
			// is not left showing.
			g.Do ("key Fire1");
			Assert.True (Floor.Ready (g, 0));
			Assert.False (g.GC.gameOverPanel.activeSelf);
			Assert.Equal (100, GM.MyData.gold);
			Assert.InRange (Blood (), 1750, 1800);
			// the panel's video button
			BleedOut (g);
			// The panel's own video button is the second way to the same free retry.
			g.Do ("call gameCanvas/gameOverPanel/retryReward clickRetryReward");
			Assert.True (Floor.Ready (g, 0));
			Assert.False (g.GC.gameOverPanel.activeSelf);
			Assert.InRange (Blood (), 1750, 1800);
			// After that video the button is disabled with a countdown; the pattern takes any
			// reading from 60:00 down to 59:00, allowing for the seconds passed since the video.
			BleedOut (g);
			Assert.False (Over (g, "retryReward").GetComponent<Button> ().interactable);
			Assert.Matches ("^(60:00|59:[0-5][0-9])$", Text (g.GC.gameOverPanel, "retryReward/time"));
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void AVideoRetryWatchedBeforeTheStartStillWaitsOutItsHour ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			// AdTime[2] set one minute before now, still in town, makes the wait already one
			// minute old when the run starts.
			GM.MyData.AdTime [2] = timeUtil.getUnixTime (DateTime.Now) - 60;
			Floor.EnterDepths (g);
			BleedOut (g);
			g.Do ("frames 1");
			Assert.False (Over (g, "retryReward").GetComponent<Button> ().interactable);
			// The disabled button is dimmed by its fade image at 0.7 alpha.
			Assert.Equal (0.7f, Over (g, "retryReward/fade").GetComponent<Image> ().color.a);
			// One minute gone leaves 59:00, or 58:59 if a second ticks over before the read.
			Assert.Matches ("^(59:00|58:59)$", Text (g.GC.gameOverPanel, "retryReward/time"));
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void QuittingSendsTheDyingMessageAndGoesBackToTown ()
	{
		using (var g = new Game ()) {
			Floor.EnterDepths (g);
			BleedOut (g);
			// Quitting opens the dying view before town, where a message can be left.
			g.Do ("call gameController gameOverQuitClick");
			GameObject dying = g.GC.dyingView;
			Assert.True (dying.activeSelf);
			Assert.Equal ("Leave a message for those who come after you.", Text (dying, "waku/comment"));
			// dyingBtn 1 fills the input field with a stock message; sendDyingMessage then posts
			// it and returns to town.
			g.Do ("call gameController dyingBtn 1");
			Assert.Equal ("Treasure is near!", dying.transform.Find ("InputField").GetComponent<InputField> ().text);
			g.Do ("call gameController sendDyingMessage");
			Assert.True (g.InTown ());
			Assert.False (g.GC.gameOverPanel.activeSelf);
			ServerDeath death = g.Server.State.Deaths.Single ();
			// The death is recorded with dungeon 1 and the floor as index 0 for B1, while the
			// result below names the same floor as 1, with Type 1 for a death where a cleared run
			// sends Type 2.
			Assert.Equal ((1, 0, "Treasure is near!"), (death.Dungeon, death.Floor, death.Message));
			ServerResult result = g.Server.State.Results.Single ();
			Assert.Equal ((1, 1, 1), (result.Dungeon, result.Floor, result.Type));
			// One run ended, so dungeonTimes reads 1.
			Assert.Equal (1u, GM.MyData.dungeonTimes);
			Assert.Empty (Engine.Errors);
		}
	}

	// ---- pause, backpack, giving up ----

	[Fact]
	public void PauseHoldsTheBloodTheBackpackListsTheFindsAndGivingUpEndsTheRun ()
	{
		using (var g = new Game ()) {
			// A floor holding an action-85 event; walking onto it adds one find to getItem.
			EnterDepths (g, (m, t) => Has (m, t, 85));
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 85).Single (), () => g.GC.getItem.Count == 1));
			g.Do ("call gameController pauseClick");
			GameObject pause = g.GC.pausePanel;
			Assert.True (pause.activeSelf);
			Assert.Equal ("Resume", Text (pause, "resumeButton/Text"));
			Assert.Equal ("Give up", Text (pause, "QuitButton/Text"));
			// The blood is read here, then sixty paused frames must leave it unchanged, and after
			// resuming the same sixty frames must lower it.
			int blood = Blood ();
			g.Do ("frames 60");
			Assert.Equal (blood, Blood ());
			g.Do ("call gameController resumeClick");
			// Resuming is not immediate: the wait covers the panel closing and nowPlaying turning
			// true again.
			Assert.True (g.RunUntil (() => !pause.activeSelf && g.GC.nowPlaying));
			g.Do ("frames 60");
			Assert.True (Blood () < blood);
			g.Do ("call gameController backpackClick");
			Assert.Equal ("Backpack", Text (pause, "backpack/backpacktext"));
			// The backpack grid lists the run's finds in getItem order, so the first box names the
			// first find.
			Assert.Equal (g.GC.getItem [0].getName (), Text (pause, "backpack/Mask/GridGroup/itembox0/name"));
			g.Do ("call gameController resumeClick");
			Assert.True (g.RunUntil (() => !pause.activeSelf && g.GC.nowPlaying));
			// giving up: straight to the game over, with no video offered
			GM.MyData.setConfig (9, 1);
			g.Do ("call gameController pauseClick");
			g.Do ("call gameController pauseQuitClick");
			Assert.Equal ("Give up and leave the dungeon?", Floor.Text ("frontCanvas/dialog/waku/comment"));
			g.Do ("key Fire1");
			Assert.True (g.RunUntil (() => g.GC.gameOverPanel.activeSelf && Over (g, "retrygold").activeSelf));
			// No dialog is open, so the video offer switched on above was skipped on giving up.
			Assert.False (Floor.DialogOpen ());
			// The hero had reached the second floor, so the panel names B2F.
			Assert.Equal ("You fell on B2F", Text (g.GC.gameOverPanel, "backblack/deadMessageSub"));
			Assert.Empty (Engine.Errors);
		}
	}

	// ---- back to town ----

	[Fact]
	public void BackInTownTheTreasureScreenTakesOneFindAndSellsAnother ()
	{
		using (var g = new Game ()) {
			EnterDepths (g, (m, t) => Has (m, t, 85));
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 85).Single (), () => g.GC.getItem.Count == 1));
			// Two finds on two floors, each floor picked for its action-85 event.
			Floor.DownTo (g, (m, t) => Has (m, t, 85));
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 85).Single (), () => g.GC.getItem.Count == 2));
			// The HUD counter follows getItem a little later, so it is waited for with a limit of
			// 60.
			Assert.True (g.RunUntil (() => Floor.Text ("gameCanvas/HUD/backpacknum") == "2", 60));
			// the portal stone takes the hero out: the clear panel, then the treasure screen
			g.GC.stopMonster = true;	// monsters held still: a hit would cancel the portal stone
			g.Do ("call gameController potalStoneClick");
			Assert.True (g.RunUntil (() => g.GC.clearPanel.activeSelf));
			// The clear panel's text carries rich-text colour tags, so only the part around the
			// closing tag is matched.
			Assert.Contains ("2</color>ITEMS", Text (g.GC.clearPanel, "backblack/gold"));
			g.Do ("call gameController clickReturnTown");
			GameObject screen = Floor.Front ("backpackTreasure");
			Assert.True (screen.activeSelf);
			// Both finds are captured before the screen is used, since the asserts need the name
			// of the first and the price of the second.
			item first = g.GC.getItem [0], second = g.GC.getItem [1];
			Assert.Equal (first.getName (), Text (screen, "Mask/GridGroup/itembox0/name"));
			Assert.Equal (second.getSellPrice () + "G", Text (screen, "Mask/GridGroup/itembox1/sell/price"));
			int items = GM.MyData.items.Count, gold = GM.MyData.gold;
			// Taking the first find adds it to the player's items; selling the second first asks,
			// naming its price.
			g.Do ("click frontCanvas/backpackTreasure/Mask/GridGroup/itembox0/getitem");
			Assert.Equal (items + 1, GM.MyData.items.Count);
			g.Do ("click frontCanvas/backpackTreasure/Mask/GridGroup/itembox1/sell");
			Assert.Contains (second.getSellPrice () + "G", Floor.Text ("frontCanvas/dialog/waku/comment"));
			g.Do ("key Fire1");
			// Fire1 confirms the sale: gold rises by exactly the sell price, and the item count
			// stays one higher, so the sold find was never added.
			Assert.Equal (gold + second.getSellPrice (), GM.MyData.gold);
			// With both finds dealt with, the screen closes and the player is in town.
			Assert.True (g.InTown ());
			Assert.False (screen.activeSelf);
			Assert.Equal (items + 1, GM.MyData.items.Count);
			Assert.Empty (Engine.Errors);
		}
	}

	// ---- an interrupted run ----

	/// The connection is lost and the next floor's data is not on the device: the stairs bring up the error dialog.
	static void CutOffOnTheStairs (Game g, string cached)
	{
		// With the server stopped and the cached file for the next floor deleted from the save
		// folder, that floor has nowhere to load from.
		g.Server.Stop ();
		File.Delete (Path.Combine (g.Save, "app/bin", cached));
		// Walking onto the goal stairs is what starts that load, and so brings up the error
		// dialog.
		Assert.True (Floor.WalkTo (g, Floor.D (g).map.goalXY, () => Floor.Front ("errDialog").activeSelf));
	}

	[Fact]
	public void ARunCutOffByALostConnectionResumesAtTheNextStart ()
	{
		// Fresh temporary folders for save and server state, passed to both Game instances so the
		// second start finds what the first left.
		string save = Directory.CreateTempSubdirectory ().FullName, server = Directory.CreateTempSubdirectory ().FullName;
		int arrows, level;
		float blood;
		using (var g = new Game (save, serverState: server)) {
			Floor.EnterDepths (g);
			// Arrows set to a known count so the resumed run can be checked for keeping them.
			GM.MyData.itemArrow = 3;
			CutOffOnTheStairs (g, "eventTable/253.bytes");
			(arrows, level, blood) = (GM.MyData.itemArrow, g.GC.level, g.GC.dungeonTime);
			g.Do ("call main clickConnectionErrQuit");
			Assert.True (Engine.QuitRequested);
		}
		using (var g = new Game (save, serverState: server)) {
			// The next start goes straight to the floor the stairs led to, index 1 shown as B2,
			// without the town menu.
			Assert.True (Floor.Ready (g, 1));
			Assert.Equal (1, g.GC.dungeonStates);
			Assert.Equal ("B2", Floor.Text ("gameCanvas/HUD/floor"));
			Assert.False (Floor.Front ("menuPanel").activeSelf);
			Assert.Equal (arrows, GM.MyData.itemArrow);
			Assert.Equal (level.ToString (), Floor.Text ("gameCanvas/HUD/bloodBar/level"));
			// The blood may have ticked down by up to five seconds between saving and the check,
			// but may not rise.
			Assert.InRange (g.GC.dungeonTime, blood - 5, blood);
			Assert.False (PlayerPrefs.HasKey ("TEMPGAME"));
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void ARunCutOffOnTheWayToTheBossResumesOnTheBossFloor ()
	{
		string save = Directory.CreateTempSubdirectory ().FullName, server = Directory.CreateTempSubdirectory ().FullName;
		using (var g = new Game (save, serverState: server)) {
			Floor.EnterDepths (g, 19);
			// The run starts on B19 and the deleted file is the cached map named here, so the
			// stairs to the boss floor fail; the restart lands on index 19, B20.
			CutOffOnTheStairs (g, "map/901.bytes");
			g.Do ("call main clickConnectionErrQuit");
		}
		using (var g = new Game (save, serverState: server)) {
			Assert.True (Floor.Ready (g, 19));
			// The boss floor's dungeonStates of 4 survives the restart.
			Assert.Equal (4, g.GC.dungeonStates);
			Assert.Equal ("B20", Floor.Text ("gameCanvas/HUD/floor"));
			Assert.False (Floor.Front ("menuPanel").activeSelf);
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void AFloorClosedMidRunResumesAtTheNextStart ()
	{
		string save = Directory.CreateTempSubdirectory ().FullName, server = Directory.CreateTempSubdirectory ().FullName;
		float blood;
		using (var g = new Game (save, serverState: server)) {
			Floor.EnterDepths (g);
			// Sixty frames drain some blood, so the resumed value is compared against a bar that
			// is no longer full.
			g.Do ("frames 60");
			blood = g.GC.dungeonTime;
			// quit closes the game mid-floor without any error dialog, and the run still resumes.
			g.Do ("quit");
		}
		using (var g = new Game (save, serverState: server)) {
			Assert.True (Floor.Ready (g, 0));
			Assert.Equal (1, g.GC.dungeonStates);
			Assert.Equal ("B1", Floor.Text ("gameCanvas/HUD/floor"));
			Assert.InRange (g.GC.dungeonTime, blood - 5, blood);
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void ARunClearedBeforeClosingIsNotResumed ()
	{
		string save = Directory.CreateTempSubdirectory ().FullName, server = Directory.CreateTempSubdirectory ().FullName;
		using (var g = new Game (save, serverState: server)) {
			Floor.EnterDepths (g);
			g.GC.stopMonster = true;	// monsters held still: a hit would cancel the portal stone
			g.Do ("call gameController potalStoneClick");
			// The clear panel is up before quitting, so the next start is in town.
			Assert.True (g.RunUntil (() => g.GC.clearPanel.activeSelf));
			g.Do ("quit");
		}
		using (var g = new Game (save, serverState: server)) {
			Assert.True (g.InTown ());
		}
	}

	// ---- the rules: the retry's price, the lost gold ----

	[Fact]
	public void TheRetryCostsFiftyGoldForEachFloorDown ()
	{
		using (var g = new Game ()) {
			Floor.EnterDepths (g);
			// Walking to the goal descends once, to floorLevel 1, shown as B2.
			Assert.True (Floor.WalkTo (g, Floor.D (g).map.goalXY, () => g.GC.floorLevel == 1));
			Assert.True (Floor.Ready (g, 1));
			BleedOut (g);
			// 50G for each floor down: floorLevel 0 costs 50 and floorLevel 1 costs 100.
			Assert.Equal ("Retry 100G", Text (g.GC.gameOverPanel, "retrygold/Text"));
			int gold = GM.MyData.gold;
			g.Do ("call gameController clickRetrygold");
			Assert.True (Floor.Ready (g, 1));
			// The full 100 comes out of the gold held, and the retry stays on B2.
			Assert.Equal (gold - 100, GM.MyData.gold);
			Assert.Equal ("B2", Floor.Text ("gameCanvas/HUD/floor"));
		}
	}

	[Fact]
	public void HalfTheRunsGoldIsDroppedAndWaitsOnTheFloorOfDeath ()
	{
		using (var g = new Game ()) {
			// A floor with an action-999 cell; reaching it raises tempGold, the gold found this
			// run.
			EnterDepths (g, (m, t) => Has (m, t, 999));
			int pile = Floor.Cells (g, 999).First ();
			Assert.True (Floor.WalkTo (g, pile, () => g.GC.tempGold > 0));
			int found = g.GC.tempGold, gold = GM.MyData.gold;
			BleedOut (g);
			// Half the found gold is dropped, in integer division: 35 found drops 17.
			Assert.Equal (found / 2 + "G", Text (g.GC.gameOverPanel, "backblack/dropbar/dropGold"));
			g.Do ("call gameController gameOverQuitClick");
			// closeDyingView returns to town without a message.
			g.Do ("call gameController closeDyingView");
			Assert.True (g.InTown ());
			// gold was read after the find, so the player's total falls by the dropped half.
			Assert.Equal (gold - found / 2, GM.MyData.gold);
			// the next run's B2 holds it
			Floor.EnterDepths (g);
			Assert.True (Floor.WalkTo (g, Floor.D (g).map.goalXY, () => g.GC.floorLevel == 1));
			Assert.True (Floor.Ready (g, 1));
			// On the next run's B2, exactly one action-86 cell holds the dropped gold.
			int lost = Floor.Cells (g, 86).Single ();
			gold = GM.MyData.gold;
			// Stepping on it gives back exactly the dropped half.
			Assert.True (Floor.WalkTo (g, lost, () => GM.MyData.gold == gold + found / 2));
			// FirstOrDefault with -1 as default: once taken, no action-86 cell is left on the
			// floor.
			Assert.Equal (-1, Floor.Cells (g, 86).FirstOrDefault (-1));
		}
	}

	// ---- the error path: too little gold ----

	[Fact]
	public void WithTooLittleGoldTheRetryIsRefused ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			// 30 gold is below the 50G retry on B1.
			GM.MyData.gold = 30;
			Floor.EnterDepths (g);
			BleedOut (g);
			g.Do ("call gameController clickRetrygold");
			// The refusal is a message view over the game-over panel: gold untouched, panel still
			// up, and the hero still at 0 hp.
			Assert.Equal ("Not enough gold to retry.", Floor.Text ("frontCanvas/messageView/waku/comment"));
			Assert.True (Floor.Front ("messageView").activeSelf);
			Assert.Equal (30, GM.MyData.gold);
			Assert.True (g.GC.gameOverPanel.activeSelf);
			Assert.Equal (0, g.GC.playerStatus.hp);
		}
	}
}
