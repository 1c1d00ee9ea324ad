// The engine's screen for the 3D world, as text, for the start's `map`: the floor the game has built
// (gameController.newdungeon), one character a cell (a cell is 1.6 units), with the models that stand on it, the
// monsters, the boss and the hero, then a status line as the HUD shows it. Only what the camera would show: an
// event the game gives no model (a hidden one) is not drawn.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class World
{
	// the models on the floor: a name (the prefab's, as the game loads it) that starts so, its character, what it is
	static readonly string[] Models = {
		"stairs", ">", "stairs",
		"townportal", "O", "exit or portal", "superDimension", "O", "exit or portal", "warp", "O", "exit or portal",
		"treasure", "$", "chest or pickup", "kirakira", "$", "chest or pickup", "item", "$", "chest or pickup",
		"gemobj", "$", "chest or pickup", "gold", "$", "chest or pickup", "bigcoin", "$", "chest or pickup",
		"potion", "$", "chest or pickup", "doorkey", "$", "chest or pickup", "key", "$", "chest or pickup",
		"dropitem", "$", "chest or pickup", "deadPoint", "$", "chest or pickup",
		"door", "+", "door", "switch", "/", "switch or lever", "lever", "/", "switch or lever",
		"box", "b", "box", "raft", "r", "raft", "messageObj", "?", "sign or dying message",
		"needletrap", "^", "trap", "shooter", "^", "trap", "fallFloor", "^", "trap",
		"brokenwall", "%", "breakable", "barrel", "%", "breakable" };
	static readonly string[] ModelTags = { "event", "switch", "box", "raft", "brokable", "floor", "effects" };
	static readonly string[] Facing = { "up", "right", "down", "left" };

	public static void Draw (StringBuilder output)
	{
		gameController gc = GameObject.Find ("gameController").GetComponent<gameController> ();
		dungeonController d = gc.newdungeon;
		if (d == null || !d.active) {
			output.AppendLine ("no map");
			return;
		}
		mapData m = d.map;
		var legend = new SortedDictionary<char, string> ();
		char[] cells = new char[m.xsize * m.ysize];
		for (int i = 0; i < cells.Length; i++) cells [i] = m.mapchip [i] == 0 ? ' ' : m.walkable [i] ? '.' : m.pitfall [i] ? '~' : '#';
		legend ['#'] = "wall";
		legend ['.'] = "floor";
		legend ['~'] = "water or pit";
		foreach (GameObject g in ModelTags.SelectMany (GameObject.FindGameObjectsWithTag)) {
			int k = 0;
			while (k < Models.Length && !g.name.StartsWith (Models [k])) k += 3;
			if (k < Models.Length) Put (cells, m, legend, g.transform.position, Models [k + 1] [0], Models [k + 2]);
		}
		foreach (monsterController mon in d.monster)
			if (mon != null && mon.hp > 0 && !mon.vanishing && mon.gameObject.activeInHierarchy) {
				bool npc = mon.name.StartsWith ("npc") || mon.name.StartsWith ("player");
				Put (cells, m, legend, new Vector3 (mon.x * 1.6f, 0, -mon.y * 1.6f), npc ? 'N' : 'M', npc ? "NPC" : "monster");
			}
		bossController boss = d.bosstemp == null ? null : d.bosstemp.GetComponents<bossController> ().FirstOrDefault ();
		if (boss != null && boss.hp > 0) Put (cells, m, legend, new Vector3 (boss.x * 1.6f, 0, -boss.y * 1.6f), 'B', "boss");
		playerController hero = gc.playerScript;
		Put (cells, m, legend, new Vector3 (hero.x * 1.6f, 0, -hero.y * 1.6f), '@', "hero");
		for (int y = 0; y < m.ysize; y++) output.AppendLine (new string (cells, y * m.xsize, m.xsize));
		output.AppendLine (string.Join ("  ", legend.Where (l => cells.Contains (l.Key)).Select (l => l.Key + " " + l.Value)));
		bool hud = gc.HUD.activeInHierarchy;	// off in town: the screen shows no floor and no blood
		string floor = hud ? gc.HUD.transform.Find ("floor").GetComponent<Text> ().text : "";
		output.AppendLine ((floor == "" ? d.dungeonData.name : floor) + "  hero " + hero.x + "," + hero.y
			+ " facing " + Facing [((Mathf.RoundToInt (hero.direction / 90f) % 4) + 4) % 4]
			+ "  HP " + gc.playerStatus.hp + "/" + gc.playerStatus.maxhp
			+ (hud ? "  blood " + gc.HUD.transform.Find ("bloodtx").GetComponent<Text> ().text : ""));
	}

	static void Put (char[] cells, mapData m, SortedDictionary<char, string> legend, Vector3 at, char c, string what)
	{
		int x = Mathf.RoundToInt (at.x / 1.6f), y = Mathf.RoundToInt (-at.z / 1.6f);
		if (x < 0 || y < 0 || x >= m.xsize || y >= m.ysize) return;
		cells [x + y * m.xsize] = c;
		legend [c] = what;
	}
}
