// Stands in for the game's server: what it keeps (users, results, dying messages, transfer keys),
// in memory or as one JSON file per kind in the state folder.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;

public class ServerUser
{
	public string Token;       // the raw APITOKEN issued to this identifier
	public byte[] Data;        // the packed savedata last stored by Users/saveData
	public string Name;        // its userName, for the rankings
	public string PushToken;   // the push registration sent with the token request
}

public class ServerResult
{
	public string Identifier;
	public int Dungeon;
	public int Floor;          // 1-based
	public int Type;           // 1 game over, 2 clear
	public int Score;
	public bool FloorRecorded;
	public long Time;          // Unix seconds when posted
}

public class ServerDeath
{
	public string Language;
	public int Dungeon;
	public int Floor;          // 0-based, as posted
	public string Message;
}

public class ServerState
{
	public Dictionary<string, ServerUser> Users = new Dictionary<string, ServerUser>();
	public List<ServerResult> Results = new List<ServerResult>();
	public List<ServerDeath> Deaths = new List<ServerDeath>();
	public Dictionary<string, string> MigrationKeys = new Dictionary<string, string>();

	readonly string folder;
	static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };

	public ServerState (string folder)
	{
		this.folder = folder;
		if (folder == null) {
			return;
		}
		Directory.CreateDirectory(folder);
		Users = Load(nameof(Users), Users);
		Results = Load(nameof(Results), Results);
		Deaths = Load(nameof(Deaths), Deaths);
		MigrationKeys = Load(nameof(MigrationKeys), MigrationKeys);
	}

	T Load<T> (string kind, T empty)
	{
		string path = Path.Combine(folder, kind + ".json");
		return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), json) : empty;
	}

	// Writes one kind ("Users", "Results", "Deaths", "MigrationKeys") when there is a state folder.
	public void Save (string kind)
	{
		if (folder == null) {
			return;
		}
		object value = kind == nameof(Users) ? Users : kind == nameof(Results) ? Results : kind == nameof(Deaths) ? Deaths : (object)MigrationKeys;
		string path = Path.Combine(folder, kind + ".json");
		File.WriteAllText(path + ".temp", JsonSerializer.Serialize(value, json));
		File.Move(path + ".temp", path, true);
	}

	public static string RandomText (int length, string letters)
	{
		char[] text = new char[length];
		for (int i = 0; i < length; i++) {
			text[i] = letters[RandomNumberGenerator.GetInt32(letters.Length)];
		}
		return new string(text);
	}

	// The user whose raw token hashes (as the client hashes it) to the APITOKEN sent, or null.
	public ServerUser Check (string identifier, string apiToken)
	{
		ServerUser user;
		if (identifier == null || !Users.TryGetValue(identifier, out user)) {
			return null;
		}
		return savedata.getHashApiToken(user.Token, identifier) == apiToken ? user : null;
	}

	// Monday 00:00 UTC of the week that holds the given time, in Unix seconds.
	public static long WeekStart (long time)
	{
		DateTime day = DateTimeOffset.FromUnixTimeSeconds(time).UtcDateTime.Date;
		return new DateTimeOffset(day.AddDays(-(((int)day.DayOfWeek + 6) % 7)), TimeSpan.Zero).ToUnixTimeSeconds();
	}

	// Best result (deepest floor, then highest score) per user in one dungeon between two times, best first.
	public List<rankingData> Ranking (int dungeon, long from, long to, out List<string> identifiers)
	{
		List<ServerResult> best = Results
			.Where(r => r.Dungeon == dungeon && r.FloorRecorded && r.Time >= from && r.Time < to)
			.GroupBy(r => r.Identifier)
			.Select(g => g.OrderByDescending(r => r.Floor).ThenByDescending(r => r.Score).ThenBy(r => r.Time).First())
			.OrderByDescending(r => r.Floor).ThenByDescending(r => r.Score).ThenBy(r => r.Time)
			.ToList();
		identifiers = best.Select(r => r.Identifier).ToList();
		List<rankingData> list = new List<rankingData>();
		for (int i = 0; i < best.Count; i++) {
			ServerUser user;
			string name = Users.TryGetValue(best[i].Identifier, out user) ? user.Name : null;
			list.Add(new rankingData(i + 1, name ?? string.Empty, best[i].Floor, best[i].Score));
		}
		return list;
	}

	// Deaths on one floor (1-based): every game over posts a result of type 1 and may post a dying
	// message for the same death, so the larger of the two counts.
	public int DeathCount (int dungeon, int floor)
	{
		int results = Results.Count(r => r.Dungeon == dungeon && r.Floor == floor && r.Type == 1);
		int messages = Deaths.Count(d => d.Dungeon == dungeon && d.Floor == floor - 1);
		return Math.Max(results, messages);
	}
}
