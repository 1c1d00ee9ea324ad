/*
 * A pushable box on the map grid: it keeps its own cell closed to both the hero and monsters,
 * moves one cell when the hero (moveCheck) or a bomb (push) shoves it, presses and releases
 * action-34 events under it, and sinks into a pit to become floor. initialize must run first,
 * because it alone sets GC, which every other method uses to reach the map.
 */
using UnityEngine;

public class box : MonoBehaviour {

	//箱の場所
	public int x;
	public int y;
	//落とし穴に落ちて床になっているか
	public bool nowFall;

	//GameControllerの参照
	private gameController GC;
	//出現位置 (resetPosition用)
	private int startX;
	private int startY;

	/// <summary>
	/// 生成時処理 (boxtypeはモデルの種類、idは"boxID"+idの名前で置く側が使う)
	/// </summary>
	public void initialize (int x, int y, int boxtype, int id, int option) {
		GC = GameObject.Find ("gameController").GetComponent<gameController> ();

		this.x = startX = x;
		this.y = startY = y;
		nowFall = false;
		setWalkable (false);
	}

	/// <summary>
	/// 主人公が(x,y)の箱を押したとき 押せたらtrue (主人公はそのまま進む)
	/// direction 180=下 270=左 90=右 0=上
	/// </summary>
	public bool moveCheck (int x, int y, int direction) {
		// A sunk box counts as floor, so it is never pushed; any direction other than the four
		// listed also returns false.
		if (nowFall || x != this.x || y != this.y) {
			return false;
		}
		switch (direction) {
		case 180:
			return moveTo (x, y + 1);
		case 270:
			return moveTo (x - 1, y);
		case 90:
			return moveTo (x + 1, y);
		case 0:
			return moveTo (x, y - 1);
		}
		return false;
	}

	//爆弾に押された 爆弾から離れる向きへ1マス
	public void push (Transform bom) {
		if (nowFall) {
			return;
		}
		float dx = transform.position.x - bom.position.x;
		float dz = transform.position.z - bom.position.z;
		if (dx == 0 && dz == 0) {
			return;
		}
		// World z is -y*1.6, so dz > 0 means the box lies above the bomb on the map and moves to
		// y-1; a tie goes sideways. Example: bomb at (0,0), box at (1.6,-1.6): |dx| equals |dz|,
		// so the box moves to x+1.
		if (Mathf.Abs (dx) >= Mathf.Abs (dz)) {
			moveTo (x + (dx > 0 ? 1 : -1), y);
		} else {
			moveTo (x, y + (dz > 0 ? -1 : 1));
		}
	}

	//1マス動かす 壁・モンスターがあれば動かない 落とし穴には落ちる
	bool moveTo (int tox, int toy) {
		mapData map = GC.newdungeon.map;
		if (tox < 0 || tox >= map.xsize || toy < 0 || toy >= map.ysize) {
			return false;
		}
		int to = tox + toy * map.xsize;
		// Only open floor or a pit can take the box; a wall, another box (its cell is unwalkable)
		// or a monster stops it.
		if (!(map.walkable [to] || map.pitfall [to]) || map.monsterXY [to] != -1) {
			return false;
		}
		//元の場所を空ける 下のスイッチを離す
		int from = x + y * map.xsize;
		// The old cell is freed and its switch released before x and y change, because both
		// helpers index by the current x and y.
		setWalkable (true);
		checkAfterSwitch (from);

		x = tox;
		y = toy;
		setWalkable (false);

		GC.playSE (7);
		// The new cell is taken at once while the slide still runs; the pit or switch check waits
		// for moveEnd.
		LeanTween.moveLocal (gameObject, new Vector3 (x * 1.6f, 0, -y * 1.6f), GC.playerStatus.moveSpeed).setEase (LeanTweenType.linear).setOnComplete (moveEnd);
		return true;
	}

	//動き終わり 落とし穴なら落ちる そうでなければスイッチを押す
	void moveEnd () {
		if (!pitaFallCheck ()) {
			checkSwitch (x + y * GC.newdungeon.map.xsize);
		}
	}

	/// <summary>
	/// 落とし穴の上なら落ちて床になる (その場所は歩けるようになる) 落ちたらtrue
	/// </summary>
	public bool pitaFallCheck () {
		int xy = x + y * GC.newdungeon.map.xsize;
		if (!nowFall && GC.newdungeon.map.pitfall [xy]) {
			nowFall = true;
			// Clearing pitfall and opening the cell turns the pit into floor; reUP and
			// resetPosition reverse this.
			GC.newdungeon.map.pitfall [xy] = false;
			setWalkable (true);
			iTween.MoveTo (gameObject, iTween.Hash ("y", -1.6f, "easeType", "easeInQuad", "time", 0.3f, "islocal", true));
			return true;
		}
		return false;
	}

	//その場所のスイッチを押す
	public void checkSwitch (int xy) {
		if (GC.newdungeon.map.events [xy] != 0) {
			// map.events holds 1-based ids into eventTableData, hence the -1.
			eventAction ea = GC.newdungeon.eventTableData [GC.newdungeon.map.events [xy] - 1].getEventNum ();
			if (ea.action == 34) {
				GC.actionEvent (ea);
			}
		}
	}

	//その場所のスイッチを離す
	void checkAfterSwitch (int xy) {
		if (GC.newdungeon.map.events [xy] != 0) {
			eventAction ea = GC.newdungeon.eventTableData [GC.newdungeon.map.events [xy] - 1].getEventNum ();
			if (ea.action == 34) {
				GC.checkAfterEvents (ea);
			}
		}
	}

	//落ちた床が上がってきた 箱も一緒に上がる
	public void reUP () {
		nowFall = false;
		GC.newdungeon.map.pitfall [x + y * GC.newdungeon.map.xsize] = false;
		setWalkable (false);
		iTween.MoveTo (gameObject, iTween.Hash ("y", 0f, "easeType", "linear", "time", 0.4f, "islocal", true));
	}

	//出現位置に戻す 落ちていたなら穴が開く
	public void resetPosition () {
		int xy = x + y * GC.newdungeon.map.xsize;
		if (nowFall) {
			GC.newdungeon.map.pitfall [xy] = true;
			GC.newdungeon.map.walkable [xy] = false;
			nowFall = false;
		} else {
			setWalkable (true);
			checkAfterSwitch (xy);
		}
		iTween.Stop (gameObject);
		LeanTween.cancel (gameObject);
		x = startX;
		y = startY;
		transform.localPosition = new Vector3 (x * 1.6f, 0, -y * 1.6f);
		setWalkable (false);
		checkSwitch (x + y * GC.newdungeon.map.xsize);
	}

	//転がる玉に当たって壊れる
	public void broke (int damage) {
		if (nowFall) {
			return;
		}
		setWalkable (true);
		checkAfterSwitch (x + y * GC.newdungeon.map.xsize);
		// The box leaves the dungeon's box list before it is destroyed; the effect object lasts 2
		// s.
		GC.newdungeon.boxes.Remove (this);
		GC.playSE (14);
		GameObject hako = Instantiate ((GameObject)Resources.Load ("effects/barrelBomb"), transform.position, Quaternion.identity) as GameObject;
		Destroy (hako, 2);
		Destroy (gameObject);
	}

	void setWalkable (bool sw) {
		GC.newdungeon.map.walkable [x + y * GC.newdungeon.map.xsize] = sw;
		GC.newdungeon.map.monserWalkable [x + y * GC.newdungeon.map.xsize] = sw;
	}
}
