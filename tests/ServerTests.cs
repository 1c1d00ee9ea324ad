/*
 * Drives the game's own request code against the server held in each Game, checking the first
 * start's downloads, a save that comes back from the server, and transfer keys that move data
 * between two Games. Device builds a second Game whose server starts with the first server's
 * users, migration keys, results and deaths, so what one Game saved can be read from the next.
 * Post starts a wwwWrapper POST as a coroutine, steps frames until its Current holds the answer
 * bytes, and unpacks them with MsgPack as the game does.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.Json;
using MsgPack;
using UnityEngine;
using Xunit;

// The stand-in game server through the game's own request code: wwwWrapper and savedata.
public class ServerTests
{
	/// Another device (or the same one restarted) on the same server: the new server keeps what the old one kept.
	internal static Game Device (Game before, string save = null)
	{
		// The configure callback gets the new Game's server before it runs; taking over these four
		// collections from the earlier server is what lets a second device find the first device's
		// user, keys and results.
		return new Game (save, s => {
			s.State.Users = before.Server.State.Users;
			s.State.MigrationKeys = before.Server.State.MigrationKeys;
			s.State.Results = before.Server.State.Results;
			s.State.Deaths = before.Server.State.Deaths;
		});
	}

	// a POST through wwwWrapper, its answer unpacked as the game does
	static T Post<T> (Game g, string url, object body)
	{
		// The coroutine is started on the game's request object so that it advances with the
		// frames RunUntil steps; if Current never becomes a byte array within 100 steps, the test
		// fails here instead of unpacking nothing.
		IEnumerator request = GM.request.POST (url, body);
		GM.request.StartCoroutine (request);
		Assert.True (g.RunUntil (() => request.Current is byte[], 100));
		return new ObjectPacker ().Unpack<T> ((byte[])request.Current);
	}

	[Fact]
	public void FirstStartGetsServerSelectDownloadsTokenAndPlayerData ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			Assert.Equal ("http://game.server/api/Users/getData", GM.GET_USER_DATA);
			Assert.Equal ("http://game.server/data/message/", GM.MESSAGE_LIST);

			// Every JSON file under the data folder must have been downloaded under bin/ with the
			// same relative path and a .bytes extension; for example message.json is looked up as
			// bin/message.bytes, and that entry must unpack to the same string array the JSON
			// holds.
			string data = Path.GetFullPath (Game.DataFolder);
			foreach (string file in Directory.GetFiles (data, "*.json", SearchOption.AllDirectories))
				Assert.True (GM.MyData.hasDownloadedData ("bin/" + Path.ChangeExtension (Path.GetRelativePath (data, file), "bytes")), file);
			Assert.Equal (JsonSerializer.Deserialize<string[]> (File.ReadAllText (Path.Combine (data, "message.json"))),
				new ObjectPacker ().Unpack<string[]> (GM.MyData.getDownloadedData ("bin/message.bytes")));

			// The server keys its users by the device identifier; the token it issued must be the
			// one the game stored, and Check with MyData's identifier and token must return that
			// very user object.
			ServerUser user = g.Server.State.Users [GM.IdentifierData.identifier];
			Assert.Equal (user.Token, GM.IdentifierData.APITOKEN);
			Assert.Same (user, g.Server.State.Check (GM.MyData.identifier, GM.MyData.APITOKEN));
			Assert.True (GM.IdentifierData.dataLoadedFlg);
			Assert.Equal (100, GM.MyData.gold);	// a new player's data comes back as it was sent
		}
	}

	[Fact]
	public void SavedDataComesBackOnTheNextLoad ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.gold = 4321;
			GM.MyData.save ();
			// With the device's copy gone, the Game built by Device on the same save folder and
			// server state must fetch from the server, so 4321 can only come from what save sent.
			PlayerPrefs.DeleteKey ("myData");	// no copy on the device: the next load asks the server
			using (var again = Device (g, g.Save)) {
				Assert.True (again.InTown ());
				Assert.Equal (4321, GM.MyData.gold);
			}
		}
	}

	[Fact]
	public void TransferKeyRestoresTheDataOnAnotherDevice ()
	{
		using (var a = new Game ()) {
			Assert.True (a.InTown ());
			GM.MyData.gold = 555;
			GM.MyData.save ();
			// An empty migrationData request returns the key the server made for this device's
			// user.
			string key = Post<migrationData> (a, GM.GET_MIGRATION, new migrationData ()).migrationKey;
			using (var b = Device (a)) {
				Assert.True (b.InTown ());
				// The second device starts as its own new player with 100 gold; only after
				// SET_MIGRATION succeeds with the key does GET_USER_DATA return the 555 saved on
				// the first device.
				Assert.Equal (100, GM.MyData.gold);
				Assert.True (Post<migrationData> (b, GM.SET_MIGRATION, new migrationData { migrationKey = key }).successFlg);
				Assert.Equal (555, Post<savedata> (b, GM.GET_USER_DATA, GM.MyData).gold);
			}
		}
	}

	[Fact]
	public void WrongOrUsedTransferKeyIsRefused ()
	{
		using (var a = new Game ()) {
			Assert.True (a.InTown ());
			GM.MyData.save ();
			string key = Post<migrationData> (a, GM.GET_MIGRATION, new migrationData ()).migrationKey;
			using (var b = Device (a)) {
				Assert.True (b.InTown ());
				// An unknown key is refused, the real key is accepted once, and the same key is
				// refused when used a second time.
				Assert.False (Post<migrationData> (b, GM.SET_MIGRATION, new migrationData { migrationKey = "NOSUCHKEY1" }).successFlg);
				Assert.True (Post<migrationData> (b, GM.SET_MIGRATION, new migrationData { migrationKey = key }).successFlg);
				Assert.False (Post<migrationData> (b, GM.SET_MIGRATION, new migrationData { migrationKey = key }).successFlg);
			}
		}
	}
}
