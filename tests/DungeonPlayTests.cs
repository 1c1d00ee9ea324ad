using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// a run in the dungeon: moving, fighting and touches, gesture magic, the item buttons, treasure and pickups,
// level up and the blood timer; then the rules they rest on and the error paths
public class DungeonPlayTests
{
	static readonly string[] Keys = { "up", "down", "left", "right" };
	static readonly int[] DX = { 0, 0, -1, 1 }, DY = { -1, 1, 0, 0 };

	/// From the town's stone gate (action 84) through the dungeon dialog into floor B1.
	static void EnterDepths (Game g)
	{
		Assert.True (g.InTown ());
		for (int i = 0; i < 7; i++) g.Do ("key up");
		g.Do ("key Fire1");
		Assert.True (g.RunUntil (() => g.GC.dungeonStates == 1 && g.GC.nowPlaying && !g.Player.nowMoving));
	}

	/// From the town's old door (action 72) into the fixed dungeon 1001, past its opening message.
	static void EnterCellar (Game g)
	{
		Assert.True (g.InTown ());
		Assert.True (WalkTo (g, 12, 7));
		Assert.True (g.RunUntil (() => g.GC.dungeonStates == 3 && g.GC.dialogueON));
		g.Do ("call frontCanvas/dialog clickOK");
		Assert.True (g.RunUntil (() => !g.GC.pause && !g.Player.nowMoving));
	}

	static void Idle (Game g) { g.RunUntil (() => !g.Player.nowMoving && !g.Player.attack, 300); }

	/// One arrow key: a step, or a bump into what is there.
	static void Step (Game g, int d) { g.Do ("key " + Keys [d]); Idle (g); }

	/// The first step of a shortest way to the target, around monsters if it can be (else through them unless
	/// around); -1 when there is none.
	static int Toward (Game g, int tx, int ty, bool around = false)
	{
		mapData m = g.GC.newdungeon.map;
		for (int pass = 0; pass < (around ? 1 : 2); pass++) {
			int from = g.Player.x + g.Player.y * m.xsize, to = tx + ty * m.xsize;
			var first = new Dictionary<int, int> { [from] = -1 };
			var queue = new Queue<int> ();
			queue.Enqueue (from);
			while (queue.Count > 0) {
				int p = queue.Dequeue ();
				if (p == to) return first [p];
				for (int d = 0; d < 4; d++) {
					int x = p % m.xsize + DX [d], y = p / m.xsize + DY [d], n = x + y * m.xsize;
					if (x < 0 || y < 0 || x >= m.xsize || y >= m.ysize || first.ContainsKey (n)) continue;
					if (n != to && (!m.walkable [n] || pass == 0 && m.monsterXY [n] != -1)) continue;
					first [n] = p == from ? d : first [p];
					queue.Enqueue (n);
				}
			}
		}
		return -1;
	}

	/// Walks onto the target, or into it when it can't be entered (a bump); a monster in the way is fought.
	static bool WalkTo (Game g, int tx, int ty)
	{
		for (int i = 0; i < 300; i++) {
			mapData m = g.GC.newdungeon.map;
			if (g.Player.x == tx && g.Player.y == ty) return true;
			int d = Toward (g, tx, ty);
			if (d == -1) return false;
			bool bump = g.Player.x + DX [d] == tx && g.Player.y + DY [d] == ty && !m.walkable [tx + ty * m.xsize];
			Step (g, d);
			if (bump) return true;
		}
		return false;
	}

	/// Bumps the monster until it dies; returns the score it gave from the first bump on.
	static int Kill (Game g, monsterController mon)
	{
		int score = -1;
		for (int i = 0; i < 60 && mon.hp > 0; i++) {
			int d = Toward (g, mon.x, mon.y);
			if (d == -1) continue;
			if (score == -1 && g.Player.x + DX [d] == mon.x && g.Player.y + DY [d] == mon.y) score = g.GC.score;
			Step (g, d);
		}
		return g.GC.score - score;
	}

	/// The first cell with an event of that action, among the events numbered above after.
	static int Cell (Game g, int action, int after = 0)
	{
		dungeonController dc = g.GC.newdungeon;
		for (int xy = 0; xy < dc.map.events.Length; xy++)
			if (dc.map.events [xy] > after && dc.eventTableData [dc.map.events [xy] - 1].eventActions [0].action == action) return xy;
		return -1;
	}

	static bool WalkTo (Game g, int xy) { return WalkTo (g, xy % g.GC.newdungeon.map.xsize, xy / g.GC.newdungeon.map.xsize); }

	/// Holds the monsters still and stands the hero n cells off the monster on its side d (0 up, 1 down, 2 left, 3 right).
	static void Beside (Game g, monsterController mon, int d, int n = 1)
	{
		g.GC.stopMonster = true;
		Assert.True (WalkTo (g, mon.x + n * DX [d], mon.y + n * DY [d]));
	}

	/// Stands beside the monster facing it: two cells off, on a side with room free cells, then a step toward it.
	/// Returns that side.
	static int Face (Game g, monsterController mon, int room = 2)
	{
		mapData m = g.GC.newdungeon.map;
		int d = Enumerable.Range (0, 4).First (k => Enumerable.Range (1, room).All (i => {
			int n = mon.x + i * DX [k] + (mon.y + i * DY [k]) * m.xsize;
			return m.walkable [n] && m.monsterXY [n] == -1 && m.events [n] == 0;
		}));
		Beside (g, mon, d, 2);
		Step (g, d ^ 1);
		return d;
	}

	static List<monsterController> Slimes (Game g) { return g.GC.newdungeon.monster.Where (m => m.monsterLib != null && m.monsterLib.name == "Slime" && m.hp > 0).ToList (); }

	static string Hud (string name) { return GameObject.Find ("gameCanvas").transform.Find ("HUD/" + name).GetComponent<Text> ().text; }

	/// The numbers and words flying over the play screen ("FULL", "USE KEY", damage).
	static string Numbers (Game g) { return string.Join (" ", g.GC.damagePanel.GetComponentsInChildren<Text> ().Select (t => t.text)); }

	static void Touch (Game g, string phase, float x, float y) { g.Do ("touch " + phase + " " + x + " " + y); }

	/// A stroke sequence (0 down, 1 left, 2 up, 3 right) drawn in one touch, a point a frame away from where it began.
	static void Draw (Game g, params int[] strokes)
	{
		Touch (g, "Began", 540, 1000);
		foreach (int d in strokes) Touch (g, "Moved", 540 + (d - 2) % 2 * 100, 1000 + (d - 1) % 2 * 100);
		Touch (g, "Ended", 540, 1000);
		g.Do ("frames 3");
	}

	// ---- moving, fighting, the touches and the shield ----

	[Fact]
	public void BumpingSlimesToDeathGivesExpScoreGoldAndALevelUp ()
	{
		using (var g = new Game ()) {
			EnterDepths (g);
			UnityEngine.Random.InitState (1);	// a slime leaves gold by chance (one in two): dice under which some do
			int known = g.GC.newdungeon.eventTableData.Count, kills = 0, coins = 0;
			for (; Slimes (g).Count > 0; kills++) {
				monsterController mon = Slimes (g).First (m => Toward (g, m.x, m.y, true) != -1);
				Assert.Equal (100, Kill (g, mon));
				Assert.True (mon.hp <= 0);
				Assert.Equal (g.GC.score.ToString ("D8"), Hud ("panel_score"));
				// the gold it dropped beside it
				int drop = Cell (g, 999, known);
				if (drop != -1) {
					int gold = GM.MyData.gold, n = g.GC.newdungeon.eventTableData [g.GC.newdungeon.map.events [drop] - 1].eventActions [0].option [0];
					Assert.True (WalkTo (g, drop));
					g.Do ("frames 30");
					Assert.Equal (gold + n, GM.MyData.gold);
					coins += n;
				}
			}
			g.Do ("frames 60");
			Assert.Equal (3, kills);
			Assert.True (coins > 0);
			Assert.Equal (GM.MyData.gold + "<size=30>(" + g.GC.tempGold + ")</size>", Hud ("panel_gold"));
			// 3 x 20 blood passes the 52.5 of level 1: level 2, with more hp and attack
			Assert.Equal ("2", Hud ("bloodBar/level"));
			Assert.Equal (104, g.GC.playerStatus.maxhp);
			Assert.Equal (12, g.GC.attackPoint);
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void ASlimeWandersAndStrikesTheHeroBesideIt ()
	{
		using (var g = new Game ()) {
			EnterDepths (g);
			g.GC.playerStatus.speed = 0;	// no dodging
			mapData m = g.GC.newdungeon.map;
			monsterController mon = Slimes (g).First (s => Toward (g, s.x, s.y, true) != -1);
			// away from the hero it wanders: a step onto a free cell beside it
			(int x, int y) = (mon.x, mon.y);
			Assert.True (g.RunUntil (() => (mon.x, mon.y) != (x, y), 300));
			Assert.Equal (1, Mathf.Abs (mon.x - x) + Mathf.Abs (mon.y - y));
			Assert.True (m.walkable [mon.x + mon.y * m.xsize]);
			Assert.Equal (-1, m.monsterXY [x + y * m.xsize]);
			// beside the hero it strikes: the hp goes down by the number shown
			int hp = g.GC.playerStatus.hp;
			for (int i = 0; i < 60 && g.GC.playerStatus.hp == hp; i++) {
				if (Mathf.Abs (mon.x - g.Player.x) + Mathf.Abs (mon.y - g.Player.y) > 1) Step (g, Toward (g, mon.x, mon.y));
				else g.RunUntil (() => g.GC.playerStatus.hp < hp, 15);
			}
			Assert.True (g.GC.playerStatus.hp < hp);
			Assert.Contains ((hp - g.GC.playerStatus.hp).ToString (), Numbers (g));
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void ARangedMonsterComesAlongItsRowToTheHeroFarOnItsLeft ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			g.GC.monsterLibraryData [0].attackRange = 2;	// slimes that shoot from two cells off
			g.GC.monsterLibraryData [0].objectID = 6;	// and see all round
			EnterDepths (g);
			mapData m = g.GC.newdungeon.map;
			System.Func<int, int, bool> free = (x, y) => m.walkable [x + y * m.xsize] && m.monsterXY [x + y * m.xsize] == -1;
			// the hero three cells to its left and up to two above or below it; free cells on its left (the way to go)
			// and above or below it toward the hero (the wrong way)
			var spot = (from s in Slimes (g) from dy in Enumerable.Range (-2, 5)
				where free (s.x - 1, s.y) && free (s.x, s.y + (dy < 0 ? -1 : 1)) && free (s.x - 3, s.y + dy) select (s, dy)).First ();
			monsterController mon = spot.s;
			(int x, int y) = (mon.x, mon.y);
			g.GC.stopMonster = true;
			Assert.True (WalkTo (g, x - 3, y + spot.dy));
			g.GC.stopMonster = false;
			Assert.True (g.RunUntil (() => (mon.x, mon.y) != (x, y), 300));
			Assert.Equal ((x - 1, y), (mon.x, mon.y));
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void APoisonousBiteMissesTheHeroWhoStepsBackAsItWindsUp ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			g.GC.monsterLibraryData [0].objectID = 21;	// slimes whose every bite poisons
			EnterDepths (g);
			monsterController mon = Slimes (g).First (s => Toward (g, s.x, s.y, true) != -1);
			int d = Face (g, mon);
			Animator body = mon.transform.Find ("body").GetComponent<Animator> ();
			g.GC.stopMonster = false;
			Assert.True (g.RunUntil (() => body.GetBool ("isPrepare"), 60));
			g.Do ("key " + Keys [d]);	// a step back before the bite lands
			Assert.True (body.GetBool ("isAttack"));
			Assert.False (g.Player.poisonView.GetComponent<poisonView> ().nowPoison);
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void ADrainingBiteThatTakesTheLastBloodMidHopKillsTheHero ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			monsterLibrary lib = g.GC.monsterLibraryData [0];
			lib.objectID = 14;	// slimes whose bite drains 2 s of blood
			lib.minAttack = lib.maxAttack = 20;
			EnterDepths (g);
			mapData m = g.GC.newdungeon.map;
			// a free cell beside a slime, with a wall to bump on one side
			var spot = (from s in Slimes (g) from d in Enumerable.Range (0, 4) from k in Enumerable.Range (0, 4)
				let c = s.x + DX [d] + (s.y + DY [d]) * m.xsize
				where m.walkable [c] && m.monsterXY [c] == -1 && m.events [c] == 0 && !m.walkable [c + DX [k] + DY [k] * m.xsize]
				select (s, d, k)).First ();
			Beside (g, spot.s, spot.d);
			g.GC.playerStatus.moveSpeed = 2;	// a slow hop: a second in the air
			Animator body = spot.s.transform.Find ("body").GetComponent<Animator> ();
			g.GC.stopMonster = false;
			Assert.True (g.RunUntil (() => body.GetBool ("isPrepare"), 60));
			g.GC.dungeonTime = 1;
			g.Do ("key " + Keys [spot.k]);	// a hop against the wall as the bite lands
			Assert.Equal (0, g.GC.dungeonTime);
			Assert.Equal (0, g.GC.playerStatus.hp);
			Assert.False (g.GC.nowPlaying);
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void TapFlickAndHoldStepTurnSlideAndRaiseTheShield ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.items.Add (new item (3, 0) { equip = 2 });	// a shield
			EnterDepths (g);
			mapData m = g.GC.newdungeon.map;
			Animator shield = g.Player.player.transform.Find ("body/shield").GetComponent<Animator> ();
			int d = Enumerable.Range (0, 4).First (k => m.walkable [g.Player.x + DX [k] + (g.Player.y + DY [k]) * m.xsize]);
			int x = g.Player.x + DX [d], y = g.Player.y + DY [d];
			// a flick turns the hero that way and steps
			Touch (g, "Began", 540, 1000);
			Touch (g, "Moved", 540 + DX [d] * 100, 1000 - DY [d] * 100);
			Touch (g, "Ended", 540 + DX [d] * 100, 1000 - DY [d] * 100);
			Idle (g);
			Assert.Equal ((x, y), (g.Player.x, g.Player.y));
			// a tap steps on the way the hero faces (or bumps what is there)
			bool free = m.walkable [x + DX [d] + (y + DY [d]) * m.xsize];
			Touch (g, "Began", 540, 1000);
			Touch (g, "Ended", 540, 1000);
			Idle (g);
			Assert.Equal (free ? (x + DX [d], y + DY [d]) : (x, y), (g.Player.x, g.Player.y));
			// holding still raises the shield and shows the circle pad; dragging while holding slides a step
			(x, y) = (g.Player.x, g.Player.y);
			d = Enumerable.Range (0, 4).First (k => m.walkable [x + DX [k] + (y + DY [k]) * m.xsize]);
			Touch (g, "Began", 540, 1000);
			for (int i = 0; i < 10; i++) Touch (g, "Stationary", 540, 1000);
			Assert.True (shield.GetBool ("isDeffence"));
			Assert.True (g.Player.playPad.activeSelf);
			Assert.Equal ((x, y), (g.Player.x, g.Player.y));
			Touch (g, "Moved", 540 + DX [d] * 200, 1000 - DY [d] * 200);
			Assert.False (shield.GetBool ("isDeffence"));
			Touch (g, "Ended", 540 + DX [d] * 200, 1000 - DY [d] * 200);
			Idle (g);
			Assert.Equal ((x + DX [d], y + DY [d]), (g.Player.x, g.Player.y));
			g.Do ("frames 10");
			Assert.False (g.Player.playPad.activeSelf);
			Assert.Empty (Engine.Errors);
		}
	}

	// ---- gesture magic ----

	[Fact]
	public void EachSpellOfTheMagicBooksIsDrawnAndPaidInBlood ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			for (int i = 0; i < 9; i++) GM.MyData.items.Add (new item (10 + i, 0));	// the nine magic books
			EnterDepths (g);
			List<monsterController> slimes = Slimes (g);
			// the meteor drawn again, turned the fourth way round
			string[] names = { "fire", "cure", "fireframe", "iron", "float", "icewall", "invisible", "meteo", "meteo turned", "warp" };
			int[][] strokes = { new[] { 2, 0 }, new[] { 0, 1, 0, 3 }, new[] { 0, 1, 2 }, new[] { 2, 1, 2, 3 }, new[] { 2, 3, 0, 3, 2 },
				new[] { 0, 1, 2, 3 }, new[] { 0, 3, 2, 1 }, new[] { 0, 1, 2, 3, 0, 1, 2, 3 }, new[] { 3, 0, 1, 2, 3, 0, 1, 2 },
				new[] { 0, 3, 2, 1, 0, 3, 2, 1 } };
			int[] costs = { 5, 50, 20, 50, 50, 30, 50, 100, 100, 150 };
			for (int s = 0; s < names.Length; s++) {
				// the fireball flies and the fire frame burns the way of the last stroke (down, up): from above and below
				// a slime; the meteors fall around the hero
				int aim = System.Array.IndexOf (new[] { "fire", "fireframe", "meteo" }, names [s]);
				if (aim >= 0) Beside (g, slimes [aim], aim);
				g.GC.dungeonTime = g.GC.dungeonTimeMax;	// a full bar for each
				if (names [s] == "cure") g.GC.playerStatus.hp = 30;
				Draw (g, strokes [s]);
				Assert.InRange (g.GC.dungeonTimeMax - g.GC.dungeonTime, costs [s], costs [s] + 1f);
				switch (names [s]) {
				case "fire":	// the fireball flies into the slime
					g.Do ("frames 5");
					Assert.Equal (20 - (int)(g.GC.attackPoint * 1.5f), slimes [0].hp);
					break;
				case "cure":
					Assert.Equal (80, g.GC.playerStatus.hp);
					break;
				case "fireframe":	// its flames reach the slime
					g.Do ("frames 5");
					Assert.Equal (20 - g.GC.attackPoint, slimes [1].hp);
					break;
				case "iron":
					Assert.True (g.GC.magicIron.nowOn);
					break;
				case "float":
					Assert.True (g.GC.magicFloat.nowOn);
					break;
				case "icewall":
					Assert.Equal (8, GameObject.FindGameObjectsWithTag ("effects").Count (o => o.name == "icewall(Clone)"));
					break;
				case "invisible":
					Assert.True (g.GC.magicInvisible.nowOn);
					break;
				case "meteo":	// the meteors' blasts around the hero reach the slime
					Assert.True (g.RunUntil (() => slimes [2].hp <= 0, 150));
					break;
				case "warp":	// to the goal of the floor
					Idle (g);
					Assert.Equal (g.GC.newdungeon.map.goalXY, g.Player.x + g.Player.y * g.GC.newdungeon.map.xsize);
					break;
				}
				Idle (g);
			}
			Assert.Empty (Engine.Errors);
		}
	}

	// ---- the consumables on the HUD's item buttons ----

	static string Count (GameObject button) { return button.transform.Find ("Text").GetComponent<Text> ().text; }

	[Fact]
	public void EachItemButtonUsesOneOfItsConsumables ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.itemArrow = GM.MyData.itemBom = GM.MyData.itemPotion = GM.MyData.itemBloodPotion = GM.MyData.itemBox = GM.MyData.potalStone = 1;
			EnterDepths (g);
			mapData m = g.GC.newdungeon.map;
			List<monsterController> slimes = Slimes (g);
			// an arrow flies the way the hero faces, into a slime: twice the attack
			Face (g, slimes [0]);
			g.Do ("call gameController itemArrowClick");
			Assert.Equal ("0", Count (g.GC.itemPanel_arrowTx));
			Assert.InRange (slimes [0].hp, 20 - g.GC.attackPoint * 2, 20 - g.GC.attackPoint * 2 + 1);
			Assert.Contains ((20 - slimes [0].hp).ToString (), Numbers (g));
			// a bomb lies on the hero's tile (none can step there) and blasts after 2 s, on the slime beside it, not on
			// the hero two steps off
			int away = Face (g, slimes [1], 4), xy = g.Player.x + g.Player.y * m.xsize, hp = g.GC.playerStatus.hp;
			g.Do ("call gameController itemBomClick");
			Assert.Equal ("0", Count (g.GC.itemPanel_bomTx));
			Assert.False (m.walkable [xy]);
			Step (g, away);
			Step (g, away);
			Assert.True (g.RunUntil (() => m.walkable [xy], 90));
			g.Do ("frames 5");
			Assert.True (slimes [1].hp <= 0);
			Assert.Equal (hp, g.GC.playerStatus.hp);
			// a potion gives 50 hp back, a blood potion 50 blood
			g.GC.playerStatus.hp = 20;
			g.Do ("call gameController itemPotionClick");
			Assert.Equal (70, g.GC.playerStatus.hp);
			Assert.Equal ("0", Count (g.GC.itemPanel_potionTx));
			g.GC.dungeonTime = 100;
			g.Do ("call gameController itemRedPotionClick");
			g.Do ("frames 15");
			Assert.InRange (g.GC.dungeonTime, 148f, 150f);
			Assert.Equal ("0", Count (g.GC.itemPanel_potionBloodTx));
			// a box is set on the tile in front
			int front = g.Player.x + (g.Player.direction == 90 ? 1 : g.Player.direction == 270 ? -1 : 0)
				+ (g.Player.y + (g.Player.direction == 180 ? 1 : g.Player.direction == 0 ? -1 : 0)) * m.xsize;
			Assert.True (m.walkable [front]);
			g.Do ("call gameController itemBoxClick");
			Assert.Equal ("0", Count (g.GC.itemPanel_box));
			Assert.Equal (front, g.GC.newdungeon.boxes [0].x + g.GC.newdungeon.boxes [0].y * m.xsize);
			Assert.False (m.walkable [front]);
			// the portal stone counts 5 s down, then the floor is cleared
			g.Do ("call gameController potalStoneClick");
			Assert.Equal ("5", g.GC.itemPanel_potalStone.transform.Find ("potalTimer/Text").GetComponent<Text> ().text);
			GameObject clear = GameObject.Find ("gameCanvas").transform.Find ("clearPanel").gameObject;
			Assert.True (g.RunUntil (() => clear.activeSelf, 300));
			Assert.Equal (0, GM.MyData.potalStone);
			Assert.Contains ("B1", clear.transform.Find ("backblack/clearMessageSub").GetComponent<Text> ().text);
			Assert.Empty (Engine.Errors);
		}
	}

	// ---- treasure and pickups, level up (in the first test), the blood timer ----

	[Fact]
	public void TheKeyOpensTheKeyDoorToAChestOfGoldAndABookThatTheWayOutHandsOver ()
	{
		using (var g = new Game ()) {
			EnterCellar (g);
			mapData m = g.GC.newdungeon.map;
			Assert.True (WalkTo (g, 2, 7));	// the floor switch opens the iron door
			Assert.True (WalkTo (g, 9, 3));	// the key door stays shut without a key
			Assert.Equal ("Locked. You need a key.", g.GC.shortMessagePanel.transform.Find ("TextArea").GetComponent<Text> ().text);
			Assert.False (m.walkable [9 + 3 * m.xsize]);
			Assert.True (WalkTo (g, 7, 4));	// the key
			Assert.Equal ("1", Hud ("keynumber"));
			Assert.True (WalkTo (g, 9, 3));
			Assert.Contains ("USE KEY", Numbers (g));
			Assert.Equal ("0", Hud ("keynumber"));
			Assert.True (m.walkable [9 + 3 * m.xsize]);
			int gold = GM.MyData.gold;
			Assert.True (WalkTo (g, 11, 4));	// a chest of 100 gold
			g.Do ("frames 30");
			Assert.Equal (gold + 100, GM.MyData.gold);
			Assert.True (WalkTo (g, 10, 1));	// a magic book, into the backpack
			g.Do ("frames 30");
			Assert.Equal ("1", Hud ("backpacknum"));
			Assert.Equal (10, g.GC.getItem.Single ().kind);
			// the way out: a portal, the clear panel, then the town offers the book
			Assert.True (WalkTo (g, 11, 1));
			Assert.True (g.RunUntil (() => g.GC.dialogueON));
			g.Do ("call frontCanvas/dialog clickOK");
			Assert.True (g.RunUntil (() => g.GC.clearPanel.activeSelf));
			g.Do ("call gameController clickReturnTown");
			Assert.Equal (g.GC.getItem [0].getName (), Floor.Text ("frontCanvas/backpackTreasure/Mask/GridGroup/itembox0/name"));
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void AChestPickupsCoinsABigCoinAndASparkleInTheCellar ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.itemArrow = GM.MyData.itemBom = GM.MyData.itemPotion = GM.MyData.itemBloodPotion = 0;
			EnterCellar (g);
			Assert.True (WalkTo (g, 10, 9));	// a chest of 2 potions
			Assert.Equal ("2", Count (g.GC.itemPanel_potionTx));
			Assert.True (WalkTo (g, 6, 9));	// 3 arrows
			Assert.Equal ("3", Count (g.GC.itemPanel_arrowTx));
			Assert.True (WalkTo (g, 2, 9));	// 2 bombs
			Assert.Equal ("2", Count (g.GC.itemPanel_bomTx));
			int gold = GM.MyData.gold;
			Assert.True (WalkTo (g, 1, 6));	// 10 coins
			g.Do ("frames 30");
			Assert.Equal (gold + 10, GM.MyData.gold);
			Assert.Equal (GM.MyData.gold + "<size=30>(10)</size>", Hud ("panel_gold"));
			Assert.True (WalkTo (g, 10, 6));
			int score = g.GC.score;
			Step (g, 3);	// a big coin: score and a blood potion
			Assert.Equal (score + 200, g.GC.score);
			Assert.Equal ("1", Count (g.GC.itemPanel_potionBloodTx));
			// a sparkle: stepping off it shows the coins, stepping back takes them
			Assert.True (WalkTo (g, 1, 9));
			Step (g, 0);
			score = g.GC.score;
			Step (g, 1);
			Assert.InRange (g.GC.score - score, 300, 500);
			Assert.Equal (g.GC.score.ToString ("D8"), Hud ("panel_score"));
			Assert.Empty (Engine.Errors);
		}
	}

	[Fact]
	public void WhenTheBloodRunsOutTheHeroDiesAndTheRunIsOver ()
	{
		using (var g = new Game ()) {
			EnterDepths (g);
			g.GC.dungeonTime = 12;	// the last seconds of blood
			GameObject timeleft = GameObject.Find ("gameCanvas").transform.Find ("HUD/timeleft").gameObject;
			Assert.True (g.RunUntil (() => timeleft.activeSelf && timeleft.GetComponent<Text> ().text == "10", 90));
			GameObject over = GameObject.Find ("gameCanvas").transform.Find ("gameOverPanel").gameObject;
			Assert.True (g.RunUntil (() => over.activeSelf, 600));
			Assert.Equal ("0", Hud ("bloodtx"));
			Assert.Equal (0, g.GC.playerStatus.hp);
			Assert.Contains ("B1F", over.transform.Find ("backblack/deadMessageSub").GetComponent<Text> ().text);
			Assert.Empty (Engine.Errors);
		}
	}

	// ---- the rules: damage and defence, level up, item caps; the error paths ----

	[Fact]
	public void AHitIsCutByTheRaisedShieldTheDefenceAndIronSkin ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.items.Add (new item (3, 0) { equip = 2 });	// a shield: 0.32 of a frontal hit gets through
			EnterDepths (g);
			g.GC.playerStatus.speed = 0;	// no dodging
			int d = g.GC.equip_deffence, facing = (int)g.Player.direction;
			System.Func<int, int, int> hit = (ap, rot) => {
				int hp = g.GC.playerStatus.hp = 100;
				g.Player.attackedFromMonster (ap, rot);
				return hp - g.GC.playerStatus.hp;
			};
			Assert.InRange (hit (50, facing), 50 - d, 50 - d / 2);	// less a part of the shield's defence
			Assert.Equal (50, hit (50, -99));	// a hit with no side: all of it
			Touch (g, "Began", 540, 1000);
			for (int i = 0; i < 10; i++) Touch (g, "Stationary", 540, 1000);
			Assert.InRange (hit (50, facing), 16 - d, 16 - d / 2);	// shield raised toward it
			Assert.InRange (hit (50, (facing + 180) % 360), 50 - d, 50 - d / 2);	// from behind
			Touch (g, "Ended", 540, 1000);
			g.GC.magicIron.showMagic ();
			Assert.Equal (25, hit (50, -99));	// iron skin halves it
		}
	}

	[Fact]
	public void LevelsComeAtLevelSquaredTimesTwoAndAHalfPlusFiftyBlood ()
	{
		using (var g = new Game ()) {
			EnterDepths (g);
			Assert.Equal (52.5f, g.GC.setMaxEXP ());
			g.GC.addBloodEXP (52, g.Player.transform);
			g.Do ("frames 60");
			Assert.Equal (1, g.GC.level);
			g.GC.addBloodEXP (1, g.Player.transform);
			Assert.True (g.RunUntil (() => g.GC.damagePanel.transform.Find ("levelUp(Clone)") != null, 60));
			g.Do ("frames 15");	// "LEVEL UP" rises 100 from the bottom of the screen
			Assert.InRange (g.GC.damagePanel.transform.Find ("levelUp(Clone)").localPosition.y, -GM.ScreenHeight / 2f, -GM.ScreenHeight / 2f + 100);
			g.Do ("frames 45");
			Assert.Equal (2, g.GC.level);
			Assert.Equal ("2", Hud ("bloodBar/level"));
			Assert.Equal (0.5f, g.GC.exp);
			Assert.Equal (60f, g.GC.setMaxEXP ());
			// each level: 2 hp, 1.1 attack, half a point less of the damage taken
			Assert.Equal ((104, 12, 99), (g.GC.playerStatus.maxhp, g.GC.attackPoint, g.GC.deffencePoint));
			g.GC.addBloodEXP (60 + 72, g.Player.transform);	// two levels at once
			g.Do ("frames 90");
			Assert.Equal (4, g.GC.level);
		}
	}

	[Fact]
	public void AtTheCapAPickupStaysAndAChestLeavesWhatDoesNotFitBeside ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.itemArrow = GM.MyData.maxConsumeItem [0];
			GM.MyData.itemPotion = GM.MyData.maxConsumeItem [2];
			EnterCellar (g);
			mapData m = g.GC.newdungeon.map;
			Assert.True (WalkTo (g, 6, 9));	// 3 arrows: full
			Assert.Contains ("FULL", Numbers (g));
			Assert.Equal (GM.MyData.maxConsumeItem [0], GM.MyData.itemArrow);
			Assert.NotEqual (0, m.events [6 + 9 * m.xsize]);
			Assert.True (WalkTo (g, 10, 9));	// a chest of 2 potions: they are left beside the hero
			Assert.Equal (GM.MyData.maxConsumeItem [2], GM.MyData.itemPotion);
			int left = Cell (g, 39);
			Assert.NotEqual (-1, left);
			GM.MyData.itemPotion = 0;	// drunk
			if (left == g.Player.x + g.Player.y * m.xsize)	// at the hero's feet: off and back on
				Step (g, Enumerable.Range (0, 4).First (k => m.walkable [left + DX [k] + DY [k] * m.xsize]));
			Assert.True (WalkTo (g, left));
			Assert.Equal (2, GM.MyData.itemPotion);
		}
	}

	[Fact]
	public void WithNothingLeftTheButtonsDoNothingAndMagicNeedsBooksAndBlood ()
	{
		using (var g = new Game ()) {
			Assert.True (g.InTown ());
			GM.MyData.itemArrow = GM.MyData.itemBom = GM.MyData.itemPotion = GM.MyData.itemBloodPotion = GM.MyData.itemBox = GM.MyData.potalStone = 0;
			EnterDepths (g);
			Assert.False (g.GC.itemPanel_arrowTx.GetComponent<Button> ().interactable);
			g.GC.playerStatus.hp = 50;
			float time = g.GC.dungeonTime;
			foreach (string button in new[] { "itemArrowClick", "itemBomClick", "itemPotionClick", "itemRedPotionClick", "itemBoxClick", "potalStoneClick" })
				g.Do ("call gameController " + button);
			Assert.Null (GameObject.Find ("arrow(Clone)"));
			Assert.Null (GameObject.Find ("bomball(Clone)"));
			Assert.Empty (g.GC.newdungeon.boxes);
			Assert.False (g.GC.nowPotalStone);
			Assert.Equal (50, g.GC.playerStatus.hp);
			Assert.InRange (time - g.GC.dungeonTime, 0f, 4f);	// only the time gone by
			// no book of fire: the gesture casts nothing
			time = g.GC.dungeonTime;
			Draw (g, 2, 0);
			Assert.Null (GameObject.Find ("fireball(Clone)"));
			Assert.InRange (time - g.GC.dungeonTime, 0f, 1f);
			// with the book but too little blood: LOW BLOOD
			g.GC.magicBook [0] = true;
			g.GC.dungeonTime = 1;
			Draw (g, 2, 0);
			Assert.Null (GameObject.Find ("fireball(Clone)"));
			Assert.Contains ("LOW BLOOD", Numbers (g));
			Assert.Empty (Engine.Errors);
		}
	}
}
