/*
 * Builds a random dungeon floor into a mapData: it sizes the map from the floor level, carves one
 * room per 8x8 section, links the rooms with a random tree of corridors plus a few loops, then
 * places the start, the stairs or exit, and the floor's events in map.events. Events that need
 * their own table entry are appended to eventTableData through addEvent. blocked, distance and
 * freeCell work together, so an event that closes its cell is only placed where every other floor
 * cell can still be reached from the start.
 */
using UnityEngine;
using System.Collections.Generic;

public class generateMap : MonoBehaviour {

	/*	eventTable 253 のID	*/
	private const int	EV_START		= 1;	//スタート
	private const int	EV_STAIRS		= 2;	//下り階段
	private const int	EV_EXIT			= 3;	//脱出ポータル(ゴールの階)
	private const int	EV_SD			= 4;	//スーパーディメンションへの入口
	private const int	EV_LOST			= 5;	//死んだときの落とし物
	private const int	EV_CHEST		= 6;	//宝箱 6..11
	private const int	EV_CHEST_NUM	= 6;
	private const int	EV_PICKUP		= 12;	//拾えるもの 12..19
	private const int	EV_PICKUP_NUM	= 8;
	private const int	EV_BIGCOIN		= 20;
	private const int	EV_NPC			= 21;	//旅人 (22..24は会話とおみやげ)
	private const int	EV_WANTED		= 25;	//おたずね者の開始メッセージ

	/// <summary>
	/// The map is cols*8+1 by rows*8+1, so a wall line runs between sections and around the edge.
	/// </summary>
	private const int	SECTION	= 8;	//部屋ひとつ分の区画

	private const int	WALL	= 0;
	private const int	FLOOR	= 1;
	private const int	WATER	= 2;

	private mapData				map;
	private List<eventTable>	eventTableData;
	private int[]				cell;		//WALL FLOOR WATER
	private int[]				room;		//部屋番号 通路は-1
	private bool[]				blocked;	//通れないイベント(と踏まずに通れるようにするマス)
	private int					startXY;
	private int					startRoom;

	public void initialize (mapData map, List<eventTable> eventTableData, int floorLevel, int genID, int genGoal, string[] dyingMessage, int level, int wantedPerson) {
		this.map			= map;
		this.eventTableData	= eventTableData;

		/*	テーマ	*/
		dungeonTheme	theme	= new dungeonTheme (-1, Random.Range (0, 3));
		floorSet		baseSet	= theme.getFloorSet ();

		/*	大きさ	深いほど広い	*/
		int cols = Random.Range (2, 4) + Mathf.Min (floorLevel / 10, 2);
		int rows = Random.Range (2, 4) + Mathf.Min (floorLevel / 15, 2);
		map.xsize = (ushort)(cols * SECTION + 1);
		map.ysize = (ushort)(rows * SECTION + 1);
		map.initializeGenerate ();

		int size = map.xsize * map.ysize;
		cell	= new int[size];
		room	= new int[size];
		blocked	= new bool[size];
		for (int i = 0; i < size; i++) {
			room [i] = -1;
			setCell (i, WALL, baseSet.wall);
		}

		/*	部屋	区画ごとにひとつ	*/
		int		roomCount	= cols * rows;
		int[]	cx			= new int[roomCount];
		int[]	cy			= new int[roomCount];
		for (int r = 0; r < roomCount; r++) {
			// Rooms are 3 to 6 cells on a side; the offset keeps each room within its section's
			// cells 1..7, so section borders and the outer ring stay wall.
			int w	= Random.Range (3, SECTION - 1);
			int h	= Random.Range (3, SECTION - 1);
			int x0	= (r % cols) * SECTION + 1 + Random.Range (0, SECTION - w);
			int y0	= (r / cols) * SECTION + 1 + Random.Range (0, SECTION - h);
			floorSet fs = theme.getFloorSet ();
			bool pool = theme.warterID != 0 && w >= 5 && h >= 5 && Random.Range (0, 3) == 0;

			for (int y = y0; y < y0 + h; y++) {
				for (int x = x0; x < x0 + w; x++) {
					int xy = x + y * map.xsize;
					room [xy] = r;
					if (pool && x > x0 && x < x0 + w - 1 && y > y0 && y < y0 + h - 1) {
						setCell (xy, WATER, theme.warterID);
					} else {
						setCell (xy, FLOOR, fs.floor);
					}
				}
			}
			// A centre can fall in a pool; corridor turns every cell it crosses into floor, so
			// corridors cut through water.
			cx [r] = x0 + w / 2;
			cy [r] = y0 + h / 2;
		}

		/*	通路	全部の部屋がつながる木をつくる	*/
		bool[]		joined	= new bool[roomCount];
		List<int>	stack	= new List<int> ();
		int first = Random.Range (0, roomCount);
		joined [first] = true;
		stack.Add (first);
		// A randomised depth-first walk over the section grid: each step joins an unjoined
		// neighbour by a corridor and continues from it, backing up when none is left, so every
		// room ends up linked.
		while (stack.Count > 0) {
			int r = stack [stack.Count - 1];
			List<int> next = new List<int> ();
			if (r % cols > 0 && !joined [r - 1])				{ next.Add (r - 1);		}
			if (r % cols < cols - 1 && !joined [r + 1])			{ next.Add (r + 1);		}
			if (r >= cols && !joined [r - cols])				{ next.Add (r - cols);	}
			if (r + cols < roomCount && !joined [r + cols])		{ next.Add (r + cols);	}
			if (next.Count == 0) {
				stack.RemoveAt (stack.Count - 1);
				continue;
			}
			int n = next [Random.Range (0, next.Count)];
			corridor (cx [r], cy [r], cx [n], cy [n], baseSet.floor);
			joined [n] = true;
			stack.Add (n);
		}
		//ときどき輪にする
		for (int r = 0; r < roomCount; r++) {
			if (r % cols < cols - 1 && Random.Range (0, 5) == 0) {
				corridor (cx [r], cy [r], cx [r + 1], cy [r + 1], baseSet.floor);
			}
			if (r + cols < roomCount && Random.Range (0, 5) == 0) {
				corridor (cx [r], cy [r], cx [r + cols], cy [r + cols], baseSet.floor);
			}
		}

		/*	スタート	*/
		startRoom	= Random.Range (0, roomCount);
		List<int> list = new List<int> ();
		for (int i = 0; i < size; i++) {
			if (cell [i] == FLOOR && room [i] == startRoom) { list.Add (i); }
		}
		startXY = list [Random.Range (0, list.Count)];

		//スタートから行けない床は壁にする
		int[] dist = distance ();
		int maxDist = 0;
		int floorCells = 0;
		for (int i = 0; i < size; i++) {
			if (cell [i] != FLOOR) { continue; }
			if (dist [i] == -1) {
				room [i] = -1;
				setCell (i, WALL, baseSet.wall);
				continue;
			}
			floorCells++;
			maxDist = Mathf.Max (maxDist, dist [i]);
		}
		putEvent (startXY, EV_START);

		/*	階段 または ゴールならポータル	遠い部屋に置く	*/
		list.Clear ();
		for (int i = 0; i < size; i++) {
			// Example: maxDist 30 gives a threshold of 20; corridor cells (room -1) and the start
			// room never qualify. If no cell does, the last cell at maxDist in index order is
			// used.
			if (cell [i] == FLOOR && room [i] != -1 && room [i] != startRoom && dist [i] >= maxDist * 2 / 3) { list.Add (i); }
		}
		int goal = -1;
		if (list.Count > 0) {
			goal = list [Random.Range (0, list.Count)];
		} else {
			for (int i = 0; i < size; i++) {
				if (cell [i] == FLOOR && dist [i] == maxDist) { goal = i; }
			}
		}
		// floorLevel + 1 is compared as the floor number: with genGoal 10, floorLevel 9 gets the
		// exit.
		putEvent (goal, (floorLevel + 1 == genGoal) ? EV_EXIT : EV_STAIRS);
		map.goalXY = goal;

		/*	死んだ階なら落とし物	*/
		if (floorLevel + 1 == GM.MyData.lstFloor && (GM.MyData.lostItems.Count != 0 || GM.MyData.lostGolds != 0)) {
			putEvent (freeCell (false, false), EV_LOST);
		}

		/*	ダイイングメッセージ	*/
		if (dyingMessage != null) {
			for (int i = 0; i < dyingMessage.Length; i++) {
				// Each message gets its own action-92 entry holding a style (11 with chance 1/3,
				// else 2) and its index; placing stops at the first cell that cannot be found.
				int style	= (Random.Range (0, 3) == 0) ? 11 : 2;
				int xy		= freeCell (false, false);
				if (xy == -1) { break; }
				putEvent (xy, addEvent (new eventAction (92, new int[]{ style, i, 0 }, new string[]{ dyingMessage [i] })));
			}
		}

		/*	スーパーディメンションの隠し入口	ゴールの階にはない	踏まずに全部の床へ行ける所	*/
		if (floorLevel + 1 != genGoal && Random.Range (0, 8) == 0) {
			putEvent (freeCell (true, true), EV_SD);
		}

		/*	旅人	おたずね者のときは出てこない	*/
		if (wantedPerson > 0) {
			putEvent (0, EV_WANTED);
		} else if (Random.Range (0, 4) == 0) {
			putEvent (freeCell (true, true), EV_NPC);
		}

		/*	宝箱	*/
		int chests = 1 + Random.Range (0, 2) + ((floorLevel >= 20) ? 1 : 0);
		for (int i = 0; i < chests; i++) {
			putEvent (freeCell (true, false), EV_CHEST + Random.Range (0, EV_CHEST_NUM));
		}

		/*	モンスター	深いほど多く強い	おたずね者には強いのが追いかけてくる	*/
		List<int> mons = monsterList (floorLevel + 1);
		if (mons.Count > 0) {
			// Example: floorLevel 9 and level 25 give 3+3+2 = 8, but 60 floor cells cap this at 6.
			int monNum = Mathf.Min (3 + floorLevel / 3 + level / 10, floorCells / 10);
			for (int i = 0; i < monNum + wantedPerson; i++) {
				int p = Random.Range (0, mons.Count);
				// With a chance of level percent, the higher of two draws is kept; the
				// wantedPerson extra monsters all take the last entry of mons.
				if (Random.Range (0, 100) < level) {
					p = Mathf.Max (p, Random.Range (0, mons.Count));
				}
				if (i >= monNum) {
					p = mons.Count - 1;
				}
				int drop = 0;
				int num  = 0;
				// One roll in 20: 0 gives drop 9, 1 gives drop 10 below floorLevel 100, 2 or 3
				// give drop 4 with num 1; any other roll drops nothing.
				switch (Random.Range (0, 20)) {
				case 0:
					drop = 9;
					break;
				case 1:
					drop = (floorLevel < 100) ? 10 : 0;
					break;
				case 2: case 3:
					drop = 4;
					num  = 1;
					break;
				}
				int xy = freeCell (false, true);
				if (xy == -1) { break; }
				putEvent (xy, addEvent (new eventAction (2, new int[]{ mons [p], 0, 0, drop, num, 0 }, new string[]{ "" })));
			}
		}

		/*	拾えるもの	*/
		int pickups = 2 + Random.Range (0, 3);
		for (int i = 0; i < pickups; i++) {
			putEvent (freeCell (false, false), (Random.Range (0, 10) == 0) ? EV_BIGCOIN : EV_PICKUP + Random.Range (0, EV_PICKUP_NUM));
		}

		/*	装備品	*/
		if (Random.Range (0, 3) == 0) {
			int xy = freeCell (false, false);
			if (xy != -1) {
				map.dropItem.Add (new item (floorLevel, 50, Random.Range (0, 4), genID));
				putEvent (xy, addEvent (new eventAction (85, new int[]{ map.dropItem [map.dropItem.Count - 1].kind, map.dropItem.Count - 1 }, new string[]{ "" })));
			}
		}
	}

	private void setCell (int xy, int kind, ushort chip) {
		cell [xy]			= kind;
		map.mapchip [xy]	= chip;
		map.rotate [xy]		= (byte)((kind == WALL) ? 0 : Random.Range (0, 4));
	}

	private void corridor (int x0, int y0, int x1, int y1, ushort chip) {
		bool horizontalFirst = Random.Range (0, 2) == 0;
		int x = x0;
		int y = y0;
		while (x != x1 || y != y1) {
			if (cell [x + y * map.xsize] != FLOOR) { setCell (x + y * map.xsize, FLOOR, chip); }
			// Example: (2,2) to (4,5) with horizontalFirst passes (3,2), (4,2), (4,3), (4,4) and
			// ends at (4,5), which the loop leaves for the line after it.
			if ((horizontalFirst && x != x1) || y == y1) {
				x += (x1 > x) ? 1 : -1;
			} else {
				y += (y1 > y) ? 1 : -1;
			}
		}
		if (cell [x + y * map.xsize] != FLOOR) { setCell (x + y * map.xsize, FLOOR, chip); }
	}

	private void putEvent (int xy, int ev) {
		if (xy == -1) { return; }
		map.events [xy]		= (ushort)ev;
		map.rotateEv [xy]	= (byte)Random.Range (0, 4);
		// Portals, travellers and chests close their cell, and distance and freeCell then treat it
		// as impassable.
		if (ev == EV_SD || ev == EV_NPC || (ev >= EV_CHEST && ev < EV_CHEST + EV_CHEST_NUM)) {
			blocked [xy] = true;
		}
	}

	private int addEvent (eventAction ev) {
		// Ids are 1-based to match map.events, where 0 means no event.
		eventTableData.Add (new eventTable (eventTableData.Count + 1, ev));
		return eventTableData.Count;
	}

	/*	スタートからの歩数	行けないところは-1	*/
	private int[] distance () {
		int[] dist = new int[cell.Length];
		for (int i = 0; i < dist.Length; i++) { dist [i] = -1; }
		List<int> queue = new List<int> ();
		dist [startXY] = 0;
		queue.Add (startXY);
		// Breadth-first search from startXY; the neighbour indices stay in range because floor
		// never reaches the outer wall ring.
		for (int q = 0; q < queue.Count; q++) {
			int p = queue [q];
			int[] next = { p - 1, p + 1, p - map.xsize, p + map.xsize };
			for (int k = 0; k < next.Length; k++) {
				int n = next [k];
				if (cell [n] == FLOOR && !blocked [n] && dist [n] == -1) {
					dist [n] = dist [p] + 1;
					queue.Add (n);
				}
			}
		}
		return dist;
	}

	/*	イベントの置けるマス	blocking:通れなくしても全部の床に行けること	*/
	private int freeCell (bool blocking, bool awayFromStart) {
		List<int> list = new List<int> ();
		for (int i = 0; i < cell.Length; i++) {
			if (cell [i] != FLOOR || blocked [i] || map.events [i] != 0) { continue; }
			if (awayFromStart && room [i] == startRoom) { continue; }
			// The 3x3 block around the start is skipped; for example, a start at (10,5) rules out
			// x 9..11, y 4..6.
			if (Mathf.Abs (i % map.xsize - startXY % map.xsize) <= 1 && Mathf.Abs (i / map.xsize - startXY / map.xsize) <= 1) { continue; }
			list.Add (i);
		}
		while (list.Count > 0) {
			int n	= Random.Range (0, list.Count);
			int xy	= list [n];
			if (!blocking) { return xy; }

			// The cell is blocked for a trial distance run; if any other unblocked floor cell is
			// lost, the candidate is dropped and another is drawn. -1, which putEvent ignores,
			// means no cell fits.
			blocked [xy] = true;
			int[] dist = distance ();
			blocked [xy] = false;
			bool ok = true;
			for (int i = 0; i < cell.Length; i++) {
				if (cell [i] == FLOOR && !blocked [i] && i != xy && dist [i] == -1) { ok = false; break; }
			}
			if (ok) { return xy; }
			list.RemoveAt (n);
		}
		return -1;
	}

	/*	この階に出るモンスター(弱い順)	図鑑の出現階 floorMin..floorMax から選ぶ	*/
	private List<int> monsterList (int floor) {
		List<int>				list	= new List<int> ();
		List<monsterLibrary>	lib		= GameObject.Find ("gameController").GetComponent<gameController> ().monsterLibraryData;
		int best = int.MaxValue;
		for (int i = 0; i < lib.Count; i++) {
			monsterLibrary ml = lib [i];
			if (ml.objectID >= 100 || ml.floorMin <= 0) { continue; }
			// d is how many floors the level lies outside floorMin..floorMax. Example: floor 12
			// gives 0 for 10..15 and 8 for 20..30; only the smallest d is kept, so an empty list
			// means no monsters.
			int d = (floor < ml.floorMin) ? ml.floorMin - floor : ((floor > ml.floorMax) ? floor - ml.floorMax : 0);
			if (d < best) {
				best = d;
				list.Clear ();
			}
			if (d == best) { list.Add (i); }
		}
		return list;
	}
}
