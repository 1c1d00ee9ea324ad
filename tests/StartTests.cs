/*
 * Boots whole Games and checks the paths out of the start: reaching the town with messages,
 * monster library and quest items loaded; main's backFromGame saving to the server and entering
 * the town again; a rewarded video in the item shop adding a gem; the dungeon menu entering
 * dungeon 1001; and the server's maintenance flag bringing up the update panel. Each test builds
 * its own Game and reads the shared GM statics that Game fills.
 */
using System.Linq;
using MsgPack;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// main and the start: boot to the town, back to the town, rewarded videos, the update panel
public class StartTests
{
	[Fact]
	public void FirstStartReachesTheTownAndTheHeroWalks ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			// At least 250 messages must be loaded, since the dungeon menu test below compares
			// against GM.message[250].
			Assert.True (GM.message.Length >= 250);
			Assert.NotEmpty (g.GC.monsterLibraryData);
			Assert.NotEmpty (GM.questItem);
			Assert.True (GameObject.Find ("frontCanvas").transform.Find ("menuPanel").gameObject.activeSelf);
			int y = g.Player.y;
			g.Do ("key up");
			Assert.Equal (y - 1, g.Player.y);
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void BackFromGameSavesAndReentersTheTown ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.gold = 4321;
			// backFromGame both saves and re-enters; the gold set just before is read back from
			// the packed data the server keeps for this identifier, so the save must have reached
			// the server.
			g.Do ("call main backFromGame");
			Assert.True (g.InTown ());
			ServerUser user = g.Server.State.Users [GM.MyData.identifier];
			Assert.Equal (4321, new ObjectPacker ().Unpack<savedata> (user.Data).gold);
		}
	}

	[Fact]
	public void RewardedVideoAtTheItemStoreGivesTheGem ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			int items = GM.MyData.items.Count;
			g.Do ("call frontCanvas/itemShop showItemShop 0");
			// Buying with index -1 and confirming the dialog is expected to add exactly one item
			// whose kind is 20 to 22, and to set the first video timer, AdTime[0], above zero.
			g.Do ("call frontCanvas/itemShop clickBuy -1");
			g.Do ("call frontCanvas/dialog clickOK");
			Assert.Equal (items + 1, GM.MyData.items.Count);
			Assert.InRange (GM.MyData.items.Last ().kind, 20, 22);
			Assert.True (GM.MyData.AdTime [0] > 0);
			g.Do ("key Fire2");	// the shop closes, and its video timer stops with it
			Assert.False (GameObject.Find ("frontCanvas").transform.Find ("itemShop").gameObject.activeSelf);
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void TheDungeonMenuListsTheGroupsTheirDungeonsAndEntersOne ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			g.Do ("call main clickDungeonMenu");
			Assert.Contains ("name: Dungeons", g.Do ("show frontCanvas/dungeonSelect"));
			g.Do ("click frontCanvas/dungeonSelect/Mask/GridGroup/dungeonGroup(Clone)");
			Assert.Contains ("name: Old Cellar", g.Do ("show frontCanvas/dungeonSelect"));
			// The '#2' entry is not open yet, so the game shows message 250 instead of starting
			// it; once that message is dismissed, the first entry is clicked and must start
			// dungeon 1001 with the menu panel hidden.
			g.Do ("click frontCanvas/dungeonSelect/Mask/GridGroup/dungeonList(Clone)#2");	// the vault is not open yet
			Assert.Equal (GM.message [250], TownShopTests.Text ("frontCanvas/messageView/waku/comment"));
			g.Do ("call frontCanvas/messageView clickMe");
			g.Do ("click frontCanvas/dungeonSelect/Mask/GridGroup/dungeonList(Clone)");
			Assert.True (g.RunUntil (() => g.GC.dungeonStates == 3 && g.GC.newdungeon.active));
			Assert.Equal (1001, g.GC.newdungeon.dungeonData.id);
			Assert.False (GameObject.Find ("frontCanvas").transform.Find ("menuPanel").gameObject.activeSelf);
		}
	}

	[Fact]
	public void MaintenanceShowsTheUpdatePanel ()
	{
		// The maintenance flag is set on the server through the configure callback; the test waits
		// up to 300 steps for the update panel and only checks that its text mentions maintenance.
		using (var g = new Game (configure: s => s.MaintenanceFlg = true)) {
			GameObject update = GameObject.Find ("frontCanvas").transform.Find ("update").gameObject;
			Assert.True (g.RunUntil (() => update.activeSelf, 300));
			Assert.Contains ("maintenance", update.transform.Find ("waku/comment").GetComponent<Text> ().text);
		}
	}
}
