/*
 * Drives a boss on the dungeon's tile grid: stats come from a monsterLibrary entry, its tile is
 * recorded in the map's monsterXY occupancy array, it steps or jumps one move at a time with
 * LeanTween, and it takes player damage, dies, drops loot and triggers floor events. initialize
 * sets monsterLib, hp, parentObj and the starting tile, and Start's setObjectPool reads hp and
 * monsterLib for the HP bar, so initialize must have run by then unless the object is named
 * "libmon". Every step or jump ends in moveFinish, which runs leave and enter events for tiles and
 * then the virtual moveFinishAfter hook; subclasses override this and the other virtual hooks.
 * Direction 0 to 3 means +y, -x, -y, +x on the grid and a Y rotation of direction*90 degrees; tile
 * (x,y) sits at local (x*1.6, 0, -y*1.6).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class bossController : MonoBehaviour {
	public gameController GC;
	public playerController player;
	public monsterLibrary monsterLib;

	//モンスターのExcelデータを使う
	public 	GameObject CritRes;
	public 	GameObject bloodobj;
	public Color originalColor;
	public GameObject bloodParticle;
	private GameObject bloodAttackedParticle;
	public GameObject parentObj;
	/// <summary>
	/// Slots for running coroutines; the death branch of attackedFromPlayer stops every non-null
	/// slot, so a coroutine kept anywhere else keeps running after death. coroutinesCounter hands
	/// out indices in the 0..10 range.
	/// </summary>
	public Coroutine[] coroutines = new Coroutine[11];//子クラスはWaitしてからのアクションやMoveFinish等に使える。。
	public List<GameObject> colorObject = new List<GameObject>();
	/// <summary>
	/// Last index returned by coroutinesCounter; initialize resets it to 0.
	/// </summary>
	public int coroutinesCount;

	public int	hp;
	public int	x;
	public int y;
	public float height =1.6f;
	public int direction;
	public bool ImFlying; 
	/// <summary>
	/// Occupancy code for this boss, 10000 plus its library id, written into monsterXY, where -1
	/// marks an empty tile.
	/// </summary>
	public int MyArryaID;
	public float libOffsetY;
	public int attackKind;
	public List <Vector2>  bodyArea = new List <Vector2>();
	public bool nowAttack;
	public bool Hibernation;
	public int HibernationID;
	public int bossListID;
	/// <summary>
	/// Control points for LeanTween's four-point path used by the hop and the jump; points 1 and 2
	/// are set equal so the curve bends toward one raised midpoint.
	/// </summary>
	public Vector3[] path =  new Vector3[4];
	public float timer;
	public float rotateAnimeTime;
	public float nextInterval; //初回行動までのインターバル
	public bool nowAction;
	private int defeatDID;
	private int nowxy; //イベント発生状態をライオットタイルしないように調整するための変数
	/// <summary>
	/// lastxy is the map index of the tile the boss stood on before its latest finished move;
	/// finishAction releases that tile's events and then copies nowxy into it. It starts at 0, so
	/// the first finishAction treats map index 0 as the tile left.
	/// </summary>
	private int lastxy;
	public float monSpeed;

	public bool noDamgeMode;
	/// <summary>
	/// Old tile minus new tile, set by checkAndMove and jumoGo; moveGo and jumoGo use half of it to
	/// place the arc midpoint between the two tiles.
	/// </summary>
	public int diffX;
	public int diffY;

	/// <summary>
	/// jumoGo leaves x and y unchanged during the flight; jumpFinish copies jx and jy into them on
	/// landing.
	/// </summary>
	public int jx; //ジャンプの時の予約変数
	public int jy;

	/// <summary>
	/// GC and player are looked up by object name; initialize repeats the GC lookup, so it does not
	/// depend on Start having run.
	/// </summary>
	void Start () {
		GC=GameObject.Find("gameController").GetComponent<gameController>();
		player = GameObject.Find ("playerController").GetComponent<playerController>();

		if ( name !="libmon") {
			setObjectPool ();
		}
	}

	void Update () {
	}
	/// <summary>
	/// Returns the next slot index, cycling 1, 2, ... 10, then 0, so it is always a valid index
	/// into the 11-element coroutines array.
	/// </summary>
	public int coroutinesCounter(){
		if(coroutinesCount<10){
			coroutinesCount++;
		}else{
			coroutinesCount = 0;
		}
		return coroutinesCount;
	}

	/// <summary>
	/// Resets per-spawn state and claims the starting tile in monsterXY. The boss begins
	/// hibernating and is woken by the first hit through CheckHibernation. hp starts at maxhp
	/// unless GC.bossTempHp holds a saved value other than -1; that value is used once and reset to
	/// -1.
	/// </summary>
	public void initialize(Vector3 pos,Vector2 posxy ,monsterLibrary monsterLib, int defeatDID){
		noDamgeMode = false;

		coroutinesCount = 0;
		monSpeed = (monsterLib.moveSpeed) ;
	
		x=(int)posxy.x;
		y=(int)posxy.y;
		rotateAnimeTime=0.2f;
		nowAttack = false;
		nowAction = false;
		ImFlying = false;
		Hibernation = true;
		HibernationID = 9999;
		this.defeatDID = defeatDID;
		attackKind = 0;

	
		// Movement and rotation tweens act on the root object, so startDirection must come after
		// this assignment.
		this.parentObj=transform.root.gameObject;
		startDirection(0);
		this.monsterLib=monsterLib;
		hp=monsterLib.maxhp;
		nextInterval = monsterLib.interval;
		MyArryaID = 10000 + monsterLib.id;
		colorObject = new List<GameObject>();
		bodyArea = new List<Vector2>();
		GC=GameObject.Find("gameController").GetComponent<gameController>();
		GC.newdungeon.map.monsterXY[x + y * GC.newdungeon.map.xsize] = MyArryaID;

		if(GC.bossTempHp != -1){
			hp = GC.bossTempHp;
			GC.bossTempHp = -1;
		}

		int bossListID =GC.bossListID();
		Debug.Log(bossListID+"番目のボス");
	}


	public void startBoss(){
	}
	public void setMapXY(bool sw){
		if (sw) {
			GC.newdungeon.map.monsterXY[x + y * GC.newdungeon.map.xsize] = MyArryaID;
		} else {	
			GC.newdungeon.map.monsterXY[x + y * GC.newdungeon.map.xsize] = -1;
		}
	}

	//モンスターのオブジェクトプールなど
	public void setObjectPool(){
		// Loads the effect prefabs used on hit, crit and death, and spawns one blood decal plane
		// at (-100, 0, 100), outside the area tiles occupy since they use x >= 0 and z <= 0. Last,
		// it fills the shared boss HP bar with the current hp fraction.
		CritRes = (GameObject)Resources.Load("effects/criticalEffect");
		bloodobj= Instantiate(Resources.Load("effects/plane"), new Vector3(-100, 0 , 100), Quaternion.identity) as GameObject;
		// Random.Range(0,6) gives 0 to 5, so the texture offset is one of six steps of 1/16 along
		// U; the plane then gets 0 to 10 quarter turns.
		bloodobj.GetComponent<Renderer>().material.SetTextureOffset("_MainTex",new Vector2(Random.Range(0,6) * 0.0625f,0.0f));
		bloodobj.transform.Rotate (new Vector3(0, Random.Range(0,11) * 90, 0));
		originalColor = new Color (1.0f, 0.0f, 0.0f);
		bloodParticle = (GameObject)Resources.Load("effects/blood");
		bloodAttackedParticle = (GameObject)Resources.Load("effects/bloodAttacked");

		GC.bosshpBar.GetComponent<bossHpBar>().initialize(this.getHpPer());
	}
		
	/// <summary>
	/// Float division of current by max HP, e.g. hp 150 of maxhp 200 gives 0.75; the HP bar is fed
	/// this fraction.
	/// </summary>
	public float getHpPer(){
		return (float)hp / monsterLib.maxhp;
	}
	/// <summary>
	/// Walks from the current tile in the facing direction until the next tile leaves the map or is
	/// not both walkable and monserWalkable, then steps back one. Example: at (2,5) facing 3 with
	/// (3,5) and (4,5) open and (5,5) blocked, it returns (4,5); if the adjacent tile is blocked it
	/// returns the boss's own tile. Monsters and the player are not checked.
	/// </summary>
	public Vector2 checkWallDirection(){
		int inc_x = 0;
		int inc_y = 0;
		switch(direction){
		case 0:
			inc_y = 1;
			break;
		case 1:
			inc_x = -1;
			break;
		case 2:
			inc_y = -1;
			break;
		case 3:
			inc_x = +1;
			break;
		}
		
		int tempX = x;
		int tempY = y;
		bool hitsw = false;
		
		while(!(hitsw)){
			tempX+=inc_x;
			tempY+=inc_y;
			if(tempX < 0){break;}
			if(tempY < 0){break;}
			if(tempX >= GC.newdungeon.map.xsize){break;}
			if(tempY >= GC.newdungeon.map.ysize){break;}
			//有効チェック
			if(!(GC.newdungeon.map.walkable[tempX + GC.newdungeon.map.xsize * tempY] && GC.newdungeon.map.monserWalkable[tempX + GC.newdungeon.map.xsize * tempY])){
				break;
			}
		}
		return new Vector2(tempX + inc_x * -1,tempY + inc_y * -1);
	}
	//プレイヤーとの距離を計測する
	public int checkPlayrDistance(float range,bool changeDir){
		Vector2 monsterV = new Vector2(x,y);
		Vector2 playerV = new Vector2(player.x,player.y);
		float playerDistance = (monsterV-playerV).magnitude;

		if(range>=playerDistance){
			if(changeDir){
				changeDirection();
			}
			return (int)playerDistance;
		}else{
			return 99999;
		}
	}

	//プレイヤーとの距離を計測する(直線に限定してのみ）
	public int checkPlayrDistanceStraight(float range,bool changeDir){
		//横に近い
		if (player.y == y) {
			// Finds the player only in the same row or column within range tiles, scanning from
			// the player's tile up to but not including the boss's tile. Rows need every scanned
			// tile walkable. Example: boss x=6, player x=3 on the same row, range 4: tiles 3, 4
			// and 5 are walkable, i reaches 6, and it returns 3 and optionally faces 1. If the
			// player stands on the boss's tile, the right-hand branch returns 0.
			if(Mathf.Abs(player.x - x) <= range) {
				//プレイヤーが左にいる
				if(player.x < x) {
					int i = player.x;
					for (; i < x; i++) {
						if (!GC.newdungeon.map.walkable [i + GC.newdungeon.map.xsize * y]) {
							break;
						}
					}
					if (i == x) {
						if (changeDir) {
							changeDirection (1);
						}
						return x - (player.x);
					} else {
						return 99999;
					}
					//プレイヤーが右にいる
				} else {
					int i = player.x;
					for (; i > x; i--) {
						if (!GC.newdungeon.map.walkable [i + GC.newdungeon.map.xsize * y]) {
							break;
						}
					}
					if (i == x) {
						if (changeDir) {
							changeDirection (3);
						}
						return (player.x) - x;
					} else {
						return 99999;
					}
				}
			} else {
			}
			//縦に近い
		} else if (player.x == x) {
			if(Mathf.Abs(player.y - y) <= range) {
				//プレイヤーが手前にいる
				if(player.y < y) {
					int i = player.y;
					for (; i < y; i++) {
						// A column tile blocks only when it is neither walkable nor a pitfall.
						if (!GC.newdungeon.map.walkable [x + GC.newdungeon.map.xsize * i] && !GC.newdungeon.map.pitfall[x + GC.newdungeon.map.xsize * i]) {
							break;
						}
					}
					if (i == y) {
						if (changeDir) {
							changeDirection (2);
						}
						return y - (player.y);
					} else {
						return 99999;
					}
					//プレイヤーが奥にいる
				} else {
					int i = player.y;
					for (; i > y; i--) {
						if (!GC.newdungeon.map.walkable [x + GC.newdungeon.map.xsize * i] && !GC.newdungeon.map.pitfall[x + GC.newdungeon.map.xsize * i]) {
							break;
						}
					}
					if (i == y) {
						if (changeDir) {
							changeDirection (0);
						}
						return (player.y) - y;
					} else {
						return 99999;
					}
				}
			} else {
			}
		} else {
		}
		return 99999;

	}

	/// <summary>
	/// Steps one tile toward the player, obeying walls, monsters and the player's tile. It first
	/// tries the axis with the larger gap, picking randomly on a tie; if blocked it tries the other
	/// axis toward the player (toward +y or +x when that gap is 0), and if that fails too it
	/// reverses one of the two at random. Example: boss (5,5), player (8,6) tries 3, then 0, then 1
	/// or 2.
	/// </summary>
	protected void headToPlayer(){
		int inc_x = player.x - x;
		int inc_y = player.y - y;

		int dir;
		if(Mathf.Abs(inc_x) > Mathf.Abs(inc_y)){
			if(inc_x >=0){
				dir = 3;
			}else{
				dir = 1;
			}
		}else if(Mathf.Abs(inc_x) < Mathf.Abs(inc_y)){
			if(inc_y >=0){
				dir = 0;
			}else{
				dir = 2;
			}
		}else{
			if(Random.Range(0,2)==0){
				if(inc_x >= 0){
					dir = 3;
				}else{
					dir = 1;
				}
			}else{
				if(inc_y >=0){
					dir = 0;
				}else{
					dir = 2;
				}
			}
		}
		if (!(checkAndMove(dir,true))) {
			int dir2;
			if(dir==1||dir==3){
				if(inc_y >=0){
					dir2 = 0;
				}else{
					dir2 = 2;
				}
			}else{
				if(inc_x >=0){
					dir2 = 3;
				}else{
					dir2 = 1;
				}
			}
			if(!checkAndMove(dir2,true)){
				if(Random.Range(0,2)==0){
					if(dir>1){
						checkAndMove(dir - 2,true);
					}else{
						checkAndMove(dir + 2,true);
					}
				}else{
					if(dir2>1){
						checkAndMove(dir2 - 2,true);
					}else{
						checkAndMove(dir2 + 2,true);
					}
				}
			}
		}
	}
	/// <summary>
	/// Computes the neighbour tile in direction dir. With barrier it moves only when that tile is
	/// inside the map, walkable and monserWalkable (a flying boss may also enter pitfalls), holds
	/// no monster in monsterXY and is not the player's tile; without barrier it always moves. A
	/// move turns to dir, sets nowAction until moveFinish and starts moveGo.
	/// </summary>
	private bool checkAndMove(int dir ,bool barrier){
		bool sw = false;
		int tempX = x;
		int tempY = y;

		switch(dir){
		case 0:
			tempY += 1;
			break;
		case 1:
			tempX -= 1;
			break;
		case 2:
			tempY -= 1;
			break;
		case 3:
			tempX += 1;
			break;
		}
		if (barrier) {
			if (tempX >= 0 && tempX < GC.newdungeon.map.xsize && tempY >= 0 && tempY < GC.newdungeon.map.ysize) {
				if (!ImFlying) {
					sw = (GC.newdungeon.map.walkable [tempX + tempY * GC.newdungeon.map.xsize] 
						& GC.newdungeon.map.monserWalkable [tempX + tempY * GC.newdungeon.map.xsize]);
				} else {
					sw = (GC.newdungeon.map.walkable [tempX + tempY * GC.newdungeon.map.xsize] 
						& GC.newdungeon.map.monserWalkable [tempX + tempY * GC.newdungeon.map.xsize]);
					if (GC.newdungeon.map.pitfall [tempX + tempY * GC.newdungeon.map.xsize]) {
						sw = true;
					}
				}
				//モンスターに当たってないか
				if (GC.newdungeon.map.monsterXY [tempX + tempY * GC.newdungeon.map.xsize] != -1) {
					sw = false;
				}
				//キャラクターに当たってないか
			} 
			if(player.y == tempY && player.x == tempX){
				sw = false;
			} 

		} else {
			sw=true;
		}

		if (sw) {
			// Occupancy moves to the target before the animation, so other movers already see the
			// tile as taken while the boss is still sliding.
			GC.newdungeon.map.monsterXY [x + y * GC.newdungeon.map.xsize] = -1;
			GC.newdungeon.map.monsterXY [tempX + tempY * GC.newdungeon.map.xsize] = MyArryaID;
			nowAction = true;
			diffX = x - tempX;
			diffY = y - tempY;
			x = tempX;
			y = tempY;
			changeDirection (dir);
			moveGo ();
		}
		return sw;
	}
	/// <summary>
	/// Same direction choice as headToPlayer, but with barrier false, so the first checkAndMove
	/// always moves, through walls, monsters and the player, and no map bounds are checked.
	/// </summary>
	protected void headToPoint(int px ,int py , bool barrier){
		int inc_x = px - x;
		int inc_y = py - y;
		int dir;
		if(Mathf.Abs(inc_x) > Mathf.Abs(inc_y)){
			if(inc_x >=0){
				dir = 3;
			}else{
				dir = 1;
			}
		}else if(Mathf.Abs(inc_x) < Mathf.Abs(inc_y)){
			if(inc_y >=0){
				dir = 0;
			}else{
				dir = 2;
			}
		}else{
			if(Random.Range(0,2)==0){
				if(inc_x >= 0){
					dir = 3;
				}else{
					dir = 1;
				}
			}else{
				if(inc_y >=0){
					dir = 0;
				}else{
					dir = 2;
				}
			}
		}
		if (!(checkAndMove(dir,false))) {
			int dir2;
			if(dir==1||dir==3){
				if(inc_y >=0){
					dir2 = 0;
				}else{
					dir2 = 2;
				}
			}else{
				if(inc_x >=0){
					dir2 = 3;
				}else{
					dir2 = 1;
				}
			}
			if(!checkAndMove(dir2,false)){
				if(Random.Range(0,2)==0){
					if(dir>1){
						checkAndMove(dir - 2,false);
					}else{
						checkAndMove(dir + 2,false);
					}
				}else{
					if(dir2>1){
						checkAndMove(dir2 - 2,false);
					}else{
						checkAndMove(dir2 + 2,false);
					}
				}
			}
		}
	}

	//プレイヤーを指定範囲で発見したら、プレイヤー前に移動開始と向きをプレイヤー(の前のマス)に向ける。
	public Vector2 getPlayrInRange(int range){
		// Same row-or-column scan as checkPlayrDistanceStraight, but on success it always turns
		// toward the player and returns the tile next to the player on the boss's side; otherwise
		// (-1,-1). Example: boss (7,2), player (3,2), range 5 returns (4,2) and faces 1.
		if (player.y == y) {
			if (Mathf.Abs (player.x - x) <= range) {
				if (player.x < x) {
					int i = player.x;
					for (; i < x; i++) {
						if (!GC.newdungeon.map.walkable [i + GC.newdungeon.map.xsize * y]) {
							break;
						}
					}
					if (i == x) {
						changeDirection (1);
						return new Vector2 ((player.x + 1), y);
					} else {
						return new Vector2 (-1, -1);
					}
				} else {
					int i = player.x;
					for (; i > x; i--) {
						if (!GC.newdungeon.map.walkable [i + GC.newdungeon.map.xsize * y]) {
							break;
						}
					}
					if (i == x) {
						changeDirection (3);
						return new Vector2 ((player.x - 1), y);
					} else {
						return new Vector2 (-1, -1);
					}
				}
			} else {
			}
		} else if (player.x == x) {
			if (Mathf.Abs (player.y - y) <= range) {
				if (player.y < y) {
					int i = player.y;
					for (; i < y; i++) {
						if (!GC.newdungeon.map.walkable [x + GC.newdungeon.map.xsize * i] && !GC.newdungeon.map.pitfall[x + GC.newdungeon.map.xsize * i]) {
							break;
						}
					}
					if (i == y) {
						changeDirection (2);
						return new Vector2 (x, (player.y + 1));
					} else {
						return new Vector2 (-1, -1);
					}
				} else {
					int i = player.y;
					for (; i > y; i--) {
						if (!GC.newdungeon.map.walkable [x + GC.newdungeon.map.xsize * i] && !GC.newdungeon.map.pitfall[x + GC.newdungeon.map.xsize * i]) {
							break;
						}
					}
					if (i == y) {
						changeDirection (0);
						return new Vector2 (x, (player.y - 1));
					} else {
						return new Vector2 (-1, -1);
					}
				}
			} else {
			}
		} else {
		}
		return new Vector2 (-1, -1);
	}

	/// <summary>
	/// moveanime 0 slides linearly to the new tile; 1 hops along the four-point path whose middle
	/// points sit 0.8 high halfway between the tiles. Example: (4,2) to (5,2) gives diffX -1 and a
	/// midpoint x of (5 - 0.5) * 1.6 = 7.2. Any other value starts no tween, so moveFinish is not
	/// called and nowAction stays true.
	/// </summary>
	private void moveGo(){
		switch (monsterLib.moveanime) {
		case 0 : 
			LeanTween.moveLocal (parentObj, new Vector3 (x * 1.6f, 0, y * 1.6f * -1), monSpeed).setEase (LeanTweenType.linear).setOnComplete (moveFinish);
			break;
		case 1:
			path [0] = parentObj.transform.position;
			path [1] = new Vector3 ((x + (diffX / 2.0f)) * 1.6f, 0.8f, (y + (diffY / 2.0f)) * 1.6f * -1);
			path [2] = path [1];
			path [3] = new Vector3 (x * 1.6f, 0, y * 1.6f * -1);
			LeanTween.moveLocal (parentObj, path, monSpeed).setEase (LeanTweenType.easeInOutQuad).setOnComplete (moveFinish);
			break;
		}
	}
	/// <summary>
	/// Order matters: tile events run first, then nowAction clears, so the moveFinishAfter hook
	/// sees the boss as idle and can start the next action.
	/// </summary>
	public void moveFinish(){
		//移動終了後に出る事が保証されてるイベント等(次に同じイベントに入る前に)はここで。
		finishAction();


		nowAction = false;
		moveFinishAfter();

	}
	virtual public void moveFinishAfter(){

	}

	/// <summary>
	/// Releases events on the tile left (lastxy) before entering events on the current tile, which
	/// sets nowxy; timer resets to 0. lastxy only advances at the end, so the ball check below
	/// still looks at the tile left.
	/// </summary>
	public void finishAction(){
		checkAfterEvent(); //Active解除イベントチェック
		checkEvent();
		timer = 0;
		if (GC.newdungeon.map.events [lastxy] != 0) {
			if (GC.newdungeon.eventTableData [GC.newdungeon.map.events [lastxy] - 1].getEventNum ().action == 9) {//リトラクトだった時
				GC.checkActiveEvents_ball ();
			}
		}
		lastxy = nowxy;
	}

	/// <summary>
	/// Flies to (x, y) over time seconds, peaking at height high halfway; the parameters shadow the
	/// fields, so this.x and this.y still hold the start tile. Neither this method nor jumpFinish
	/// touches monsterXY.
	/// </summary>
	public void jumoGo(int x ,int y , float high ,float time){
		nowAction = true;
		jx=x;
		jy=y;
		diffX = (this.x - x);
		diffY = (this.y - y);
		path [0] = parentObj.transform.position;
		path [1] = new Vector3 ((x + (diffX / 2.0f)) * 1.6f, high, (y + (diffY / 2.0f)) * 1.6f * -1);
		path [2] = path [1];
		path [3] = new Vector3 (x * 1.6f, 0, y * 1.6f * -1);
		LeanTween.moveLocal (parentObj, path, time).setEase (LeanTweenType.easeInQuad).setOnComplete (jumpFinish);
	}

	/// <summary>
	/// Lands with a squash to 0.6 height, which jumpScaleFinish undoes; x and y are updated before
	/// moveFinish so the landing tile's events fire.
	/// </summary>
	public void jumpFinish(){
		LeanTween.scale (parentObj,new Vector3(1,0.6f,1) , 0.15f).setEase(LeanTweenType.easeOutQuad).setOnComplete (jumpScaleFinish);
		x = jx;
		y = jy;
		moveFinish ();
		jumpFinishAfter ();
	}
	public void jumpScaleFinish(){
		LeanTween.scale (parentObj,new Vector3(1,1,1) , 0.2f).setEase(LeanTweenType.easeInQuad);
	}

	virtual public void jumpFinishAfter(){
	
	}

	protected void changeDirection(){
		float angle = Mathf.Atan2 (player.x - x, player.y - y);

		// Atan2(dx, dy) measures the angle from +y toward +x, and bands of about 45 degrees (0.785
		// rad) pick the facing. Example: a player straight toward +x gives pi/2 and direction 3; a
		// player at exactly 45 degrees, dx = dy > 0, gives 0.7854, above 0.785, so also 3.
		if (angle >= 0.785f && angle <= 2.355) {
			direction = 3; //right
		} else if(angle < 0.785f && angle >= -0.785f) {
			direction = 0; //front
		}else if(angle < -0.785f && angle >= -2.355f) {
			direction = 1; //left
		}else {
			direction = 2; //back
		}
		LeanTween.rotateY(parentObj ,direction * 90, rotateAnimeTime);
	}
	/// <summary>
	/// Wraps one step out of range, 4 and above to 0 and negatives to 3, and turns over a fixed 0.2
	/// s rather than rotateAnimeTime.
	/// </summary>
	protected void changeDirection(int dir){
		direction = dir;
		if (direction > 3) {
			direction = 0;
		}
		
		if (direction < 0) {
			direction = 3;
		}
		LeanTween.rotateY(parentObj ,dir * 90, 0.2f);
	}

	protected void startDirection(int dir){
		direction = dir;
		if (direction > 3) {
			direction = 0;
		}

		if (direction < 0) {
			direction = 3;
		}
		// The 0.001 s tween makes the starting facing appear at once.
		LeanTween.rotateY(parentObj ,dir * 90, 0.001f);
	}

	/// <summary>
	/// map.events holds a 1-based index into eventTableData, 0 meaning none, and flying bosses skip
	/// tile events. Action 34 fires through GC.actionEvent. Action 63 latches once: if not yet
	/// active it adds option[4] to dungeonFlag[option[0]], or sets it to option[1] when option[4]
	/// is 0, marks itself active, fires event option[5] if nonzero and has GC re-check active
	/// events.
	/// </summary>
	protected void checkEvent(){
		nowxy = x + y * GC.newdungeon.map.xsize;
		if (GC.newdungeon.map.events [nowxy] != 0 && !ImFlying) {
			switch (GC.newdungeon.eventTableData [GC.newdungeon.map.events [nowxy] - 1].selectedAction) {
			case 34:
				GC.actionEvent (GC.newdungeon.eventTableData [GC.newdungeon.map.events [nowxy] - 1].getEventNum ());
				break;
			case 63:
				eventAction ev = GC.newdungeon.eventTableData [GC.newdungeon.map.events [nowxy] - 1].getEventNum ();
			Debug.Log(ev.active +" a");
				if (ev.active == false) {
				Debug.Log(ev.active +" b");
					// Example: option[0] = 3, option[4] = 2 and flag 3 at 1 leaves flag 3 at 3;
					// the latch holds until checkAfterEvent clears it.
					if (ev.option[4] != 0) {
						GC.newdungeon.dungeonFlag [ev.option[0]] = GC.newdungeon.dungeonFlag [ev.option[0]] + ev.option [4];
					} else {
						GC.newdungeon.dungeonFlag [ev.option[0]] = ev.option [1];
					}
					ev.active = true;
					if (ev.option [5] != 0) {
						GC.actionEvent (GC.newdungeon.eventTableData [ev.option [5] - 1].getEventNum ());
					}
					GC.checkActiveEvents ();
				}
				break;
			}
		}
	}
	/// <summary>
	/// Undoes an action 63 tile on leaving only when option[3] is 1: it clears active and subtracts
	/// option[4] from the flag, or sets the flag to option[2] when option[4] is 0. Action 34 tiles
	/// go to GC.checkAfterEvents instead.
	/// </summary>
	protected void checkAfterEvent(){
		if (GC.newdungeon.map.events [lastxy] != 0 && !ImFlying) {
			switch (GC.newdungeon.eventTableData [GC.newdungeon.map.events [lastxy] - 1].selectedAction) {
			case 34:
				GC.checkAfterEvents (GC.newdungeon.eventTableData [GC.newdungeon.map.events [lastxy] - 1].getEventNum ());
				break;
			case 63:
				eventAction ev = GC.newdungeon.eventTableData [GC.newdungeon.map.events [lastxy] - 1].getEventNum ();
				if (ev.active == true) {
					if (ev.option [3] == 1) {
						ev.active = false;
						Debug.Log("4 " + ev.option[4] );
						if (ev.option[4] != 0) {
							GC.newdungeon.dungeonFlag [ev.option[0]] = GC.newdungeon.dungeonFlag [ev.option[0]] - ev.option [4];
						} else {
							GC.newdungeon.dungeonFlag [ev.option[0]] = ev.option [2];
						}
						if (ev.option [5] != 0) {
							GC.actionEvent (GC.newdungeon.eventTableData [ev.option [5] - 1].getEventNum ());
						}
						GC.checkActiveEvents ();
					}
				}
				break;
			}
		}
	}


	virtual public void collisionPlayer(){
		if (nowAttack) {
			// Only while nowAttack is set. Integer Random.Range excludes its upper bound:
			// minAttack 10, maxAttack 20 and erank 1.5 give 15 to 29.
			player.attackedFromMonster (Random.Range((int)(monsterLib.minAttack * GC.erank),(int)(monsterLib.maxAttack *GC.erank)),direction * 90);
		}
	}

	virtual public void collisionBrokable(Collider other){
	}

	public virtual void collisionBox(Collider other){
		other.SendMessage ("broke", -1);
	}

	/// <summary>
	/// Only the first call does anything: it clears Hibernation and starts BGM, except for library
	/// id 43.
	/// </summary>
	public void CheckHibernation(){
		if(Hibernation){
			Hibernation = false;
			if (monsterLib.id != 43) {
				GC.playBGM (8, true);
			}
		}
	}
	/// <summary>
	/// After time seconds, clears nowAttack and nowAction together.
	/// </summary>
	public IEnumerator waitAction(float time){
		yield return new WaitForSeconds(time);
		attackAction (false);
		Debug.Log ("waitAction");
	}
	public void attackAction(bool atkact){
		nowAction = atkact;
		nowAttack = atkact;
	}
	public void attackAction(bool atk, bool act){
		nowAttack = atk;
		nowAction = act;
	}
	public void attackedFromPlayerWeapon(int ap,float rot ,  bool crit){
		attackedFromPlayer (ap, rot,crit);
	}
	/// <summary>
	/// rot -99 marks a hit with no direction: it skips the dodge roll, the blood spray and the turn
	/// toward the player.
	/// </summary>
	public bool attackedFromPlayer(int ap){
		return attackedFromPlayer (ap, -99, false);
	}
	/// <summary>
	/// Flying targets take 1.5 times the damage, truncated: 7 becomes 10.
	/// </summary>
	public void attackedFromPlayerArrow(float dmage){
		if (ImFlying) {
			attackedFromPlayer ((int)((dmage * 1.5f) ));	
		} else {
			attackedFromPlayer ((int)dmage);	
		}
	}
	/// <summary>
	/// Remembers the last explosion id, so repeated calls with the same tempID in a row deal damage
	/// once; damage is halved, e.g. 30 becomes 15.
	/// </summary>
	int saveBomID = -1;
	public void attackedFromBom(float dmage,int tempID){
		if (tempID != saveBomID) {
			attackedFromPlayer ((int)(dmage * 0.5f));	
			attackedFromBomEvent ();
		}
		saveBomID =	tempID;
	}

	virtual public void attackedFromBomEvent(){

	}

	public void attackedFromMagic(){
		attackedFromPlayer (GC.attackPoint);	
	}
	/// <summary>
	/// Returns true only for the hit that kills. Nothing happens once hp is 0 or during
	/// noDamgeMode, though the first call still wakes the boss.
	/// </summary>
	public bool attackedFromPlayer(int Ap, float rot,  bool crit){
		CheckHibernation();
		if(hp > 0 && !noDamgeMode) {
			// Random.Range(0,101) yields 0 to 100, so with speed 20 the hit lands on 81 of 101
			// values.
			if( Random.Range(0, 101) <= (100 - monsterLib.speed) || rot == -99) {
				GC.playSE(17);
				changeDamegeColor();

					// Defence is rolled like attack, and the result floors at 0. Example: Ap 50,
					// defence 10 to 15, erank 1 subtracts 10 to 14, leaving 36 to 40.
					Ap = Ap -	Random.Range((int)(monsterLib.minDefence * GC.erank), (int)(monsterLib.maxDefence * GC.erank));
		
				if(Ap < 0 ){Ap = 0;}

				//この辺HPを表す数値を減らしたり、ボスHPゲージを削ってる
				hp = hp - Ap;

				GC.bosshpBar.GetComponent<bossHpBar>().scaleTo(this.getHpPer());

				attackedFrom(Ap);
				iTween.ShakePosition(gameObject, iTween.Hash("x", 0.20, "y", 0.20,"time", 0.2f,"islocal",true));
					
				if (crit) {
					GC.makeNumber (transform,Ap.ToString(),new Color(1f,1f,0f));
					Instantiate(CritRes, new Vector3(x * 1.6f, 1.2f, y * -1.6f), transform.rotation);
				} else {
					GC.makeNumber (transform,Ap.ToString(),new Color(1f,1f,1f));
				}
				if (rot != -99) {
					GameObject blood = Instantiate (bloodAttackedParticle, new Vector3 (transform.position.x , 2.0f , transform.position.z ), Quaternion.Euler(0,rot+180,0))as GameObject;
					// Turns only when idle, when the library allows it and when the player shares
					// a row or column.
					if (monsterLib.turnWhenAttaked && !nowAction) {
						if (player.x == x && player.y > y) {
							changeDirection (0);
						}
						if (player.x == x && player.y < y) {
							changeDirection (2);
						}
						if (player.x > x && player.y == y) {
							changeDirection (3);
						}
						if (player.x < x && player.y == y) {
							changeDirection (1);
						}
					}
				}
					//ここから死亡判定
				if (hp <= 0) {
					// hp is floored at 0 here, having gone negative on an overkill.
					hp=0;

					bossListID =GC.bossListID();
					Debug.Log("倒したボスのID " +bossListID);

					// Keeps, per boss list slot, the highest GC.level at which it was beaten.
					if(GC.level > GM.MyData.bossFloorLevel[bossListID] ){
						GM.MyData.bossFloorLevel[bossListID] = GC.level;
					}

					GC.bosshpBar.GetComponent<bossHpBar>().scaleTo(0);
					// Pointing lastxy at the current tile makes checkAfterEvent release the events
					// under the boss itself.
					lastxy = nowxy;
					checkAfterEvent(); //Active解除イベントチェック
					if (monsterLib.blood != 0) {
						GC.addBloodEXP (monsterLib.blood, transform);
					}
					deathAction();
						//血を出したり…
					GameObject blood = Instantiate (bloodParticle, new Vector3 (transform.position.x -0 , 1.5f , transform.position.z -0), Quaternion.identity)as GameObject;
					blood.transform.parent = gameObject.transform;
					GC.playSE(54);
					GC.fadeOutBGM (0.15f);
					// All stored coroutines and tweens stop before the death squash, which ends by
					// calling DestroyMe with "Complete" through iTween's oncomplete.
					for (int i = 0; i < coroutines.Length; i++) {
						if(coroutines[i] !=null){
							StopCoroutine(coroutines[i]);
						}
					}
					iTween.Stop(gameObject);
					LeanTween.cancel(gameObject);
					iTween.ScaleTo(parentObj, iTween.Hash("x", 1.15f,"z",1.15f,"y", 0.01f, "easeType", "linear", "time", 0.3f, "oncomplete","DestroyMe","oncompleteparams","Complete"));
					GC.addScoreMonster (monsterLib.score,transform);
					GC.newdungeon.map.monsterXY [x + y * GC.newdungeon.map.xsize] = -1;
					GC.newdungeon.defeatedMonterCountTemp [(monsterLib.id)]++;
					Debug.Log("DEFEAT " + monsterLib.id);
					if(defeatDID !=0){
						GC.actionEvent (GC.newdungeon.eventTableData [defeatDID - 1].getEventNum ());
					}
					// Started after the coroutine sweep above, so that sweep does not stop it.
					StartCoroutine(townportalApper());
					int magicItemKind = -1;
					// A magic item is placed only on floors where floorLevel + 1 is one of the
					// listed values, and only if the player lacks kind + 10.
					switch(GC.floorLevel+1){
					case 20:
						magicItemKind = 0;
						break;
					case 40:
						magicItemKind = 1;
						break;
					case 60:
						magicItemKind = 2;
						break;
					case 80:
						magicItemKind = 4;
						break;
					case 100:
						magicItemKind = 8;
						break;
					}
					if (magicItemKind !=-1) {
						if (!GM.MyData.checkItemKind (magicItemKind + 10)) { //ここでまだ持ってなかったらマップ表示
							GC.newdungeon.addEventTableMagicItem (checkDropXY (2), magicItemKind);
						}
					}
					//ボスのドロップやお金処理はここ
					for (int i = 0; i < 10; i++) {//アイテムを10個マップにばら撒く
						// Ten drop attempts, each on a random free tile within 2 tiles. Slot 1
						// rolls after slot 0 and overrides it; slot 0 rolls only when droprand[0]
						// is nonzero, and slot 1 only when droprand[1] is not 99. With no item,
						// gold is rolled, minGold to maxGold inclusive.
						int dropXY = checkDropXY (2);
						if (dropXY != -1) {
							int itemID = -1;
							int defaultDropRand = 99;
							int itemKind = 1;
							if (monsterLib.droprand [0] != 0) {
								if (Random.Range (0, 100) < monsterLib.droprand [0]) {
									itemID = monsterLib.item [0];
									defaultDropRand = monsterLib.droprand [0];
									itemKind = 1;
								}
							}
							if (monsterLib.droprand [1] != 99) {
								if (Random.Range (0, 100) < monsterLib.droprand [1]) {
									itemID = monsterLib.item [1];
									defaultDropRand = monsterLib.droprand [1];
									itemKind = 2;
								}
							}
							if (itemID != -1) {
								GC.newdungeon.addEventTableQuestItem (dropXY, itemID, defaultDropRand, 1, itemKind);
							} else if (Random.Range (0, 100) < monsterLib.goldRand) {
								GC.newdungeon.addEventTable (999, dropXY, Random.Range (monsterLib.minGold, monsterLib.maxGold + 1));
							}
						}
					}
					return true;
				}
			} else {
				GC.playSE(18);
				GC.makeNumber (transform,"MISS",new Color(1f,1f,0f));
			}
		}
		return false;
	}

	public IEnumerator townportalApper(){
		// GC is copied first because DestroyMe, run when the 0.3 s death squash ends, sets the
		// field to null before this 2 s wait is over; the portal event goes on the boss's final
		// tile.
		gameController gc = GC;
		yield return new WaitForSeconds(2.0f);
		Instantiate(Resources.Load("event/townportal"), new Vector3(x * 1.6f  , 0 , y * -1.6f), Quaternion.Euler(0, 0, 0));
		gc.newdungeon.map.events [x + y * gc.newdungeon.map.xsize] = 15;

	}

	virtual public void attackedFrom(int ap){
		
	}

	virtual public void deathAction(){
		
	}

	/// <summary>
	/// Called by name from the iTween death squash. It stops remaining tweens, counts the defeat
	/// and drops references; the GameObject itself is not destroyed here.
	/// </summary>
	void DestroyMe(string message) {
		iTween.Stop(gameObject);
		LeanTween.cancel(gameObject);
		LeanTween.cancel(parentObj);
		GC.newdungeon.defeated++;
		player = null;
		GC = null;
		bloodParticle = null;
	}

	/// <summary>
	/// Flashes each registered renderer red and tweens it back to white in 0.1 s; initialize
	/// empties colorObject, so only objects added after it flash.
	/// </summary>
	public void changeDamegeColor() {
		for (int i = 0; i < colorObject.Count; i++) {
			colorObject [i].GetComponent<Renderer> ().material.color = new Color(1.0f, 0.0f, 0.0f);
			LeanTween.color (colorObject [i],new Color(1.0f, 1.0f, 1.0f),0.1f);
		}
	}
	//お宝ドロップを設置できる場所を確認して、ランダムで帰します 引数はチェックしたい範囲
	protected int checkDropXY(int area){
		// Collects tiles in a square of half-width area around the boss, clamped to the map, that
		// have no event, are walkable, are not pitfalls and are not the boss's own tile, then
		// returns one at random or -1. area 2 gives up to 24 candidates, 8 in a map corner.
		// Monsters and the player are not checked.
		int retXY = -1;
		List<int> dropCheck = new List<int> ();
		int upY = y - area;
		int dYY = y + area;
		if (upY < 0) {
			upY = 0;
		}
		if (dYY >= GC.newdungeon.map.ysize) {
			dYY = GC.newdungeon.map.ysize - 1;
		}
		int upX = x - area;
		int dXX = x + area;
		if (upX < 0) {
			upX = 0;
		}
		if (dXX >= GC.newdungeon.map.xsize) {
			dXX = GC.newdungeon.map.xsize - 1;
		}
		for (int i = upY ; i <= dYY; i++) {
			for (int j = upX; j <= dXX; j++) {
				int tempXY = j + i * GC.newdungeon.map.xsize;
				if(GC.newdungeon.map.events[tempXY] == 0 && GC.newdungeon.map.walkable[tempXY] && !GC.newdungeon.map.pitfall[tempXY] && (j != x || i !=y)){
					dropCheck.Add (tempXY);
				}
			}
		}
		Debug.Log("asjkhdaoihdawiohfdwaioh  "+dropCheck.Count);
		if(dropCheck.Count == 0){
			retXY = -1;
		}else{
			retXY = dropCheck[Random.Range(0,dropCheck.Count)];
		}
		return retXY;
	}
}
