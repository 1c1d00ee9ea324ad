// Stands in for the game's server: the server select, the data server (data/ JSON read into the
// game's own classes, packed with the game's ObjectPacker and encrypted with the game's Crypt.AES),
// the API server (token, user data, transfer keys, purchase check, rankings, results) and the
// dying-message server. Kestrel on 127.0.0.1 only; the game reaches it as its HTTP proxy, so each
// request names the game's own URL and is answered by its path, whatever host it names.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public class GameServer : IDisposable
{
	// What the server select hands out; read on each request, so a caller may change them.
	public int Version = 1;
	public bool DevelopFlg = true;
	public bool MaintenanceFlg = false;
	public string Host = "game.server";
	// The purchase check answers unpaid. Only a test sets this, to answer the check in the server's place.
	public Func<purchaseClass, purchaseClass> PurchaseCheckByTest;

	public int Port { get; private set; }
	public ServerState State { get; private set; }

	readonly string dataFolder;
	WebApplication app;

	// data/X.json, served at <DATA_SERVER>X/<lang>
	static readonly Dictionary<string, Type> singleFiles = new Dictionary<string, Type> {
		{ "message", typeof(string[]) },
		{ "enemy", typeof(List<monsterLibrary>) },
		{ "job", typeof(List<jobLibrary>) },
		{ "mapGroup", typeof(List<dungeonGroupList>) },
		{ "dropItem", typeof(List<dropItem>) },
		{ "quest", typeof(List<quest>) },
	};

	// data/dir/<id>.json, served at <DATA_SERVER>dir/<id>/<lang>
	static readonly Dictionary<string, Type> dirFiles = new Dictionary<string, Type> {
		{ "eventTable", typeof(List<eventTable>) },
		{ "partsTable", typeof(List<mapTable>) },
		{ "mapList", typeof(List<dungeonList>) },
		{ "map", typeof(mapData) },
	};

	// Exact field names, public fields, byte[] as arrays of numbers, members of engine types left out.
	static readonly JsonSerializerOptions dataJson = new JsonSerializerOptions {
		IncludeFields = true,
		Converters = { new ByteArrayConverter() },
		TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { DropEngineMembers } },
	};

	// A blank 1x1 PNG for every image.
	static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

	GameServer (string dataFolder, string stateFolder)
	{
		this.dataFolder = dataFolder;
		State = new ServerState(stateFolder);
	}

	// Starts the server on 127.0.0.1:port (0 = any free port; see Port). stateFolder null keeps state in memory.
	public static GameServer Start (int port, string dataFolder, string stateFolder)
	{
		GameServer server = new GameServer(dataFolder, stateFolder);
		WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
		builder.Logging.ClearProviders();
		builder.Services.AddSingleton<IHostLifetime, NoSignals>();
		builder.WebHost.ConfigureKestrel(options => {
			options.Listen(IPAddress.Loopback, port);
			options.AllowHostHeaderOverride = true;
		});
		server.app = builder.Build();
		server.app.Run(server.Handle);
		server.app.StartAsync().GetAwaiter().GetResult();
		server.Port = new Uri(server.app.Urls.First()).Port;
		return server;
	}

	public void Stop ()
	{
		if (app != null) {
			app.StopAsync().GetAwaiter().GetResult();
			((IDisposable)app).Dispose();
			app = null;
		}
	}

	public void Dispose ()
	{
		Stop();
	}

	async Task Handle (HttpContext context)
	{
		string path = context.Request.Path.Value ?? string.Empty;
		Match m;
		try {
			if (Regex.IsMatch(path, "/select/[^/]+/?$")) {
				serverSelect select = new serverSelect();
				select.version = Version;
				select.data_server_url = "http://" + Host + "/data/";
				select.image_server_url = "http://" + Host + "/img/";
				select.api_server_url = "http://" + Host + "/api/";
				select.develop_flg = DevelopFlg;
				select.maintenance_flg = MaintenanceFlg;
				await Answer(context, Encrypt(select));
			} else if ((m = Regex.Match(path, "(?:^|/)rankingList/(-?\\d+)/?$")).Success) {
				await Answer(context, Pack(RankingList(int.Parse(m.Groups[1].Value))));
			} else if ((m = Regex.Match(path, "(?:^|/)deathCount/(-?\\d+)/(-?\\d+)/?$")).Success) {
				int count;
				lock (State) {
					count = State.DeathCount(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
				}
				await Answer(context, Encoding.UTF8.GetBytes(count.ToString()), "text/plain");
			} else if ((m = Regex.Match(path, "(?:^|/)death/([^/]+)/(-?\\d+)_(-?\\d+)/?$")).Success) {
				string language = m.Groups[1].Value;
				int dungeon = int.Parse(m.Groups[2].Value), floor = int.Parse(m.Groups[3].Value);
				string[] messages;
				lock (State) {
					messages = State.Deaths.Where(d => d.Language == language && d.Dungeon == dungeon && d.Floor == floor).Select(d => d.Message).ToArray();
				}
				await Answer(context, Pack(messages));
			} else if (Regex.IsMatch(path, "(?:^|/)Api/death/save_message/?$")) {
				await SaveDyingMessage(context);
			} else if ((m = Regex.Match(path, "(?:^|/)(Users/\\w+|Ranking/get/(-?\\d+)|Result/saveData)/?$")).Success && context.Request.Method == "POST") {
				await Api(context, m.Groups[1].Value, m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0);
			} else if (Regex.IsMatch(path, "^/img/")) {
				await Answer(context, blankPng, "image/png");
			} else if (Regex.IsMatch(path, "(?:^|/)downloadConfig/?$")) {
				await Answer(context, Encrypt(DownloadConfig()));
			} else if ((m = Regex.Match(path, "^/data/(?:v\\d+/)?(\\w+)/(?:([^/]+)/)?[^/]+$")).Success) {
				object data = ReadData(m.Groups[1].Value, m.Groups[2].Success ? m.Groups[2].Value : null);
				if (data == null) {
					context.Response.StatusCode = 404;
				} else {
					await Answer(context, Encrypt(data));
				}
			} else {
				context.Response.StatusCode = 404;
			}
		} catch (Refused) {
			context.Response.StatusCode = 403;
		} catch (Exception e) {
			Console.Error.WriteLine("game server: " + path + ": " + e.GetBaseException().Message);
			context.Response.StatusCode = 500;
		}
	}

	// Leaves Ctrl+C and SIGTERM to the process that started the server.
	class NoSignals : IHostLifetime
	{
		public Task WaitForStartAsync (CancellationToken cancellationToken) { return Task.CompletedTask; }
		public Task StopAsync (CancellationToken cancellationToken) { return Task.CompletedTask; }
	}

	// A wrong identifier or APITOKEN.
	class Refused : Exception { }

	static Task Answer (HttpContext context, byte[] body, string type = "application/octet-stream")
	{
		context.Response.ContentType = type;
		context.Response.ContentLength = body.Length;
		return context.Response.Body.WriteAsync(body, 0, body.Length);
	}

	static byte[] Pack (object value)
	{
		return new MsgPack.ObjectPacker().Pack(value);
	}

	static byte[] Encrypt (object value)
	{
		return new Crypt.AES().EncryptAES(Pack(value));
	}

	// The one "data" part of the multipart body wwwWrapper.Action writes, decrypted: packed msgpack.
	static async Task<byte[]> ReadPosted (HttpContext context)
	{
		IFormCollection form = await context.Request.ReadFormAsync();
		IFormFile file = form.Files.GetFile("data");
		MemoryStream memory = new MemoryStream();
		await file.CopyToAsync(memory);
		return new Crypt.AES().DecryptAES(memory.ToArray());
	}

	async Task Api (HttpContext context, string action, int dungeon)
	{
		byte[] posted = await ReadPosted(context);
		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
		object answer;
		lock (State) {
			switch (action) {
			case "Users/getApiToken": {
				identifierData id = packer.Unpack<identifierData>(posted);
				if (string.IsNullOrEmpty(id.identifier) || !State.Users.ContainsKey(id.identifier)) {
					id.identifier = ServerState.RandomText(32, "0123456789abcdef");
					State.Users[id.identifier] = new ServerUser { Token = ServerState.RandomText(40, "0123456789abcdefghijklmnopqrstuvwxyz") };
				}
				State.Users[id.identifier].PushToken = id.pushToken;
				State.Save(nameof(State.Users));
				id.APITOKEN = State.Users[id.identifier].Token;
				answer = id;
				break;
			}
			case "Users/getData": {
				savedata sent = packer.Unpack<savedata>(posted);
				ServerUser user = Check(sent.identifier, sent.APITOKEN);
				if (user.Data == null) {
					answer = sent;
				} else {
					savedata stored = packer.Unpack<savedata>(user.Data);
					stored.identifier = sent.identifier;
					stored.APITOKEN = sent.APITOKEN;
					answer = stored;
				}
				break;
			}
			case "Users/saveData": {
				savedata sent = packer.Unpack<savedata>(posted);
				ServerUser user = Check(sent.identifier, sent.APITOKEN);
				user.Data = posted;
				user.Name = sent.userName;
				State.Save(nameof(State.Users));
				answer = sent;
				break;
			}
			case "Users/purchase": {
				purchaseClass purchase = packer.Unpack<purchaseClass>(posted);
				Check(purchase.identifier, purchase.APITOKEN);
				if (PurchaseCheckByTest != null) {
					answer = PurchaseCheckByTest(purchase);
					break;
				}
				purchase.status = false;
				purchase.gold = 0;
				answer = purchase;
				break;
			}
			case "Users/getMigrationKey": {
				migrationData migration = packer.Unpack<migrationData>(posted);
				Check(migration.identifier, migration.APITOKEN);
				foreach (string old in State.MigrationKeys.Where(k => k.Value == migration.identifier).Select(k => k.Key).ToList()) {
					State.MigrationKeys.Remove(old);
				}
				migration.migrationKey = ServerState.RandomText(10, "ABCDEFGHJKLMNPQRSTUVWXYZ23456789");
				State.MigrationKeys[migration.migrationKey] = migration.identifier;
				State.Save(nameof(State.MigrationKeys));
				migration.successFlg = true;
				answer = migration;
				break;
			}
			case "Users/setMigrationKey": {
				migrationData migration = packer.Unpack<migrationData>(posted);
				ServerUser user = Check(migration.identifier, migration.APITOKEN);
				string key = (migration.migrationKey ?? string.Empty).Trim().ToUpperInvariant();
				string from = null;
				ServerUser owner = null;
				migration.successFlg = State.MigrationKeys.TryGetValue(key, out from)
					&& State.Users.TryGetValue(from, out owner) && owner.Data != null;
				if (migration.successFlg) {
					State.MigrationKeys.Remove(key);
					if (owner != user) {
						user.Data = owner.Data;
						user.Name = owner.Name;
						owner.Data = null;
					}
					State.Save(nameof(State.MigrationKeys));
					State.Save(nameof(State.Users));
				}
				answer = migration;
				break;
			}
			case "Result/saveData": {
				result sent = packer.Unpack<result>(posted);
				Check(sent.identifier, sent.APITOKEN);
				State.Results.Add(new ServerResult {
					Identifier = sent.identifier, Dungeon = sent.dungeon_code, Floor = sent.floor_num, Type = sent.result_type,
					Score = sent.result_score, FloorRecorded = sent.floorRecored, Time = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
				});
				State.Save(nameof(State.Results));
				answer = sent;
				break;
			}
			default:
				if (!action.StartsWith("Ranking/get/")) {
					context.Response.StatusCode = 404;
					return;
				}
				requestToken token = packer.Unpack<requestToken>(posted);
				Check(token.identifier, token.APITOKEN);
				answer = MyRanking(dungeon, token.identifier);
				break;
			}
		}
		await Answer(context, Encrypt(answer));
	}

	ServerUser Check (string identifier, string apiToken)
	{
		ServerUser user = State.Check(identifier, apiToken);
		if (user == null) {
			throw new Refused();
		}
		return user;
	}

	// Periods: all time, this week and last week (weeks start Monday 00:00 UTC).
	static long[][] Periods ()
	{
		long week = ServerState.WeekStart(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
		return new long[][] {
			new long[] { long.MinValue, long.MaxValue },
			new long[] { week, week + 7 * 86400 },
			new long[] { week - 7 * 86400, week },
		};
	}

	rankingList RankingList (int dungeon)
	{
		long[][] periods = Periods();
		rankingList list = new rankingList();
		List<string> ids;
		lock (State) {
			list.totalRankingList = State.Ranking(dungeon, periods[0][0], periods[0][1], out ids).Take(100).ToList();
			list.thisWeeklyRankingList = State.Ranking(dungeon, periods[1][0], periods[1][1], out ids).Take(100).ToList();
			list.lastWeeklyRankingList = State.Ranking(dungeon, periods[2][0], periods[2][1], out ids).Take(100).ToList();
		}
		return list;
	}

	ranking MyRanking (int dungeon, string identifier)
	{
		long[][] periods = Periods();
		rankingData[] mine = new rankingData[3];
		for (int i = 0; i < 3; i++) {
			List<string> ids;
			List<rankingData> list = State.Ranking(dungeon, periods[i][0], periods[i][1], out ids);
			int at = ids.IndexOf(identifier);
			mine[i] = at < 0 ? null : list[at];
		}
		ranking my = new ranking();
		my.totalRank = mine[0];
		my.thisWeekRank = mine[1];
		my.lastWeekRank = mine[2];
		my.expired = (int)periods[1][1];
		return my;
	}

	// Api/death/save_message: the urlencoded form gameController.postDyingMessage sends.
	async Task SaveDyingMessage (HttpContext context)
	{
		IFormCollection form = await context.Request.ReadFormAsync();
		ServerDeath death = new ServerDeath {
			Language = form["language"].ToString(),
			Dungeon = int.Parse(form["dungeon_code"].ToString()),
			Floor = int.Parse(form["floor_num"].ToString()),
			Message = form["message"].ToString(),
		};
		int count;
		lock (State) {
			State.Deaths.Add(death);
			State.Save(nameof(State.Deaths));
			count = State.Deaths.Count(d => d.Dungeon == death.Dungeon && d.Floor == death.Floor);
		}
		await Answer(context, Encoding.UTF8.GetBytes(count.ToString()), "text/plain");
	}

	// The data folder read into the game's own class for that file; null when there is no such file.
	object ReadData (string kind, string id)
	{
		Type type;
		string file;
		if (id == null && singleFiles.TryGetValue(kind, out type)) {
			file = Path.Combine(dataFolder, kind + ".json");
		} else if (id != null && dirFiles.TryGetValue(kind, out type) && Regex.IsMatch(id, "^[\\w-]+$")) {
			file = Path.Combine(dataFolder, kind, id + ".json");
		} else {
			return null;
		}
		return File.Exists(file) ? JsonSerializer.Deserialize(File.ReadAllText(file), type, dataJson) : null;
	}

	// downloadConfig from the data folder listing.
	downloadConfig DownloadConfig ()
	{
		downloadConfig config = new downloadConfig();
		config.supportLang = new string[] { "English" };
		foreach (string kind in singleFiles.Keys) {
			string file = Path.Combine(dataFolder, kind + ".json");
			if (File.Exists(file)) {
				config.lastChangeList.Add(Change(kind, new string[] { file }, new string[0]));
			}
		}
		foreach (string kind in dirFiles.Keys) {
			string dir = Path.Combine(dataFolder, kind);
			if (Directory.Exists(dir)) {
				string[] files = Directory.GetFiles(dir, "*.json").OrderBy(f => f, StringComparer.Ordinal).ToArray();
				string[] ids = files.Select(f => Path.GetFileNameWithoutExtension(f)).ToArray();
				config.lastChangeList.Add(Change(kind, files, ids));
			}
		}
		return config;
	}

	static changeData Change (string kind, string[] paths, string[] ids)
	{
		changeData change = new changeData();
		change.typeName = kind;
		change.count = paths.Length;
		change.files = ids;
		change.lastModified = paths.Length == 0 ? 0 : (int)paths.Max(p => new DateTimeOffset(File.GetLastWriteTimeUtc(p)).ToUnixTimeSeconds());
		return change;
	}

	static void DropEngineMembers (JsonTypeInfo info)
	{
		if (info.Kind != JsonTypeInfoKind.Object) {
			return;
		}
		for (int i = info.Properties.Count - 1; i >= 0; i--) {
			Type type = info.Properties[i].PropertyType;
			while (type.IsArray) {
				type = type.GetElementType();
			}
			if (type.Namespace != null && type.Namespace.StartsWith("UnityEngine")) {
				info.Properties.RemoveAt(i);
			}
		}
	}

	// byte[] fields are written in data/ as arrays of numbers.
	class ByteArrayConverter : JsonConverter<byte[]>
	{
		public override byte[] Read (ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			if (reader.TokenType != JsonTokenType.StartArray) {
				throw new JsonException("byte[] must be an array of numbers");
			}
			List<byte> bytes = new List<byte>();
			while (reader.Read() && reader.TokenType != JsonTokenType.EndArray) {
				bytes.Add(reader.GetByte());
			}
			return bytes.ToArray();
		}

		public override void Write (Utf8JsonWriter writer, byte[] value, JsonSerializerOptions options)
		{
			writer.WriteStartArray();
			foreach (byte b in value) {
				writer.WriteNumberValue(b);
			}
			writer.WriteEndArray();
		}
	}
}
