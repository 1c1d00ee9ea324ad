/*
 * Drives the town's inventory, quest board, library and hero panel through the same calls and
 * clicks a player makes, then checks both the text shown and the player data in GM.MyData. Small
 * helpers build the hierarchy paths: Box and Row read a label under an inventory slot or quest
 * row, Listed asks whether a quest row exists, Pick clicks a slot once to select it or twice to
 * open its detail, and Confirm calls an inventory action, keeps the question it asked and answers
 * OK. The hero tests also restart a Game on one save folder to see the chosen hero come back.
 */
using System.IO;
using System.Linq;
using MsgPack;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// the town's menus: inventory, quest board and report, library, the hero the game starts with and the hero panel
public class TownMenuTests
{
	/// <summary>
	/// Reuses the shop tests' text reader so that every town test reads labels the same way.
	/// </summary>
	static string Text (string path) { return TownShopTests.Text (path); }

	/// <summary>
	/// Transform.Find reaches inactive children, which GameObject.Find alone does not, so a closed
	/// panel can still be checked with activeSelf.
	/// </summary>
	static GameObject Panel (string name) { return GameObject.Find ("frontCanvas").transform.Find (name).gameObject; }

	/// <summary>
	/// Slots are named itembox plus an index; the sort test shows a filtered tab still holding
	/// names such as itembox5, so the index follows the item's place in the whole list rather than
	/// its row on screen.
	/// </summary>
	static string Box (int i, string child) { return Text ("frontCanvas/inventory/lists/Mask/GridGroup/itembox" + i + "/" + child); }

	/// Selects a row of the inventory; a second click opens its detail.
	static void Pick (Game g, int i, bool detail)
	{
		// The first click only selects, filling the status panel with what the item would add; a
		// second click on the same slot opens the dialogue panel with that item's actions.
		g.Do ("click frontCanvas/inventory/lists/Mask/GridGroup/itembox" + i);
		if (detail) g.Do ("click frontCanvas/inventory/lists/Mask/GridGroup/itembox" + i);
	}

	/// An inventory action that asks first, answered OK.
	static string Confirm (Game g, string method)
	{
		g.Do ("call frontCanvas/inventory " + method);
		// The question is read before OK is pressed, because answering closes the dialog.
		string asked = Text ("frontCanvas/dialog/waku/comment");
		g.Do ("call frontCanvas/dialog clickOK");
		return asked;
	}

	[Fact]
	public void InventoryBoxSelectsEquipsRemovesAndSells ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			// Gold starts at zero so that after a sale it equals the sale price exactly.
			GM.MyData.gold = 0;
			item sword = new item (2, 0), shield = new item (3, 0);
			GM.MyData.items.AddRange (new[] { sword, shield });
			g.Do ("call frontCanvas/inventory showInventory_box");
			Assert.Equal (GM.message [167], Text ("frontCanvas/inventory/title"));
			Assert.Equal ("2", Text ("frontCanvas/inventory/box/nowcount"));
			// The two items just added are the whole count, shown against a box size of 20.
			Assert.Equal ("20", Text ("frontCanvas/inventory/box/maxcount"));
			Assert.Equal (sword.getName (), Box (0, "selectEquip/eqitem/name"));

			Pick (g, 0, false);
			// Selecting alone shows the sword's attack as a blue plus figure, before anything is
			// equipped.
			Assert.Equal ("<color=#2b92fc>+" + sword.getAttack () + "</color>", Text ("frontCanvas/inventory/statusPanel/tosttx0"));
			Pick (g, 0, true);
			Assert.True (Program.Find ("frontCanvas/inventory/dialoguePanel").activeSelf);
			Assert.Equal (GM.message [7], Confirm (g, "clickEquip"));
			// After OK the sword's equip field is 1, the status panel names it under equip1, its
			// attack becomes the shown attack, and the dialogue panel is closed.
			Assert.Equal (1, sword.equip);
			Assert.Equal (sword.getName (), Text ("frontCanvas/inventory/statusPanel/equip1/ename"));
			Assert.Equal (sword.getAttack ().ToString (), Text ("frontCanvas/inventory/statusPanel/sttx0"));
			Assert.False (Program.Find ("frontCanvas/inventory/dialoguePanel").activeSelf);

			Pick (g, 0, true);
			Assert.Equal (GM.message [4], Text ("frontCanvas/inventory/dialoguePanel/eq/equipoff/Text"));
			// Removing asks with message 2, puts equip back to 0 and drops the shown attack to 0.
			Assert.Equal (GM.message [2], Confirm (g, "removeEquip"));
			Assert.Equal (0, sword.equip);
			Assert.Equal ("0", Text ("frontCanvas/inventory/statusPanel/sttx0"));

			Pick (g, 1, true);
			// The sell button ends with a newline and the price in G; selling adds exactly that
			// price to the zero gold and leaves only the sword, so the count falls to 1.
			Assert.EndsWith ("\n" + shield.getSellPrice () + "G", Text ("frontCanvas/inventory/dialoguePanel/eq/sell/Text"));
			Assert.StartsWith (GM.message [128], Confirm (g, "clickSell"));
			Assert.Equal (shield.getSellPrice (), GM.MyData.gold);
			Assert.Equal (new[] { sword }, GM.MyData.items);
			Assert.Equal ("1", Text ("frontCanvas/inventory/box/nowcount"));

			g.Do ("call frontCanvas/inventory closeInventory");
			Assert.False (Panel ("inventory").activeSelf);
			// Closing the inventory hands control back to play, which nowPlaying shows.
			Assert.True (g.GC.nowPlaying);
		}
	}

	[Fact]
	public void SellPricesAreAnEighthForGearAFifthForGemsAndTheListPriceForDrops ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.gold = 0;
			// The gems are a stack of three so part of it can be sold; the jelly, built with four
			// arguments, is sold at its list price of 20 a piece.
			item gear = new item (2, 3), gems = new item (21, 1) { num = 3 }, jelly = new item (100, 4, 5, true);
			GM.MyData.items.AddRange (new[] { gear, gems, jelly });
			// Gear sells for an eighth of its price with integer division; a copy with level 4 is
			// expected to sell for (price + 400) / 8, so the higher level adds 400 to the price
			// before dividing.
			Assert.Equal (gear.getPrice () / 8, gear.getSellPrice ());
			Assert.Equal ((gear.getPrice () + 400) / 8, new item (gear) { level = 4 }.getSellPrice ());
			// 600 is the price of one gem, as the dialog below shows: it starts at one, one
			// clickUp makes two, and 2 × 600 = 1200 leaves one of the three.
			Assert.Equal (600, gems.getSellPrice ());
			Assert.Equal (20, jelly.getSellPrice ());
			g.Do ("call frontCanvas/inventory showInventory_box");

			Pick (g, 1, true);
			g.Do ("call frontCanvas/inventory clickSell");
			Assert.Equal ("/3", Text ("frontCanvas/dialog/waku/number/numoriginal"));
			g.Do ("call frontCanvas/dialog clickUp");
			Assert.Equal ("1200G", Text ("frontCanvas/dialog/waku/number/total"));
			g.Do ("call frontCanvas/dialog clickOK");
			Assert.Equal (1200, GM.MyData.gold);
			Assert.Equal (1, gems.num);

			Pick (g, 2, true);
			Assert.Equal (GM.message [3] + "\n20G", Text ("frontCanvas/inventory/dialoguePanel/detail/sell/Text"));
			g.Do ("call frontCanvas/inventory clickSell");
			// Three clickUps take the jelly count from 1 to 4, so 4 × 20 = 80 gold is added, and
			// selling four removes the jelly, so the stack held four.
			for (int i = 0; i < 3; i++) g.Do ("call frontCanvas/dialog clickUp");
			g.Do ("call frontCanvas/dialog clickOK");
			Assert.Equal (1200 + 80, GM.MyData.gold);
			Assert.DoesNotContain (jelly, GM.MyData.items);
		}
	}

	[Fact]
	public void LockedAndEquippedGearIsKeptFromSellingAndSellAll ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.gold = 0;
			// The first item is not locked yet, worn is equipped with equip = 2, spare is a plain
			// item of kind 0 and gem is of kind 20; only spare is expected to go in the sell all.
			item locked = new item (2, 1), worn = new item (3, 1) { equip = 2 }, spare = new item (0, 1), gem = new item (20, 0);
			GM.MyData.items.AddRange (new[] { locked, worn, spare, gem });
			g.Do ("call frontCanvas/inventory showInventory_box");
			Pick (g, 0, true);
			// clickUnlock sets the item's locked flag here, and clicklock further down clears it
			// again.
			g.Do ("call frontCanvas/inventory clickUnlock");
			Assert.True (locked.locked);
			// Selling a locked item opens no dialog and all four items stay.
			g.Do ("call frontCanvas/inventory clickSell");
			Assert.False (Panel ("dialog").activeSelf);
			Assert.Equal (4, GM.MyData.items.Count);

			g.Do ("call frontCanvas/inventory closeDialogue");
			// Sell all passes over the locked item, the equipped item and the gem and sells only
			// spare, whose price is the whole gold and is shown in yellow at the end of the
			// message.
			Assert.Equal (GM.message [171], Confirm (g, "sellAll"));
			Assert.Equal (new[] { locked, worn, gem }, GM.MyData.items);
			Assert.Equal (spare.getSellPrice (), GM.MyData.gold);
			Assert.EndsWith ("\n<color=yellow>" + spare.getSellPrice () + "G</color>", Text ("frontCanvas/messageView/waku/comment"));

			g.Do ("call frontCanvas/messageView clickMe");
			Pick (g, 0, true);
			g.Do ("call frontCanvas/inventory clicklock");
			Assert.False (locked.locked);
			// Once its lock is cleared the same item sells through the normal confirm.
			Confirm (g, "clickSell");
			Assert.DoesNotContain (locked, GM.MyData.items);
		}
	}

	[Fact]
	public void SortOrdersSwordsShieldsRingsNecksThenTheRestAndTabsFilter ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			item gem = new item (22, 0), neck = new item (1, 0), ring = new item (0, 2), ring0 = new item (0, 0), shield = new item (3, 0), sword = new item (2, 4), magic = new item (12, 0);
			GM.MyData.items.AddRange (new[] { gem, neck, ring, ring0, shield, sword, magic });
			g.Do ("call frontCanvas/inventory showInventory_box");
			Assert.Equal (GM.message [169], Confirm (g, "sort"));
			// Kinds come out as 2, 3, 0, 1 and then the rest in kind order, 12 before 22; the two
			// kind-0 items are ordered by their second argument, 0 before 2.
			Assert.Equal (new[] { sword, shield, ring0, ring, neck, magic, gem }, GM.MyData.items);

			Transform grid = Program.Find ("frontCanvas/inventory/lists/Mask/GridGroup").transform;
			// Each tab keeps the slot names of the sorted list: tab 1 holds the sword, 2 the
			// shield, 3 both kind-0 items and the kind-1 item, 4 the magic and the gem; the chosen
			// tab's button is made non-interactable.
			foreach (var (tab, rows) in new[] { (1, "itembox0"), (2, "itembox1"), (3, "itembox2 itembox3 itembox4"), (4, "itembox5 itembox6") }) {
				g.Do ("call frontCanvas/inventory clickTab " + tab);
				Assert.Equal (rows, string.Join (" ", grid.Cast<Transform> ().Select (t => t.name)));
				Assert.False (Program.Find ("frontCanvas/inventory/lists/tab" + tab).GetComponent<Button> ().interactable);
			}
		}
	}

	/// <summary>
	/// Quest rows are named quest plus the quest id, so rows are found by id, not by position;
	/// Listed checks for such a row among the grid's children.
	/// </summary>
	static string Row (string panel, int quest, string child) { return Text ("frontCanvas/" + panel + "/Mask/GridGroup/quest" + quest + "/" + child); }

	static bool Listed (string panel, int quest)
	{
		return Program.Find ("frontCanvas/" + panel + "/Mask/GridGroup").transform.Cast<Transform> ().Any (t => t.name == "quest" + quest);
	}

	[Fact]
	public void QuestBoardGivesAQuestAndTheReportPaysItWhenDone ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.gold = 0;
			// This walk reaches the quest board, whose title is message 195; from there one step
			// right opens the report view, titled with message 200, and one step left opens the
			// board again.
			TownShopTests.Walk (g, "left left up left left down left");
			Assert.Equal (GM.message [195], Text ("frontCanvas/questboard/title"));
			Assert.Equal ("Defeat 5 Slime", Row ("questboard", 1, "name"));
			Assert.Equal ("300 G", Row ("questboard", 1, "tx"));
			// Quest 3 is not offered yet; it is listed only after quest 1 is reported done at the
			// end.
			Assert.False (Listed ("questboard", 3));

			g.Do ("click frontCanvas/questboard/Mask/GridGroup/quest1");
			Assert.Equal (GM.message [196], Text ("frontCanvas/dialog/waku/comment"));
			g.Do ("call frontCanvas/dialog clickOK");
			// Taking a quest adds it to the player's quests with count 0 and takes its row off the
			// board.
			Assert.Equal (0, GM.MyData.getMyQuestById (1).count);
			Assert.False (Listed ("questboard", 1));
			g.Do ("key Fire2");

			TownShopTests.Walk (g, "right");
			Assert.Equal (GM.message [200], Text ("frontCanvas/questboard/title"));
			Assert.Equal ("0/5", Row ("questboard", 1, "count"));
			g.Do ("click frontCanvas/questboard/Mask/GridGroup/quest1");
			// Reporting a quest still at 0/5 only shows message 201 and changes nothing.
			Assert.Equal (GM.message [201], Text ("frontCanvas/messageView/waku/comment"));
			g.Do ("call frontCanvas/messageView clickMe");
			g.Do ("key Fire2");

			// The count is set to the goal directly, which the report then treats as done.
			GM.MyData.getMyQuestById (1).count = 5;
			TownShopTests.Walk (g, "right");
			Assert.Equal ("5/5", Row ("questboard", 1, "count"));
			g.Do ("click frontCanvas/questboard/Mask/GridGroup/quest1");
			Assert.Equal (GM.message [202], Text ("frontCanvas/dialog/waku/comment"));
			g.Do ("call frontCanvas/dialog clickOK");
			// Reporting pays the 300 G into the zeroed gold, marks the quest complete, shows the
			// sum in yellow, and with no open quest left the report list shows message 204.
			Assert.Equal (300, GM.MyData.gold);
			Assert.True (GM.MyData.getMyQuestById (1).complete);
			Assert.Equal (GM.message [203] + "\n<color=yellow>300G</color>", Text ("frontCanvas/messageView/waku/comment"));
			Assert.Equal (GM.message [204], Text ("frontCanvas/questboard/none"));
			g.Do ("call frontCanvas/messageView clickMe");
			g.Do ("key Fire2");

			TownShopTests.Walk (g, "left");
			Assert.True (Listed ("questboard", 3));
		}
	}

	[Fact]
	public void NoMoreThanMaxQuestQuestsAreTakenAtOnce ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			// The cleared dungeon and the kind-102 drop are set before the board opens; ten quests
			// are then taken, which must equal MAXQUEST, so clicking quest 12 opens no dialog,
			// shows message 197 and leaves its row listed.
			GM.MyData.setClearedDungeonID (1, 10, 0);
			GM.MyData.getItem (new item (102, 1, 5, true));
			g.Do ("call frontCanvas/questboard showQuestBoard 0");
			foreach (int id in new[] { 1, 2, 4, 5, 6, 7, 8, 9, 10, 11 }) {
				g.Do ("click frontCanvas/questboard/Mask/GridGroup/quest" + id);
				g.Do ("call frontCanvas/dialog clickOK");
			}
			g.Do ("click frontCanvas/questboard/Mask/GridGroup/quest12");
			Assert.Equal (GM.MAXQUEST, GM.MyData.countNonComplete ());
			Assert.False (Panel ("dialog").activeSelf);
			Assert.Equal (GM.message [197], Text ("frontCanvas/messageView/waku/comment"));
			Assert.True (Listed ("questboard", 12));
		}
	}

	[Fact]
	public void ItemQuestsTakeTheItemsAndRewardsRaiseWhatTheyName ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			int potions = GM.MyData.maxConsumeItem [2];
			GM.MyData.items.Add (new item (100, 4, 5, true));
			// Quest 2 needs three items; quest 8 already has its count at its goal of 10, so both
			// can be reported at once.
			GM.MyData.myQuest.Add (new questSave (2, -1, 3));
			GM.MyData.myQuest.Add (new questSave (8, 1, 10) { count = 10 });
			g.Do ("call frontCanvas/questboard showQuestBoard 1");
			// An item quest's count is items owned over items needed, 4/3 here, followed by a red
			// bracketed figure; reporting takes three jellies and leaves one.
			Assert.Equal ("4/3<color=red>(0)</color>", Row ("questboard", 2, "count"));
			g.Do ("click frontCanvas/questboard/Mask/GridGroup/quest2");
			g.Do ("call frontCanvas/dialog clickOK");
			// Quest 2's reward raises maxConsumeItem[2] by one, and quest 8 below raises
			// maxConsumeItem[3] by one, named in the message as message 190 with +1.
			Assert.Equal (potions + 1, GM.MyData.maxConsumeItem [2]);
			Assert.Equal (1, GM.MyData.checkItemNum (100));
			Assert.StartsWith ("You handed over 3 Slime Jelly.", Text ("frontCanvas/messageView/waku/comment"));
			g.Do ("call frontCanvas/messageView clickMe");

			int blood = GM.MyData.maxConsumeItem [3];
			g.Do ("click frontCanvas/questboard/Mask/GridGroup/quest8");
			g.Do ("call frontCanvas/dialog clickOK");
			Assert.Equal (blood + 1, GM.MyData.maxConsumeItem [3]);
			Assert.EndsWith (GM.message [190] + " +1</color>", Text ("frontCanvas/messageView/waku/comment"));
		}
	}

	[Fact]
	public void AGemRewardWaitsForRoomInTheBag ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.myQuest.Add (new questSave (10, 2, 5) { count = 5 });
			while (GM.MyData.getInventorySpace () > 0) GM.MyData.items.Add (new item (2, 0));
			g.Do ("call frontCanvas/questboard showQuestBoard 1");
			Assert.Equal (GM.message [208] + GM.message [154] + " x1", Row ("questboard", 10, "tx"));
			g.Do ("click frontCanvas/questboard/Mask/GridGroup/quest10");
			// With the bag full the report shows message 210 and the quest stays open; once one
			// item is removed, the same report completes it and one gem is in the bag.
			Assert.Equal (GM.message [210], Text ("frontCanvas/messageView/waku/comment"));
			Assert.False (GM.MyData.getMyQuestById (10).complete);
			g.Do ("call frontCanvas/messageView clickMe");

			GM.MyData.items.RemoveAt (0);
			g.Do ("click frontCanvas/questboard/Mask/GridGroup/quest10");
			g.Do ("call frontCanvas/dialog clickOK");
			Assert.Equal (1, GM.MyData.checkJemNum (1, 0));
			Assert.True (GM.MyData.getMyQuestById (10).complete);
		}
	}

	[Fact]
	public void LibraryListsQuestsMonstersAndMagic ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.myQuest.Add (new questSave (1, 0, 5) { count = 2 });
			// Quest 99 is not in the quest data; opening the library is expected to drop it from
			// the saved quests.
			GM.MyData.myQuest.Add (new questSave (99, 0, 5));	// no longer in the quest data
			GM.MyData.myQuest.Add (new questSave (2, -1, 3) { complete = true });
			GM.MyData.defeatedMonterCount [0] = 3;
			item magic = new item (11, 0);
			GM.MyData.items.Add (magic);

			g.Do ("call frontCanvas/library showLibrary");
			Assert.Equal ("2/5", Row ("library", 1, "count"));
			// 8% is 1 out of 12 with the fraction cut off; the monster tab's 1/5 gives 20%, and
			// the magic tab's 1/9 gives 11%, also cut off.
			Assert.Equal ("1/2(12) <color=yellow>8%</color>", Text ("frontCanvas/library/info"));
			Assert.Null (GM.MyData.getMyQuestById (99));
			g.Do ("click frontCanvas/library/Mask/GridGroup/quest1");
			// Confirming message 199 on an open quest deletes it from the saved quests and takes
			// its row off the list.
			Assert.Equal (GM.message [199], Text ("frontCanvas/dialog/waku/comment"));
			g.Do ("call frontCanvas/dialog clickOK");
			Assert.Null (GM.MyData.getMyQuestById (1));
			Assert.False (Listed ("library", 1));

			g.Do ("call frontCanvas/library clickTab 1");
			Assert.Equal ("Slime", Text ("frontCanvas/library/Mask/GridGroup/monsterLib0/name"));
			Assert.Equal ("3", Text ("frontCanvas/library/Mask/GridGroup/monsterLib0/num"));
			// A monster with no defeats shows its name as question marks, while Slime, defeated
			// three times, shows its name and count.
			Assert.Equal ("?????", Text ("frontCanvas/library/Mask/GridGroup/monsterLib42/name"));
			Assert.Equal ("1/5 <color=yellow>20%</color>", Text ("frontCanvas/library/info"));
			g.Do ("click frontCanvas/library/Mask/GridGroup/monsterLib0");
			Assert.True (Program.Find ("frontCanvas/library/monsterDetail").activeSelf);
			Assert.Equal ("B1-B10", Text ("frontCanvas/library/monsterDetail/detail/floor"));
			Assert.Equal ("<color=black>HP</color> 20", Text ("frontCanvas/library/monsterDetail/detail/HP"));
			Assert.Equal ("Slime Jelly", Text ("frontCanvas/library/monsterDetail/detail/wakuitem1/itemname"));
			g.Do ("call frontCanvas/library closeMonsterDetail");
			Assert.False (Program.Find ("frontCanvas/library/monsterDetail").activeSelf);

			g.Do ("call frontCanvas/library clickTab 2");
			// The magic tab lists only the one magic item owned, so Single finds exactly one row.
			Transform row = Program.Find ("frontCanvas/library/Mask/GridGroup").transform.Cast<Transform> ().Single ();
			Assert.Equal (magic.getName (), row.Find ("name").GetComponent<Text> ().text);
			Assert.Equal ("1/9 <color=yellow>11%</color>", Text ("frontCanvas/library/info"));

			g.Do ("call frontCanvas/library closeLibrary");
			Assert.False (Panel ("library").activeSelf);
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void TheFirstJobIsTheHeroAndTheSavedHeroComesBackAtTheNextStart ()
	{
		// Both Games use this save folder, so the second reads what the first saved.
		string save = Directory.CreateTempSubdirectory ().FullName;
		using (var g = new Game (save)) {
			Assert.True (g.InTown ());
			main m = GameObject.Find ("main").GetComponent<main> ();
			// A new player owns only hero 1, which is current and drawn from a clone of the
			// player1 prefab.
			Assert.Equal (1, m.nowHero.id);
			Assert.Equal (1, GM.MyData.selectedHero);
			Assert.Equal (1, GM.MyData.myHeros.Single ().id);
			Assert.Equal ("player1(Clone)", g.Player.player.name);
			// Hero 2 is added, made current and saved before the first Game is disposed, so the
			// next start must draw player2.
			GM.MyData.addHero (2);
			GM.MyData.setCurrentHero (2);
			GM.MyData.save ();
		}
		using (var g = new Game (save)) {
			Assert.True (g.InTown ());
			Assert.Equal (2, GameObject.Find ("main").GetComponent<main> ().nowHero.id);
			Assert.Equal (new[] { 1, 2 }, GM.MyData.myHeros.Select (h => h.id));
			Assert.Equal ("player2(Clone)", g.Player.player.name);
		}
	}

	static heroSelect Model (int hero) { return Program.Find ("frontCanvas/heroSelect/Mask/GridGroup/hero" + hero).GetComponentsInChildren<heroSelect> (true).Single (); }

	[Fact]
	public void TheHeroPanelMakesAnOwnedHeroCurrentAndRefusesOneNotOwned ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			main m = GameObject.Find ("main").GetComponent<main> ();
			GameObject hero = g.Player.player;
			g.Do ("call main showHeroSelect");
			Assert.Equal ("<color=yellow>Adventurer</color>", Text ("frontCanvas/heroSelect/Mask/GridGroup/hero1/name"));
			Assert.Equal ("Ranger", Text ("frontCanvas/heroSelect/Mask/GridGroup/hero2/name"));
			Assert.True (Model (1).selected && Model (1).activesw);
			int y = g.Player.y;
			g.Do ("key up");
			// While the hero panel is open, a key press does not move the hero.
			Assert.Equal (y, g.Player.y);	// play stops while the panel is open

			// Clicking a hero not owned shows message 256 and changes nothing: the current hero,
			// the saved choice and the player object stay as they were.
			g.Do ("click frontCanvas/heroSelect/Mask/GridGroup/hero2");
			Assert.Equal (GM.message [256], Text ("frontCanvas/messageView/waku/comment"));
			Assert.Equal (1, m.nowHero.id);
			Assert.Equal (1, GM.MyData.selectedHero);
			Assert.Same (hero, g.Player.player);
			g.Do ("call frontCanvas/messageView clickMe");

			GM.MyData.addHero (2);
			// Once owned, a click swaps the hero at once: a player2 clone with its arm parts takes
			// over, the old object is destroyed so Unity's == reports it as null, and the server's
			// stored data already holds selectedHero 2.
			g.Do ("click frontCanvas/heroSelect/Mask/GridGroup/hero2");
			Assert.Equal (2, m.nowHero.id);
			Assert.Equal ("player2(Clone)", g.Player.player.name);
			Assert.NotNull (g.Player.player.transform.Find ("arm"));
			Assert.NotNull (g.Player.player.transform.Find ("body/leftarm"));
			Assert.True (hero == null);
			Assert.Equal (2, new ObjectPacker ().Unpack<savedata> (g.Server.State.Users [GM.MyData.identifier].Data).selectedHero);
			Assert.Equal ("<color=yellow>Ranger</color>", Text ("frontCanvas/heroSelect/Mask/GridGroup/hero2/name"));
			Assert.True (Model (2).selected);
			Assert.False (Model (1).selected);

			// Closing the panel clears activesw on the model and play resumes, so a key up moves
			// the hero one row.
			g.Do ("call main closeHeroSelect");
			Assert.False (Panel ("heroSelect").activeSelf);
			Assert.False (Model (2).activesw);
			g.Do ("key up");
			Assert.Equal (y - 1, g.Player.y);
			Assert.Empty (Engine.Errors);
		}
	}
}
