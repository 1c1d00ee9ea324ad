/*
 * Drives a running Game through key presses, direct UI calls, drags and typed text, then checks
 * screen texts, the player's data, PlayerPrefs and the test server's stored state. Obj finds the
 * first path segment as an active root, then searches the rest beneath it, so inactive children
 * can still be reached and tested with Shown. The shared helpers walk fixed key routes to the bar
 * or the gate, and run a quick death on B1 followed by a return that leaves a dying message.
 * Several tests chain these helpers so the server already holds a result before the dungeon dialog
 * or a floor is read. Restart tests build a second Game on the first one's save folder through
 * ServerTests.Device, so only persisted values carry over.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The town's services and menus: the bar, the settings, the data transfer, the dungeon
// dialog with its rankings and a floor's dying messages, the review, connection-error, share and notification.
public class TownServicesTests
{
	// an object of the screen, also one the scene holds only as a placeholder so far
	static GameObject Obj (string path)
	{
		// Splitting into at most two parts keeps everything after the first slash whole, so
		// "frontCanvas/dialog/waku/comment" gives the root "frontCanvas" and the child path
		// "dialog/waku/comment". A path needs at least one slash, or p [1] is out of range.
		string[] p = path.Split ('/', 2);
		// GameObject.Find only returns active objects, so the root must be active, while
		// Transform.Find also reaches inactive children below it.
		return GameObject.Find (p [0]).transform.Find (p [1]).gameObject;
	}

	static Text Text (string path) { return Obj (path).GetComponent<Text> (); }

	/// <summary>
	/// activeInHierarchy is false whenever any parent is off, unlike the activeSelf checks used
	/// elsewhere.
	/// </summary>
	static bool Shown (string path) { return Obj (path).activeInHierarchy; }

	// ---- the bar (town event action 75, option 0) ----

	static void WalkToTheBar (Game g)
	{
		// The key route only fits from where the player stands when the town has just loaded, and
		// each key is either a step or a bump into what lies ahead.
		Assert.True (g.InTown ());
		foreach (string key in new[] { "up", "up", "up", "up", "up", "up", "left", "left", "left", "left", "left", "up", "up", "up", "up" })
			g.Do ("key " + key);
	}

	[Fact]
	public void BarDrinkCostsFiftyGoldAndGivesOneBuff ()
	{
		using (var g = new Game ()) {
			WalkToTheBar (g);
			Assert.Contains ("Drink it? (50G)", Text ("frontCanvas/dialog/waku/comment").text);
			g.Do ("key Fire1");
			// A fresh save holds 100 gold, as the fresh device in the transfer test shows, so one
			// 50G drink leaves 50.
			Assert.Equal (50, GM.MyData.gold);
			int drink = Array.FindIndex (GM.MyData.drinkingParam, p => p > 0);	// blood time +10-30, 1-3, max hp +10-50
			// The bounds are picked by the buff's index, so a max-hp drink (index 2) must land
			// between 10 and 50.
			Assert.InRange (GM.MyData.drinkingParam [drink], new[] { 10, 1, 10 } [drink], new[] { 30, 3, 50 } [drink]);
			Assert.Single (GM.MyData.drinkingParam.Where (p => p > 0));
			// Messages 221 to 223 follow the order of drinkingParam, so the text names the one
			// buff that was given.
			Assert.StartsWith ("The " + GM.message [221 + drink], Text ("frontCanvas/dialog/waku/comment").text);
			g.Do ("key Fire1");
			foreach (string key in new[] { "down", "up", "up" })	// one drink per buff
				g.Do ("key " + key);
			// The refusal appears in messageView, not in the dialog that offered the drink.
			Assert.Equal ("You already had a drink.", Text ("frontCanvas/messageView/waku/comment").text);
		}
	}

	[Fact]
	public void BarServesNoDrinkBelowFiftyGold ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			// One gold below the price, so the bar must leave both the gold and every buff
			// untouched.
			GM.MyData.gold = 49;
			WalkToTheBar (g);
			g.Do ("key Fire1");
			Assert.Equal (49, GM.MyData.gold);
			Assert.All (GM.MyData.drinkingParam, p => Assert.Equal (0, p));
		}
	}

	[Fact]
	public void TheDrinkShowsInTheInventoryLastsOneRunAndTheBarServesAgain ()
	{
		using (var g = new Game ()) {
			WalkToTheBar (g);
			g.Do ("key Fire1");
			// The first Fire1 accepts the drink and the second closes the message that follows.
			g.Do ("key Fire1");
			g.Do ("call frontCanvas/inventory showInventory_box");
			// The value is read while the buff is still active, because dying and returning to
			// town clear it.
			string shown = Text ("frontCanvas/inventory/statusPanel/sttx4").text;
			g.Do ("call frontCanvas/inventory closeInventory");
			DieOnB1 (g);
			// The comparison waits until the run so it can use that run's dungeonTimeMax.
			Assert.Equal ((g.GC.dungeonTimeMax * 10).ToString (), shown);	// the run's blood cap
			LeaveDyingMessage (g);
			Assert.All (GM.MyData.drinkingParam, p => Assert.Equal (0, p));
			// Exactly one town cell holds event action 75 with option 0, and walking stops as soon
			// as the dialog opens.
			Assert.True (Floor.WalkTo (g, Floor.Cells (g, 75, 0).Single (), Floor.DialogOpen));
			Assert.Contains ("Drink it? (50G)", Text ("frontCanvas/dialog/waku/comment").text);
		}
	}

	// ---- settings ----

	static void Drag (Game g, string bar, float dx) { g.Do ("drag frontCanvas/config/configGroup/pnl/" + bar + " " + dx); }

	[Fact]
	public void SettingsAreKeptAndAppliedAtTheNextStart ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			g.Do ("call frontCanvas/config clickConfig");
			Assert.Equal ("Settings", Text ("frontCanvas/config/title").text);
			// Each of the five toggles is flipped once from its starting state.
			foreach (string toggle in new[] { "clickShadow", "clickSound", "clickController", "clickTapmode", "clickLandscape" })
				g.Do ("call frontCanvas/config " + toggle);
			Assert.True (GM.ScreenWidth > GM.ScreenHeight);	// landscape at once, through main.setOrien
			Assert.True (Shown ("frontCanvas/config/configGroup/pnl/landscape/on"));
			Assert.True (Shown ("frontCanvas/config/configGroup/pnl/tapmode/off"));
			Drag (g, "BGM/bgmBar", 138);	// from the middle, where 0.5 stands
			Drag (g, "SE/seBar", -138);
			// -900 overshoots the left end, so the knob stops there at the longest swipe, 60.
			Drag (g, "flick/touchBar", -900);
			g.Do ("call frontCanvas/config clickCloseConfig");
			Assert.False (Shown ("frontCanvas/config"));
			// Closing the panel is what writes the prefs, and the shadow setting, flipped off, is
			// stored as 0.
			Assert.Equal (0, PlayerPrefs.GetInt ("shadow"));
			Assert.Equal (0.75f, PlayerPrefs.GetFloat ("bgmVolume"));
			Assert.Equal (0.25f, PlayerPrefs.GetFloat ("seVolume"));
			Assert.Equal (60f, PlayerPrefs.GetFloat ("touchDistance"));
			Assert.Equal (1, PlayerPrefs.GetInt ("Landscape"));

			// These statics are reset so the checks below can only pass if the new instance reads
			// the saved prefs.
			GM.shadow = GM.sound = GM.tapMode = true;	// what a new process starts with
			GM.virtualPad = false;
			GM.Landscape = 0;
			using (var again = ServerTests.Device (g, g.Save)) {
				Assert.True (again.InTown ());
				Assert.False (GM.shadow);
				Assert.Equal (8, QualitySettings.level);
				// Sound switched off shows up as a listener volume of zero.
				Assert.Equal (0f, AudioListener.volume);
				Assert.False (GM.tapMode);
				Assert.True (again.Player.VirtualPad.activeSelf);
				Assert.Equal (0.75f, again.GC.audioSourceBGM.volume);
				Assert.Equal (0.25f, again.GC.audioSource.volume);
				Assert.Equal (60f, GM.touchDistance);
				Assert.True (GM.ScreenWidth > GM.ScreenHeight);
				again.Do ("call frontCanvas/config clickConfig");	// the knobs stand where they were left
				// The saved volume of 0.75 puts the knob back at 138, the same distance it was
				// dragged.
				Assert.Equal (138f, Obj ("frontCanvas/config/configGroup/pnl/BGM/bgmBar").GetComponent<RectTransform> ().anchoredPosition.x);
				Assert.Equal (-138f, Obj ("frontCanvas/config/configGroup/pnl/SE/seBar").GetComponent<RectTransform> ().anchoredPosition.x);
				Assert.True (Shown ("frontCanvas/config/configGroup/pnl/shadow/off"));
			}
		}
	}

	[Fact]
	public void SlidersStopAtTheirEndsAndResetSetsTheSwipeLength ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			g.Do ("call frontCanvas/config clickConfig");
			// 900 is past the right end, so the volume stops at 1.
			Drag (g, "BGM/bgmBar", 900);
			Drag (g, "flick/touchBar", -900);
			Assert.Equal (1f, GM.bgmVolume);
			Assert.Equal (60f, GM.touchDistance);	// left is the longest swipe
			g.Do ("call frontCanvas/config clickReset");
			// Reset gives 27, not the 60 that was dragged.
			Assert.Equal (27f, GM.touchDistance);
		}
	}

	// ---- data transfer ----

	static void TypeTransferKey (Game g, string key)
	{
		g.Do ("call frontCanvas/config clickConfig");
		// The key is typed into the settings input field before clickRetrive sends it.
		g.Do ("type frontCanvas/config/configGroup/pnl/base4/InputField " + key);
		g.Do ("call frontCanvas/config clickRetrive");
	}

	[Fact]
	public void TransferKeyMovesTheDataToAFreshDevice ()
	{
		using (var a = new Game ()) {
			Assert.True (a.InTown ());
			GM.MyData.gold = 777;
			a.Do ("call frontCanvas/config clickConfig");
			a.Do ("call frontCanvas/config clickTransfer");
			Assert.Contains ("Issue a transfer code?", Text ("frontCanvas/dialog/waku/comment").text);
			a.Do ("call frontCanvas/dialog clickOK");
			Assert.True (Shown ("frontCanvas/config/migratecodeview"));
			string key = Text ("frontCanvas/config/migratecodeview/waku/codeText").text;
			// An issued code is ten characters long.
			Assert.Equal (10, key.Length);
			Assert.False (PlayerPrefs.HasKey ("myData"));

			// Without a save folder this device starts fresh with 100 gold, which the next lines
			// check.
			using (var b = ServerTests.Device (a)) {
				Assert.True (b.InTown ());
				Assert.Equal (100, GM.MyData.gold);
				TypeTransferKey (b, key);
				Assert.Equal ("Your data was moved. Please restart the game.", Text ("frontCanvas/config/migratecodeview/waku/comment").text);
				b.Do ("call frontCanvas/config clickQuit");
				// Quit only sets Engine.QuitRequested, and the restart below is a separate Game on
				// b's save.
				Assert.True (Engine.QuitRequested);
				using (var restarted = ServerTests.Device (b, b.Save)) {
					Assert.True (restarted.InTown ());
					// The gold display pads to seven digits, so 777 reads "0000777".
					Assert.Equal ("0000777", Text ("frontCanvas/menuPanel/status/gold/goldnum").text);
				}
			}
		}
	}

	[Fact]
	public void WrongOrEmptyTransferKeyIsRefused ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			// The key has the right length but was never issued.
			TypeTransferKey (g, "WRONGKEY42");
			Assert.Equal ("This code cannot be used.", Text ("frontCanvas/messageView/waku/comment").text);
			Assert.False (GM.MyData.resetFlg);
			Assert.False (Shown ("frontCanvas/config/migratecodeview"));
			// Clearing the text makes sure the empty-key check sees a new refusal rather than the
			// one left from before.
			Text ("frontCanvas/messageView/waku/comment").text = "";
			TypeTransferKey (g, "");
			Assert.Equal ("This code cannot be used.", Text ("frontCanvas/messageView/waku/comment").text);
		}
	}

	// ---- the dungeon dialog, its rankings and a floor's dying messages ----

	static void WalkToTheGate (Game g)
	{
		Assert.True (g.InTown ());
		// Up to twelve steps north, stopping early once the dungeon dialog shows.
		for (int i = 0; i < 12 && !Shown ("frontCanvas/dungeonDialog"); i++) g.Do ("key up");
		// The rankings are read only after the loading indicator goes away, within a limit of 300.
		Assert.True (g.RunUntil (() => Obj ("frontCanvas/dungeonDialog/box/loading").activeSelf == false, 300));
	}

	// enters B1 through the gate and gives up there (pause, quit): the game-over panel
	static void DieOnB1 (Game g)
	{
		Floor.EnterDepths (g);
		g.Do ("call gameController pauseClick");
		// Pausing and then quitting give up the run, and Fire1 confirms it.
		g.Do ("call gameController pauseQuitClick");
		g.Do ("key Fire1");
		Assert.True (g.RunUntil (() => Shown ("gameCanvas/gameOverPanel/retryReward"), 300));
	}

	// back to town from the game-over panel, leaving the preset dying message 0 on the way
	static void LeaveDyingMessage (Game g)
	{
		g.Do ("call gameController gameOverQuitClick");
		// Preset message 0 is picked before sending, which is why the floor test expects "Watch
		// your step here.".
		g.Do ("call gameController dyingBtn 0");
		g.Do ("call gameController sendDyingMessage");
		Assert.True (g.InTown ());
	}

	static string[] Row (Transform row)
	{
		// Null and empty text both become "", so a row with no name compares equal to "".
		return new[] { "rank", "name", "floor", "score" }.Select (n => row.Find (n).GetComponent<Text> ().text ?? "").ToArray ();	// a null text shows empty
	}

	static string[][] Rows ()
	{
		// Only cloned rankingList rows are counted, which leaves out the separate myData row.
		return Obj ("frontCanvas/dungeonDialog/box/ranking/GridGroup").transform.Cast<Transform> ()
			.Where (t => t.name == "rankingList(Clone)").Select (Row).ToArray ();
	}

	[Fact]
	public void DungeonDialogShowsTheRankingsAndMyRank ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			g.Server.State.Users ["rival"] = new ServerUser { Name = "Rival" };
			g.Server.State.Results.Add (new ServerResult { Identifier = "rival", Dungeon = 1, Floor = 7, Type = 1, Score = 900,
				FloorRecorded = true, Time = DateTimeOffset.UtcNow.AddDays (-7).ToUnixTimeSeconds () });
			DieOnB1 (g);
			LeaveDyingMessage (g);
			WalkToTheGate (g);
			Assert.Equal ("The Depths", Text ("frontCanvas/dungeonDialog/box/kuro/title").text);
			// This week holds only the player's own B1 run, with an empty name and a score of 0.
			Assert.Equal (new[] { "1", "", "B1", "(0)" }, Rows ().Single ());
			Assert.Equal (new[] { "1", "", "B1", "(0)" }, Row (Obj ("frontCanvas/dungeonDialog/box/ranking/GridGroup/myData").transform));
			g.Do ("call frontCanvas/dungeonDialog clickLastWeek");
			Assert.Equal (new[] { "1", "Rival", "B7", "(900)" }, Rows ().Single ());
			// "-" stands for no rank in the shown period.
			Assert.Equal ("-", Text ("frontCanvas/dungeonDialog/box/ranking/GridGroup/myData/rank").text);
			g.Do ("call frontCanvas/dungeonDialog clickAll");
			// All time, the rival's 900 ranks above the player's 0, so the player is second.
			Assert.Equal (new[] { "Rival", "" }, Rows ().Select (r => r [1]));
			Assert.Equal ("2", Text ("frontCanvas/dungeonDialog/box/ranking/GridGroup/myData/rank").text);
			// The tab that is showing has its button disabled.
			Assert.False (Obj ("frontCanvas/dungeonDialog/box/allrank").GetComponent<Button> ().interactable);
		}
	}

	[Fact]
	public void FloorShowsItsDyingMessagesAndDeathCount ()
	{
		using (var g = new Game ()) {
			DieOnB1 (g);
			LeaveDyingMessage (g);
			WalkToTheGate (g);
			// The existing floorTX objects are taken first, so the ones created after Fire1 can be
			// told apart from them.
			floorTX[] before = g.GC.screenFront.GetComponentsInChildren<floorTX> ();
			g.Do ("key Fire1");
			Text deaths = null;
			// Waits for the first new floorTX whose deathText is no longer empty.
			Assert.True (g.RunUntil (() => (deaths = g.GC.screenFront.GetComponentsInChildren<floorTX> ().Except (before)
				.Select (f => f.transform.Find ("deathText").GetComponent<Text> ()).FirstOrDefault (t => t.text != "")) != null));
			// One death was counted, from DieOnB1.
			Assert.Equal ("Fallen here: 1", deaths.text);
			// The single action 92 on the floor is the dying message left by LeaveDyingMessage.
			eventAction message = g.GC.newdungeon.eventTableData.SelectMany (e => e.eventActions).Single (a => a.action == 92);
			Assert.Equal ("Watch your step here.", message.message [0]);
			g.GC.actionEvent (message);	// the hero steps on it
			// The message appears in the damage panel's DM0 text.
			Assert.Equal ("Watch your step here.", g.GC.damagePanel.transform.Find ("DM0").GetComponent<Text> ().text);
		}
	}

	// ---- review, connection error, share, notification ----

	[Fact]
	public void ReviewDialogAtTheTenthClearOpensTheStorePage ()
	{
		string save = Directory.CreateTempSubdirectory ().FullName;
		// DataPath points at the fresh folder before the count is set, and the Game is then opened
		// on that same folder.
		Engine.DataPath = save;
		PlayerPrefs.SetInt ("pleaseReviewCount", 10);	// ten clears so far
		using (var g = new Game (save)) {
			Assert.True (g.InTown ());
			Assert.True (g.RunUntil (() => Shown ("frontCanvas/reviewDialog"), 30));
			Assert.Equal ("Enjoying the game? Please leave a review!", Text ("frontCanvas/reviewDialog/waku/comment").text);
			var log = new StringWriter ();
			// Capturing Engine.Log makes the store-page open visible as a log line.
			Engine.Log = log;
			g.Do ("call frontCanvas/reviewDialog clickOK");
			Assert.False (Shown ("frontCanvas/reviewDialog"));
			Assert.Contains ("Application.OpenURL market://", log.ToString ());
			Assert.Equal (1, PlayerPrefs.GetInt ("reviewAnswered"));
		}
	}

	[Fact]
	public void ReviewIsAskedAtTenThenEveryTwentyUntilNever ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			dialog_review review = Obj ("frontCanvas/reviewDialog").GetComponent<dialog_review> ();
			// For each count from 1 to 40, one clear is added, the dialog is hidden, and
			// pleaseReview is asked; hiding the dialog first stops an earlier showing from
			// counting again.
			var asked = Enumerable.Range (1, 40).Where (n => {
				review.addPleaseReview ();
				review.gameObject.SetActive (false);
				review.pleaseReview ();
				return review.gameObject.activeSelf;
			}).ToArray ();
			// The dialog is asked at counts 10, 20 and 40, and not at 30.
			Assert.Equal (new[] { 10, 20, 40 }, asked);
			g.Do ("frames 10");
			g.Do ("call frontCanvas/reviewDialog clickCancel2");
			review.addPleaseReview ();
			review.pleaseReview ();
			// After clickCancel2, one more clear still leaves the count at 0.
			Assert.Equal (0, PlayerPrefs.GetInt ("pleaseReviewCount"));
		}
	}

	[Fact]
	public void ServerDownShowsTheErrorDialogAndRetryGoesOn ()
	{
		// The server is stopped before the game starts, so its first request fails.
		using (var g = new Game (configure: s => s.Stop ())) {
			Assert.True (g.RunUntil (() => Shown ("frontCanvas/errDialog"), 300));
			// A new server is started on the same port and data folder, so the retry reaches it.
			using (GameServer back = GameServer.Start (g.Server.Port, Game.DataFolder, null)) {
				g.Do ("call main clickConnectionErrRetry");
				Assert.False (Shown ("frontCanvas/errDialog"));
				Assert.True (g.InTown ());
			}
		}
	}

	[Fact]
	public void QuitFromTheErrorDialogEndsTheGame ()
	{
		using (var g = new Game (configure: s => s.Stop ())) {
			Assert.True (g.RunUntil (() => Shown ("frontCanvas/errDialog"), 300));
			g.Do ("call main clickConnectionErrQuit");
			Assert.True (Engine.QuitRequested);
		}
	}

	[Fact]
	public void ScreenshotIsSharedThroughTheShareSheet ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			g.Do ("call gameController captureClick");
			g.Do ("frames 30");
			Assert.True (Shown ("gameCanvas/capturePanel/shareButton"));
			// The capture writes ScreenShot.png into the save folder within the 30 frames.
			Assert.True (File.Exists (Path.Combine (g.Save, "ScreenShot.png")));
			var log = new StringWriter ();
			Engine.Log = log;
			g.Do ("call gameController clickShare");
			Assert.Contains ("SocialConnector.Share: I am exploring the depths! | BlockQuest http://blockquest.example/ image " + Path.Combine (g.Save, "ScreenShot.png"), log.ToString ());
			g.Do ("call gameController captureClose");
			Assert.False (Shown ("gameCanvas/capturePanel"));
			// Closing the capture panel returns to play.
			Assert.True (g.GC.nowPlaying);
		}
	}

	[Fact]
	public void RewardedRetrySetsTheLocalNotification ()
	{
		using (var g = new Game ()) {
			DieOnB1 (g);
			var log = new StringWriter ();
			Engine.Log = log;
			g.Do ("call gameCanvas/gameOverPanel/retryReward clickRetryReward");
			Assert.Contains ("LocalNotification.sendNotification", log.ToString ());
			Assert.Contains ("setMessage: Your free retry is ready again!", log.ToString ());
			// AdTime [2] is set to the current time, within five seconds.
			Assert.InRange (timeUtil.getUnixTime (DateTime.Now) - GM.MyData.AdTime [2], 0, 5);
			Assert.True (g.RunUntil (() => !Shown ("gameCanvas/gameOverPanel") && g.GC.dungeonStates == 1 && g.GC.nowPlaying));	// the video's retry: B1 again
		}
	}
}
