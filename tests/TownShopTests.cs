/*
 * Tests the shops and the blacksmith, reaching them by fixed key routes or by calling the show
 * methods directly, then buying and checking gold, item counts, capacities and row texts. Buy is
 * the shared purchase path: it clicks a row, confirms with OK, reads messageView and taps it away,
 * so each purchase returns a message that is compared with a GM.message entry. Rows are addressed
 * as goods followed by their index in itemShop.goods, and blacksmith slots as arm1 to arm3. One
 * test reopens the same save and server folders to check that a purchase was kept. Several tests
 * set capacities, purchase counts or AdTime directly and then read the prices and timers the
 * screen derives from them.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// the town's shops (weapons and gems with the video gem, items in town and in the dungeon, capacities) and the blacksmith
public class TownShopTests
{
	/// Typed keys, one word a key ("up up left"), each a step or a bump into what is there.
	internal static void Walk (Game g, string keys)
	{
		// Each space-separated word is sent as one key.
		foreach (string k in keys.Split (' ')) g.Do ("key " + k);
	}

	internal static string Text (string path)
	{
		return Program.Find (path).GetComponent<Text> ().text;
	}

	/// <summary>
	/// Transform.Find reaches itemShop even when it is inactive, so Shop.activeSelf can be tested
	/// both open and closed.
	/// </summary>
	static GameObject Shop { get { return GameObject.Find ("frontCanvas").transform.Find ("itemShop").gameObject; } }

	/// <summary>
	/// Row i is named goods followed by i, the same index used in shop.goods.
	/// </summary>
	static string Row (int i, string child) { return Text ("frontCanvas/itemShop/Mask/GridGroup/goods" + i + "/" + child); }

	/// A row's button, then OK in the confirm dialog; returns the message shown after it.
	static string Buy (Game g, string row)
	{
		g.Do ("click frontCanvas/itemShop/Mask/GridGroup/" + row);
		g.Do ("call frontCanvas/dialog clickOK");
		// The message is read before clickMe closes it.
		string said = Text ("frontCanvas/messageView/waku/comment");
		g.Do ("call frontCanvas/messageView clickMe");
		return said;
	}

	[Fact]
	public void WeaponShopSellsGearAndGemsByTabAndRefusesWhatGoldCannotPay ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.gold = 300;
			Walk (g, "up up up up up up left up up up up");
			Assert.True (Shop.activeSelf);
			itemShop shop = Shop.GetComponent<itemShop> ();
			// The first piece of non-gem gear that 300 gold can pay for.
			int i = shop.goods.FindIndex (x => !x.isGem () && x.getPrice () <= 300);
			item gear = shop.goods [i];
			Assert.Equal (gear.getPrice () + "G", Row (i, "price"));

			Assert.Equal (GM.message [14], Buy (g, "goods" + i));
			Assert.Equal (300 - gear.getPrice (), GM.MyData.gold);
			Assert.Equal (gear.getName (), GM.MyData.items.Single ().getName ());
			// The bought gear leaves the shop's stock.
			Assert.DoesNotContain (gear, shop.goods);

			int gem = shop.goods.FindIndex (x => x.isGem () && x.level == 3);
			// Gold is now 300 minus the gear's price, too little for this level-3 gem, so message
			// 5 refuses it and the gold stays the same.
			Assert.Equal (GM.message [5], Buy (g, "goods" + gem));
			Assert.Equal (300 - gear.getPrice (), GM.MyData.gold);

			g.Do ("call frontCanvas/itemShop clickTab 1");
			Transform grid = Program.Find ("frontCanvas/itemShop/Mask/GridGroup").transform;
			// Substring (5) drops "goods" from the row name to get the index, and every row on tab
			// 1 has inventory kind 1.
			Assert.All (grid.Cast<Transform> (), row => Assert.Equal (1, shop.goods [int.Parse (row.name.Substring (5))].getInventoryKind ()));
			Assert.False (Program.Find ("frontCanvas/itemShop/tab1").GetComponent<Button> ().interactable);

			g.Do ("key Fire2");
			Assert.False (Shop.activeSelf);
			Assert.True (g.GC.nowPlaying);
		}
	}

	[Fact]
	public void TownItemShopSellsOneAndPacksUpToTheCapacity ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.gold = 100;
			GM.MyData.itemArrow = 5;
			GM.MyData.itemPotion = 0;
			GM.MyData.maxConsumeItem [0] = GM.MyData.maxConsumeItem [2] = 10;
			// This route ends at the town item shop, two cells left of the weapon shop's route.
			Walk (g, "up up up up up up left up up up left left up");
			Assert.Equal ("ALLOW", Row (2, "name"));
			Assert.Equal ("15G", Row (2, "price"));
			Assert.Equal ("5", Row (6, "num"));
			// The pack offers the remaining room, 10 - 5 = 5 arrows, at 5 × 15 = 75G.
			Assert.Equal ("75G", Row (6, "price"));

			Assert.Equal (GM.message [15], Buy (g, "goods2"));
			Assert.Equal (6, GM.MyData.itemArrow);
			// One arrow gives 6 and 100 - 15 = 85 gold, and the pack shrinks to the 4 that still
			// fit.
			Assert.Equal (85, GM.MyData.gold);
			Assert.Equal ("4", Row (6, "num"));
			Assert.Equal (GM.message [15], Buy (g, "goods6"));
			Assert.Equal (10, GM.MyData.itemArrow);
			// Four arrows at 60G leave 85 - 60 = 25 gold and a full quiver of 10.
			Assert.Equal (25, GM.MyData.gold);
			// With no room left, the single-arrow row is gone and Program.Find throws.
			Assert.Throws<Exception> (() => Program.Find ("frontCanvas/itemShop/Mask/GridGroup/goods2"));

			// 25 gold is too little for the potion row, so message 5 refuses it.
			Assert.Equal (GM.message [5], Buy (g, "goods4"));
			g.Do ("key Fire2");
			Assert.Equal ("10/10", Text ("frontCanvas/menuPanel/status/arrow"));
		}
	}

	[Fact]
	public void APurchaseIsKeptWhenTheAppIsClosed ()
	{
		// Separate save and server folders are passed again to the second Game, so the purchase
		// must survive on both sides.
		string save = Directory.CreateTempSubdirectory ().FullName, server = Directory.CreateTempSubdirectory ().FullName;
		using (var g = new Game (save, serverState: server)) {
			Assert.True (g.InTown ());
			Walk (g, "up up up up up up left up up up left left up");
			Assert.Equal (GM.message [15], Buy (g, "goods2"));
			g.Do ("quit");
		}
		using (var g = new Game (save, serverState: server)) {
			Assert.True (g.InTown ());
			// One arrow bought at 15G from the starting 100 gold leaves 85 gold and 6 arrows.
			Assert.Equal ((85, 6), (GM.MyData.gold, GM.MyData.itemArrow));
		}
	}

	/// Through the town's cellar door; the cellar's opening message is tapped away.
	static void EnterCellar (Game g)
	{
		Walk (g, "up up up up up right right right right right");
		// dungeonStates 3 marks the cellar; after 100 frames Fire1 taps away its opening message,
		// and then the helper waits until the hero can move.
		Assert.True (g.RunUntil (() => g.GC.dungeonStates == 3));
		g.Do ("frames 100");
		g.Do ("key Fire1");
		Assert.True (g.RunUntil (() => g.GC.nowPlaying && !g.Player.nowMoving, 300));
	}

	[Fact]
	public void DungeonItemShopInTheCellarSellsForTheRoad ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.gold = 100;
			GM.MyData.itemPotion = 0;
			GM.MyData.maxConsumeItem [2] = 10;
			EnterCellar (g);
			Walk (g, "right up");
			Assert.True (Shop.activeSelf);
			Assert.Equal ("50G", Row (4, "price"));
			// The dungeon shop answers with message 16, not the 15 used in town.
			Assert.Equal (GM.message [16], Buy (g, "goods4"));
			Assert.Equal (1, GM.MyData.itemPotion);
			Assert.Equal (50, GM.MyData.gold);
			g.Do ("key Fire2");
			Assert.True (g.GC.nowPlaying);
		}
	}

	[Fact]
	public void DungeonPricesRiseEveryTenFloors ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			EnterCellar (g);
			GM.MyData.itemArrow = 0;
			GM.MyData.maxConsumeItem [0] = 10;
			// Floors 0 and 8 cost 15G, floor 9 costs 30G and floor 19 costs 45G, so the price goes
			// up at 9 and again at 19.
			foreach (var (floor, price) in new[] { (0, "15G"), (8, "15G"), (9, "30G"), (19, "45G") }) {
				g.GC.floorLevel = floor;
				// The shop is reopened for each floor so the price is recomputed from the new
				// floorLevel.
				g.Do ("call frontCanvas/itemShop showItemShop 2");
				Assert.Equal (price, Row (2, "price"));
				g.Do ("call frontCanvas/itemShop closeItemshop");
			}
		}
	}

	[Fact]
	public void CapacityShopRaisesLimitsAndTheBag ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.gold = 1600;
			GM.MyData.maxConsumeItem [0] = 10;
			Walk (g, "up up up up up up right up up up up");
			Assert.Equal (GM.message [240], Text ("frontCanvas/itemShop/title"));
			Assert.Equal ("500G", Row (0, "price"));
			Assert.Equal ("1000G", Row (5, "price"));

			Assert.Equal (GM.message [15], Buy (g, "goods0"));
			Assert.Equal (11, GM.MyData.maxConsumeItem [0]);
			// The max column shows the new limit, 10 + 1 = 11.
			Assert.Equal ("(11)", Row (0, "max"));
			Assert.Equal (GM.message [15], Buy (g, "goods5"));
			Assert.Equal (5, GM.MyData.EXTENDITEM);
			Assert.Equal ("(25)", Row (5, "max"));
			// The bag row's next step costs 3000G, and the gold is 1600 - 500 - 1000 = 100.
			Assert.Equal ("3000G", Row (5, "price"));
			Assert.Equal (100, GM.MyData.gold);

			// 100 gold no longer pays for goods0, so the limit stays at 11.
			Assert.Equal (GM.message [5], Buy (g, "goods0"));
			Assert.Equal (11, GM.MyData.maxConsumeItem [0]);
		}
	}

	[Fact]
	public void CapacityPricesFollowThePurchasesMadeUntilSoldOut ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			// Prices come from these purchase counts: 2 purchases give 800G, 16 give 500000G, and
			// at 17 the row shows the sold-out text and has no Button.
			GM.MyData.maxConsumeItemBuy [0] = 2;
			GM.MyData.maxConsumeItemBuy [1] = 16;
			GM.MyData.maxConsumeItemBuy [2] = 17;
			GM.MyData.maxConsumeItemBuy [5] = 12;
			g.Do ("call frontCanvas/itemShop showItemShop 3");
			Assert.Equal ("800G", Row (0, "price"));
			Assert.Equal ("500000G", Row (1, "price"));
			Assert.Equal (GM.message [174], Row (2, "price"));
			Assert.Equal ("500000G", Row (5, "price"));
			Assert.Empty (Program.Find ("frontCanvas/itemShop/Mask/GridGroup/goods2").GetComponents<Button> ());
		}
	}

	[Fact]
	public void VideoGemsWaitOutTheirCooldownFromAdTime ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			long now = timeUtil.getUnixTime (DateTime.Now);
			// AdTime [0] lies 90 seconds short of a full CHARGETIME, so about 1:30 remains; 01:29
			// allows for a second passing. AdTime [1] is exactly CHARGETIME old and therefore
			// ready.
			GM.MyData.AdTime [0] = now - GM.CHARGETIME + 90;
			GM.MyData.AdTime [1] = now - GM.CHARGETIME;
			g.Do ("call frontCanvas/itemShop showItemShop 0");
			Assert.Matches ("^01:(29|30)$", Text ("frontCanvas/itemShop/Mask/GridGroup/goodsAd0/time"));

			g.Do ("click frontCanvas/itemShop/Mask/GridGroup/goodsAd0");
			// A gem still cooling down opens no dialog and gives nothing.
			Assert.False (Program.Find ("frontCanvas/dialog").activeSelf);
			Assert.Empty (GM.MyData.items);

			Assert.Equal (GM.message [213], Buy (g, "goodsAd1"));
			Assert.True (GM.MyData.items.Single ().isGem ());
			Assert.True (GM.MyData.AdTime [1] >= now);
			// Right after its reset the timer shows 20:00, or 19:59 if a second has passed.
			Assert.Matches ("^(20:00|19:59)$", Text ("frontCanvas/itemShop/Mask/GridGroup/goodsAd1/time"));
			// The fade cover is set to alpha 0.6 while the gem waits.
			Assert.Equal (0.6f, Program.Find ("frontCanvas/itemShop/Mask/GridGroup/goodsAd1/fade").GetComponent<Image> ().color.a);
		}
	}

	[Fact]
	public void AFullBagTakesNoNewGearNorANewGemButStacksAHeldOne ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.gold = 100000;
			g.Do ("call frontCanvas/itemShop showItemShop 0");
			itemShop shop = Shop.GetComponent<itemShop> ();
			item gem = shop.goods.First (x => x.isGem () && x.level == 3);
			GM.MyData.getItem (gem);
			while (GM.MyData.getInventorySpace () > 0) GM.MyData.items.Add (new item (2, 0));

			Assert.Equal (GM.message [129], Buy (g, "goods" + shop.goods.FindIndex (x => !x.isGem ())));
			Assert.Equal (100000, GM.MyData.gold);
			// A video gem is a new gem, so the full bag refuses it with the same message 129.
			g.Do ("click frontCanvas/itemShop/Mask/GridGroup/goodsAd0");
			Assert.Equal (GM.message [129], Text ("frontCanvas/messageView/waku/comment"));
			g.Do ("call frontCanvas/messageView clickMe");

			Assert.Equal (GM.message [15], Buy (g, "goods" + shop.goods.IndexOf (gem)));
			// checkJemNum takes the gem's kind minus 20 and its level, and the count is 2 because
			// the purchase stacked onto the held gem.
			Assert.Equal (2, GM.MyData.checkJemNum (gem.kind - 20, gem.level));
			Assert.Equal (100000 - gem.getPrice (), GM.MyData.gold);
		}
	}

	static string Slot (int n, string child) { return Text ("frontCanvas/blackSmith/Mask/Grid/arm" + n + "/" + child); }

	[Fact]
	public void BlacksmithUpgradesEachEquippedSlotForGoldAndGems ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.gold = 350;
			// Equip values 1 to 3 place the three pieces in slots arm1 to arm3, and gems of kinds
			// 20 to 22 at level 0 give one of each.
			item sword = new item (2, 0), shield = new item (3, 0), ring = new item (0, 0);
			sword.equip = 1;
			shield.equip = 2;
			ring.equip = 3;
			GM.MyData.items.AddRange (new[] { sword, shield, ring, new item (20, 0), new item (21, 0), new item (22, 0) });
			Walk (g, "up up up up up up right right right up up up up");
			Assert.Equal (GM.message [28], Text ("frontCanvas/blackSmith/title"));
			for (int n = 1; n <= 3; n++) {
				Assert.Equal ("100G", Slot (n, "hituyou/price"));
				// "1(1)" means one gem is needed and one is held.
				Assert.Equal ("1(1)", Slot (n, "hituyou/num"));
				Assert.True (Program.Find ("frontCanvas/blackSmith/Mask/Grid/arm" + n + "/hituyou/DONE").GetComponent<Button> ().interactable);
			}
			// Upgrade indices 0 to 2 match arm1 to arm3, and each one asks for confirmation with
			// message 17.
			foreach (int sw in new[] { 0, 1, 2 }) {
				g.Do ("call frontCanvas/blackSmith upgrade " + sw);
				Assert.Equal (GM.message [17], Text ("frontCanvas/dialog/waku/comment"));
				g.Do ("call frontCanvas/dialog clickOK");
			}
			Assert.Equal (new[] { 1, 1, 1 }, new[] { sword.level, shield.level, ring.level });
			Assert.Equal (50, GM.MyData.gold);
			// Three upgrades at 100G each leave 350 - 300 = 50 gold, and the three used gems are
			// removed, leaving only the gear.
			Assert.Equal (3, GM.MyData.items.Count);
			Assert.EndsWith (" +1</color>", Slot (1, "item/name"));
			Assert.Equal ("200G", Slot (1, "hituyou/price"));
			// At level 1 the cost is 200G and one gem, and the held count of 0 is shown in red.
			Assert.Equal ("1(<color=RED>0</color>)", Slot (1, "hituyou/num"));
			Assert.False (Program.Find ("frontCanvas/blackSmith/Mask/Grid/arm1/hituyou/DONE").GetComponent<Button> ().interactable);

			// Calling upgrade directly is still refused with message 44, leaving the level and the
			// gold unchanged.
			g.Do ("call frontCanvas/blackSmith upgrade 0");
			Assert.Equal (GM.message [44], Text ("frontCanvas/messageView/waku/comment"));
			Assert.Equal (1, sword.level);
			Assert.Equal (50, GM.MyData.gold);
			g.Do ("call frontCanvas/messageView clickMe");
			g.Do ("key Fire2");
			Assert.True (g.GC.nowPlaying);
		}
	}

	[Fact]
	public void UpgradeCostsFollowTheLevelAndTakeGemsFromTheStack ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.gold = 3000;
			item sword = new item (2, 0) { equip = 1, level = 8 };
			item gems = new item (20, 1) { num = 5 };
			// The kind-21 level-2 gem does not match the sword's requirement, which is read from
			// the kind-20 level-1 stack of five.
			GM.MyData.items.AddRange (new[] { sword, gems, new item (21, 2) });
			g.Do ("call frontCanvas/blackSmith show");
			Assert.Equal ("3000G", Slot (1, "hituyou/price"));
			Assert.Equal ("3(5)", Slot (1, "hituyou/num"));
			// A level-8 upgrade costs 3000G and three gems shown with the gem0_1 sprite.
			Assert.Equal ("gem0_1", Program.Find ("frontCanvas/blackSmith/Mask/Grid/arm1/hituyou/image").GetComponent<Image> ().sprite.name);

			g.Do ("call frontCanvas/blackSmith upgrade 0");
			g.Do ("call frontCanvas/dialog clickOK");
			Assert.Equal (9, sword.level);
			// 5 - 3 leaves 2 in the stack, and 3000 - 3000 leaves 0 gold.
			Assert.Equal (2, gems.num);
			Assert.Equal (0, GM.MyData.gold);
			Assert.Equal ("5000G", Slot (1, "hituyou/price"));
			// At level 9 the cost is 5000G and one gem, shown as none held even though the level-1
			// stack still has two.
			Assert.Equal ("1(<color=RED>0</color>)", Slot (1, "hituyou/num"));

			sword.level = 15;
			// setNext redraws the slots after the level is changed by hand; at 15 the end marker
			// replaces the cost panel.
			g.Do ("call frontCanvas/blackSmith setNext");
			Assert.True (Program.Find ("frontCanvas/blackSmith/Mask/Grid/arm1/end").activeSelf);
			Assert.False (Program.Find ("frontCanvas/blackSmith/Mask/Grid/arm1/hituyou").activeSelf);
		}
	}

	[Fact]
	public void AGemStackUsedUpAheadOfTheGearStillUpgradesThatGear ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.gold = 100;
			item sword = new item (2, 0) { equip = 1 };
			// The gem sits before the sword in the list, so using it up removes an earlier entry,
			// and the sword must still be upgraded and remain as the only item, with no engine
			// errors.
			GM.MyData.items.AddRange (new[] { new item (20, 0), sword });
			g.Do ("call frontCanvas/blackSmith show");
			g.Do ("call frontCanvas/blackSmith upgrade 0");
			g.Do ("call frontCanvas/dialog clickOK");
			Assert.Equal (1, sword.level);
			Assert.Same (sword, GM.MyData.items.Single ());
			Assert.Empty (Engine.Errors);
		}
	}
}
