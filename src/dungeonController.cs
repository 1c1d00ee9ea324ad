using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds a floor's state in fields shared by loading, building, event placement and teardown; most
/// are public and are reset by initialize or initializeGenarate before each build.
/// </summary>
public class dungeonController : MonoBehaviour {
	public dungeonList	dungeonData;	//ダンジョンのデータ
	/// <summary>
	/// Floor mesh prefabs in load order; a part table entry whose chip.x is k selects mapchip[k -
	/// 1].
	/// </summary>
	private GameObject[]	mapchip=new GameObject[0];
	public mapData		map;
	private GameObject	mapMeshGroup;

	/// <summary>
	/// Part table: a map.mapchip value k reads entry k - 1, whose getChip gives x as the 1-based
	/// mesh prefab number, y nonzero for walkable and z nonzero for a pitfall; chip value 0 marks
	/// an empty cell and never reads this list.
	/// </summary>
	private List<mapTable> 	mapTableData 	= new List<mapTable>(); //マップチップの属性データ	
	/// <summary>
	/// Event tables: a cell value n in map.events selects entry n - 1. The list grows while the
	/// floor is built, because DoINeedCopy, makeEvent and the addEventTable methods append entries
	/// and point cells at the new Count.
	/// </summary>
	public List<eventTable>	eventTableData 	= new List<eventTable>(); //マップチップの属性データ	

	/// <summary>
	/// Filled by event cases 2 and 28; each monsterController receives its own index in this list
	/// when it is initialized.
	/// </summary>
	public List<monsterController>	monster 		= new List<monsterController>();	//モンスターのリスト
	/// <summary>
	/// Gets entries from checkEvent for doors, balls, falling floors, shooters, conditional
	/// machines, meteors and action 61; some entries are the table's own action object and others
	/// are results of Clone().
	/// </summary>
	public List<eventAction>		activeEvents 	= new List<eventAction>();	//stop=false or m.active=trueのイベントのリスト
	public List<box>				boxes = new List<box>();

	public List<eventAction>	leverSwitch 	= new List<eventAction>();	//レバー
	public List<eventAction>	startTimerEvent = new List<eventAction>();	//時間で変化するイベント

	public int[]		ballXY=new int[0];	//allow list for ball map types

	/// <summary>
	/// Local flags indexed directly by event option values; buttons, levers and cases 6 and 76
	/// write them, and case 28 compares one to decide whether an NPC gets a balloon.
	/// </summary>
	public int[]	dungeonFlag	=new int[550];
	/// <summary>
	/// Replaced by a fresh array of 60 zeros by both initialize paths and set to null by
	/// destroyAll.
	/// </summary>
	public int[]	defeatedMonterCountTemp=new int[60];//ダンジョンないのみ カウント用

	public eventAction startMessage;
	/// <summary>
	/// Pairs warp endpoints: for warp id n, slot 2n holds the first endpoint and 2n+1 the second,
	/// and each slot's z ends as its partner's index. With option[0] = 3, the first warp writes
	/// slot 6 as (x, y, 6); the second sets slot 6.z to 7 and writes slot 7 as (x, y, 6).
	/// </summary>
	public Vector3[]	warpXY	=new Vector3[32];	// x=x.y=y z=index

	public int	defeated;	//モンスター撃破数
	public int	startDamage;//ダンジョン入場時ダメージ
	public bool	dungeonClear;		// クフリアしたかどうか

	/// <summary>
	/// With checkY, nine grid offsets: index 0 is the cell itself, 1 to 4 the orthogonal neighbours
	/// (y+1, y-1, x-1, x+1), and 5 to 8 the diagonals; case 1 scans them in this order.
	/// </summary>
	public int[]	checkX				={ 0, 0, 0, -1, 1, -1, -1,  1, 1 };
	public int[]	checkY				={ 0, 1,-1,  0, 0, -1,  1, -1, 1 };
	/// <summary>
	/// Reset to 0 on each initialize; only case 29 writes it, from its option[1].
	/// </summary>
	public float	OrthographicSize;	// カメラの視野を小さくする処理のため

	/// <summary>
	/// Stays -1 unless a case 80 event sets it together with clearSetConfigParam.
	/// </summary>
	public int clearSetConfigID;	//クリアしたことを判定するlocalFlag
	public int clearSetConfigParam;	//flagに代入すいｒ値

	public GameObject	player;
	public playerController playerScript;
	private gameController GC;
	/// <summary>
	/// Fetched unconditionally by loadData but only for GC.dungeonStates 4 by loadMapData;
	/// checkBossAreaDrop shuffles the messages and scatters them over the floor.
	/// </summary>
	public string[]		dyingMessage;
	public int			deathCount;

	/// <summary>
	/// False from either initialize until makeMap has processed every cell.
	/// </summary>
	public bool		active;			//処理をするかしないか
	/// <summary>
	/// True when preMakeMap ran while the screen was not black, so makeMap was not started for the
	/// loaded data.
	/// </summary>
	public bool		makeMapStop;	//make Mapを一旦とめる

	/// <summary>
	/// Holds the boss instance created by event 103; destroyAll drops the reference.
	/// </summary>
	public GameObject bosstemp;
	public item		tempSDitem;

	/// <summary>
	/// Prepares a generated floor: resets the same state as initialize without taking a
	/// dungeonList, then starts loadData, which fetches part table 1 and event table 253 and lets
	/// generateMap fill a new mapData. It returns before any data has loaded.
	/// </summary>
	public void initializeGenarate(){

		/*	初期化	*/
		makeMapStop			= false;
		// GC is looked up first because loadData, generateMap and makeMap all read it.
		GC 					= GameObject.Find ("gameController").GetComponent<gameController>();

		// Loads prefabs m1 to m40 and stops at the first missing one; the array grows by one per
		// hit, so its Length is the count of consecutive prefabs found. If m1 to m12 exist and m13
		// does not, Length is 12 even if m14 exists.
		for (int i = 0; i < 40; i++) {
			GameObject temp=Resources.Load("mapchips/m"+(i+1)) as GameObject;
			if(!temp){break;}
			System.Array.Resize(ref mapchip, i+1);
			mapchip[i]=temp;
		}

		for (int i=0; i<32; i++) {
			// z = -1 marks a warp slot as empty; case 79 tests it to tell the first endpoint of a
			// pair from the second.
			warpXY[i].z			= -1;
		}

		// startMessage is recreated for each floor; case 33 fills it in.
		startMessage		=new eventAction();

		active				= false;
		// The player must be found before checkEvent case 1 calls playerScript.initPosition;
		// makeMap repeats the lookup before placing events.
		player				= GameObject.Find("playerController");
		playerScript 		= player.GetComponent<playerController>();

		for(int i=0;i<500;i++){	dungeonFlag[i]=0;			}	//ローカルフラグはすべてゼロで初期化
		defeatedMonterCountTemp=new int[60] ;for(int i=0;i<60;i++){ defeatedMonterCountTemp[i]=0; }

		defeated            = 0;	//倒した数ゼロ 
		dungeonClear		= false;//ダンジョンクリア判定
		OrthographicSize	= 0;	//視界の不明瞭化
		clearSetConfigID	=-1;
		startDamage			=0;

		// The rest of loading continues in the coroutine, so callers see active false until
		// makeMap finishes.
		StartCoroutine ("loadData");

	}
	/// <summary>
	/// Runs the three requests one after another, each started as a nested coroutine whose final
	/// Current carries the raw bytes, then yields a frame and builds the map synchronously.
	/// </summary>
	IEnumerator loadData() {
		GC.loadingPanel.transform.FindChild ("percent").gameObject.GetComponent <UnityEngine.UI.Text> ().text ="load...";
		MsgPack.ObjectPacker		packer = new MsgPack.ObjectPacker ();
		IEnumerator	tempRequest = null;
		tempRequest= GM.request.getData(GM.MAP_DATA_PARTS+"1/"+GM.LANGUAGE,"bin/partsTable/1.bytes");
		yield return StartCoroutine (tempRequest);
		// The cast assumes the request's final Current is a byte array; the unpacked list replaces
		// mapTableData entirely.
		mapTableData=packer.Unpack <List<mapTable>>((byte[])tempRequest.Current);

		tempRequest= GM.request.getData(GM.MAP_DATA_ACTION+253+"/"+GM.LANGUAGE,"bin/eventTable/253.bytes");
		yield return StartCoroutine (tempRequest);
		eventTableData=packer.Unpack <List<eventTable>>((byte[])tempRequest.Current);	

		tempRequest=GM.request.GET_MSG(GM.DYINGMESSAGE+Application.systemLanguage.ToString() +"/"+GC.dungeonID+"_"+GC.floorLevel);
		yield return StartCoroutine (tempRequest);
		// A missing dying-message file leaves dyingMessage as it was instead of failing the load.
		if(tempRequest.Current!=null){
			dyingMessage=packer.Unpack <string[]> ((byte[])tempRequest.Current);	
		}
		GC.loadingPanel.transform.FindChild ("percent").gameObject.GetComponent <UnityEngine.UI.Text> ().text ="generating...";
		// One frame passes so the "generating..." text is drawn before the synchronous generateMap
		// call.
		yield return null;

		generateMap ();
	}
	/// <summary>
	/// Creates a fresh mapData and has the scene's generate component fill it from the loaded event
	/// tables, the floor level, generator id and goal, dying messages, level and wanted person held
	/// by GC, then hands it to preMakeMap.
	/// </summary>
	public void generateMap(){
		map =new mapData ();
		generateMap tempGen=GameObject.Find ("generate").GetComponent<generateMap>();


		// saveTempData and removeTempData bracket the generator call, so that call runs between
		// the two.
		GC.saveTempData ();
		tempGen.initialize (map, eventTableData,  GC.floorLevel, GC.genID, GC.genGoal, dyingMessage, GC.level, GC.wantedPerson);
		GC.removeTempData ();
		// Generated floors reach makeMap through the same black-screen check as loaded ones.
		preMakeMap();
		tempGen = null;
	}

	/*	初期設定	*/
	public void initialize (dungeonList dl) {
		// Resets per-floor state for the floor described by dl and starts loadMapData, which
		// fetches the map, part and event tables named in dl. Unlike initializeGenarate it keeps
		// dl and places the lost-item marker and dying messages before building.
		makeMapStop			=false;
		defeatedMonterCountTemp=new int[60] ;for(int i=0;i<60;i++){ defeatedMonterCountTemp[i]=0; }
		GC 					= GameObject.Find ("gameController").GetComponent<gameController>();
		for (int i = 0; i < 40; i++) {
			GameObject temp=Resources.Load("mapchips/m"+(i+1)) as GameObject;
			if(!temp){break;}
			System.Array.Resize(ref mapchip, i+1);
			mapchip[i]=temp;
		}

		for (int i=0; i<32; i++) {
			warpXY[i].z			= -1;
		}

		startMessage		=new eventAction();

		active				= false;
		player				= GameObject.Find("playerController");
		playerScript 		= player.GetComponent<playerController>();

		for(int i=0;i<500;i++){	dungeonFlag[i]=0;			}	//ローカルフラグはすべてゼロで初期化

		defeated            = 0;	//倒した数ゼロ 
		dungeonClear		= false;//ダンジョンクリア判定
		OrthographicSize	= 0;	//視界の不明瞭化
		clearSetConfigID	=-1;
		// dungeonData must be set before loadMapData starts, since all three requests take their
		// ids from it.
		dungeonData			=dl;	
		startDamage			=0;
		StartCoroutine ("loadMapData");

	}
	/// <summary>
	/// Loads map, part table and event table in that order, then the dying messages only for
	/// GC.dungeonStates 4, resets drop items and places boss-area extras before handing over to
	/// preMakeMap.
	/// </summary>
	IEnumerator loadMapData() {
		MsgPack.ObjectPacker			packer = new MsgPack.ObjectPacker ();
		IEnumerator	tempRequest = null;
		// Both the remote key and the local bin path are built from dungeonData.mapData; the
		// remote key also carries GM.LANGUAGE.
		tempRequest= GM.request.getData(GM.MAP_DATA+dungeonData.mapData+"/"+GM.LANGUAGE,"bin/map/"+dungeonData.mapData+".bytes");
		yield return StartCoroutine (tempRequest);
		map=packer.Unpack <mapData>((byte[])tempRequest.Current);

		tempRequest= GM.request.getData(GM.MAP_DATA_PARTS+dungeonData.mapTable+"/"+GM.LANGUAGE,"bin/partsTable/"+dungeonData.mapTable+".bytes");
		yield return StartCoroutine (tempRequest);
		mapTableData=packer.Unpack <List<mapTable>>((byte[])tempRequest.Current);


		tempRequest= GM.request.getData(GM.MAP_DATA_ACTION+dungeonData.eventTable+"/"+GM.LANGUAGE,"bin/eventTable/"+dungeonData.eventTable+".bytes");
		yield return StartCoroutine (tempRequest);
		eventTableData=packer.Unpack <List<eventTable>>((byte[])tempRequest.Current);

		Debug.Log("ダンジョンステート "+GC.dungeonStates +"  "+ GC.dungeonID+" "+ GC.floorLevel );
		if (GC.dungeonStates == 4) {	
			tempRequest=GM.request.GET_MSG(GM.DYINGMESSAGE+Application.systemLanguage.ToString() +"/"+GC.dungeonID+"_"+GC.floorLevel);
			yield return StartCoroutine (tempRequest);

			if(tempRequest.Current!=null){
				dyingMessage=packer.Unpack <string[]> ((byte[])tempRequest.Current);	
			}
		}
		// Drop items start empty, so item indexes stored by cases 85 and 95 refer only to items
		// added while this floor is built.
		map.dropItem =new List <item> ();
		// Runs before preMakeMap so the event ids it writes into map.events are placed by
		// makeMap's single pass over the cells.
		checkBossAreaDrop ();
		 preMakeMap();
	}
	/*	各設定を反映	*/
	public void preMakeMap(){
		/*	画面を暗転したかどうか	*/
		if(GC.blackScreen.nowBlack){
			// Building starts only once the screen is black; otherwise makeMap is not started here
			// and makeMapStop records that the build is pending.
			makeMapStop = false;
			Debug.Log("PremakeMap():FALSE");
			StartCoroutine ("makeMap");
		}else {
			Debug.Log("PremakeMap():TRUE");
			makeMapStop=true;
		}
	}

	/// <summary>
	/// Builds the scene from map and the loaded tables over several frames; map, mapTableData and
	/// eventTableData must already be filled, since every cell reads them.
	/// </summary>
	public IEnumerator makeMap () {
		Debug.Log("makeMap()");

		// Every loaded table is initialized before any cell refers to it, including tables
		// appended earlier by checkBossAreaDrop.
		for (int j = 0; j < eventTableData.Count; j++) {
			eventTableData [j].initialize();
		}
		player				= GameObject.Find("playerController");
		playerScript 		= player.GetComponent<playerController>();
		map.initialize ();	//障害物の確認をする
		mapMeshGroup=GameObject.Find ("mapMeshGroup");
		// Cells are stored row-major, i = x + y * xsize; with xsize 20, i = 45 gives x = 5, y = 2,
		// placed at world (8.0, 0, -3.2) since each cell is 1.6 units and y grows toward negative
		// z.
		for (int i = 0; i < map.xsize*map.ysize; i++) {	
			int x=i % map.xsize;
			int y=i /map.xsize;
			// -1 means no monster stands on the cell; monsters placed later record themselves
			// here.
			map.monsterXY[i]	=	-1;


			// Chip 0 is an empty cell: it gets no mesh and is set unwalkable and a pitfall further
			// down.
			if (map.mapchip[i]!=0) {

				// Chip value 31 marks ice directly, independent of what its part table entry says.
				if(map.mapchip[i]==(31)){
					map.ice[i]=true;
				}else{
					map.ice[i]=false;
				}
				// Chip ids are 1-based, so a value up to Count is a valid index after subtracting
				// one; larger ids only log an error, leaving walkable and pitfall unset in this
				// pass and the cell without a mesh.
				if(map.mapchip[i]<=mapTableData.Count){
					Vector3 chip=	mapTableData[map.mapchip[i]-1].getChip ();

					// Walkability and pitfall come only from the part entry's y and z here; event
					// cases later in this pass may override them for the same cell.
					if (chip.y == 0) {map.walkable [i] = false;} else {map.walkable [i] = true;}
					if (chip.z == 0) {map.pitfall [i] = false;} else {map.pitfall [i] = true;}

					int rt=map.rotate [i];
					// Rotation 4 means a random quarter turn; the integer Random.Range excludes 4,
					// so rt is 0 to 3 and the mesh turns 0, 90, 180 or 270 degrees.
					rt=(rt==4)?Random.Range (0, 4):rt;
					GameObject temp =Instantiate (mapchip [(int)chip.x - 1], new Vector3 (x * 1.6f, 0, y * 1.6f*-1), Quaternion.Euler(0, rt * 90, 0)) as GameObject;
					// The name mp plus the cell index lets cases 3, 4 and 49 find and destroy this
					// mesh via "mapMeshGroup/mp" + index.
					temp.name="mp"+i;
					temp.transform.parent=mapMeshGroup.transform;

				}else{
					Debug.Log ( "<color=yellow>DATA ERROR: Not found MapTable ID in this MapData</color>" );
				}

			} else {
				map.walkable [i] = false;
				map.pitfall [i] = true;
			}
			// Monsters may enter every cell by default; cases 20, 47, 78 and 79 turn this off for
			// their cells.
			map.monserWalkable [i] = true;
			if (map.events [i]>0) {
				// A random event rotation is written back to rotateEv, so every later read of this
				// cell sees the same choice.
				if(map.rotateEv [i]==4){
					map.rotateEv[i]=(byte)Random.Range (0, 4);
				}
				// checkEvent may rewrite map.events for this cell and, in cases 72 and 84, for its
				// neighbours; neighbours later in the scan are then processed with the rewritten
				// id.
				checkEvent (map.events [i], x,y, map.rotateEv[i]);

			}

			// Updates the percentage and yields one frame every twelfth of the cells. With a 40 by
			// 30 map (1200 cells) that is every 100 cells, so i = 600 shows 50%.
			if (i % ((map.xsize*map.ysize) / 12) == 0) {
				int persent=(int)( (float)i/(map.xsize*map.ysize) *100);
				GC.loadingPanel.transform.FindChild ("percent").gameObject.GetComponent <UnityEngine.UI.Text> ().text = persent.ToString()+"%";
				yield return null;
			}

		}
		// active is set only after the last cell, so no event is processed on a half-built floor.
		active =true;
		System.GC.Collect ();

		GC.startGame ();
	}
	/// <summary>
	/// For GC.dungeonStates 4 only: on the floor where the player last lost items or gold it places
	/// a lost-item marker (action 86), and it scatters the dying messages as message events (action
	/// 92) on random free cells.
	/// </summary>
	void checkBossAreaDrop(){
		Debug.Log ("BOOSCHEKC "+(GC.floorLevel+1)+" "+GM.MyData.lstFloor);
		if (GC.dungeonStates == 4) {
			// floorLevel counts from 0 here while lstFloor is compared against floorLevel + 1.
			if(GC.floorLevel+1==GM.MyData.lstFloor){
				if(GM.MyData.lostItems.Count!=0 || GM.MyData.lostGolds!=0){
					int	rxy=randomXY();
					if(rxy!=-1){
						// makeEvent appends the table and returns its 1-based id, which the cell
						// stores; if randomXY finds no free cell, no marker is placed.
						map.events[rxy]=makeEvent(new eventAction(86, new int[1]{0}, new string[1]{""}));
					}
				}
			}
			if(dyingMessage!=null&&dyingMessage.Length>0){
				// Ten random pairwise swaps mix the message order; a swap where a equals b leaves
				// the array unchanged.
				for(int i=0; i<10; i++ ){
					int		 a=Random.Range(0,dyingMessage.Length);
					int		 b=Random.Range(0,dyingMessage.Length);
					string tmp=dyingMessage[b];
					dyingMessage[b]=dyingMessage[a];
					dyingMessage[a]=tmp;
				}
				if(dyingMessage.Length>0){
					for(int i=0; i<dyingMessage.Length; i++ ){
						// Random.Range(0, 3) returns 0, 1 or 2, so style 11 is chosen one time in
						// three and style 2 otherwise; the style becomes option[0] of action 92.
						int 		Style=(Random.Range(0,3)==0)?11:2;
						// Each message gets its own cell; a message whose randomXY call returns -1
						// is not placed.
						int	rxy=randomXY();
						if(rxy!=-1){
							map.events[rxy]=makeEvent(new eventAction(92, new int[]{Style,i,0}, new string[1]{dyingMessage[i]}));
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Draws 20 random interior cells and keeps those that have a chip, no event, and a part entry
	/// with y = 1 and z = 0; it returns one kept cell at random or -1 if none passed. The same cell
	/// may be kept more than once, which raises its chance.
	/// </summary>
	public int	randomXY(){
		List<int> t=new List<int>();
		for(int i=0;i<20;i++){
			// The integer Random.Range excludes its upper bound, so x runs from 1 to xsize - 3;
			// with xsize 20 that is 1 to 17, and y is limited the same way by ysize.
			int	rxy=Random.Range(1,map.xsize-2)+(Random.Range(1,map.ysize-2)*map.xsize);
			if(map.mapchip[rxy]!=0){
				Vector3 tempChip=mapTableData [map.mapchip [rxy] - 1].getChip ();
				if(map.events[rxy]==0&&tempChip.y==1&&tempChip.z==0){t.Add(rxy);}
			}
		}

		if(t.Count==0){return -1;}

		return t[Random.Range(0,t.Count)];

	}
	/// <summary>
	/// Appends an event table holding ev, initializes it, and returns the new Count as the cell id;
	/// with 40 tables the new one sits at index 40 and the id returned is 41.
	/// </summary>
	public ushort makeEvent(eventAction ev){
		eventTableData.Add(new eventTable(eventTableData.Count-1,ev));
		eventTableData[eventTableData.Count-1].initialize();
		return (ushort)eventTableData.Count;
	}
	/*	オブジェクトをシーンから消去	*/
	public void destroyAll () {

		// Every object carrying one of these tags is destroyed, which is why spawned monsters,
		// bosses and machines are placed under parents tagged monster, boss or event.
		string[] name={"mapchips", "monster", "effects", "player","event","switch","brokable","blood","bomb","floor","raft","icebox","box","boss","bossOp"};
		for (int i = 0; i < name.Length; i++) {
			GameObject[] children = GameObject.FindGameObjectsWithTag(name[i]);
			foreach (GameObject child in children) {
				Destroy (child);
			}
		}
		// Tweens are cancelled along with the objects, including the coin drops started in the
		// gold case.
		LeanTween.cancelAll ();


		// Lists are emptied in place while arrays and single references are set to null;
		// initialize rebuilds mapchip with Array.Resize, which also starts from a null array.
		monster.Clear ();
		boxes.Clear ();
		activeEvents.Clear ();
		ballXY=null;
		mapchip=null;
		warpXY=null;
		map=null;
		bosstemp=null;
		tempSDitem=null;

		mapTableData.Clear();
		eventTableData.Clear();
		leverSwitch.Clear();
		startTimerEvent.Clear();
		dyingMessage=null;
		defeatedMonterCountTemp=null;

		System.GC.Collect();

	}
	/*	マップごとに独自の処理	*/
	public void checkEvent (int evnum, int x, int y, int rotate) {
		// Applies event evnum to cell (x, y) facing rotate quarter turns, working on the copy
		// DoINeedCopy returns so per-cell changes stay out of tables shared with other cells.
		// Several cases call it again for a chained event on the same cell; evnum 0 ends such a
		// chain.
		if (evnum != 0) {
			//映るマップをコピーして使う
			int beforeEvnum = map.events [x + y * map.xsize];
			// beforeEvnum holds the cell's id before DoINeedCopy, which may point the cell at a
			// newly appended copy; case 35 keeps that earlier id.
			eventAction monparam = DoINeedCopy (evnum, x, y);

			// Cases that set map.events to 0 consume the event during building, so the cell
			// carries no event afterwards; the others leave the id on the cell.
			switch (monparam.action) {
			case 1:
				/*キャラ配置*/
				if (GC.nowStartDungeon) {
					// On dungeon entry the start marker is removed. Config 2 holds the start id
					// last used: a different option[0] places the player here and records it,
					// while the same id restores the position stored in configs 0 and 1, passing
					// this cell's x and y as the second argument.
					GetComponent<dungeonController>().map.events [x + y * map.xsize] = 0;
					if(monparam.option[0]!=GM.MyData.getConfig(2,0)){
						playerScript.initPosition (x,y);
						GM.MyData.setConfig(2,monparam.option[0]);
					}else{
						int newX=GM.MyData.getConfig (0,x);
						int newY=GM.MyData.getConfig (1,y);
						int tempnum;
						/*	プレイヤー配置	 */
						for (tempnum = 0; GetComponent<dungeonController>().map.events [newX + checkX [tempnum] + ((newY + checkY [tempnum]) * map.xsize)] != 0 && tempnum < 8; tempnum++) {
						}

						// The loop before this tests offsets in checkX/checkY order, starting with
						// the saved cell itself, and stops at the first cell with event 0; if the
						// saved cell and (x, y+1) both hold events, (x, y-1) is tried next.
						playerScript.initPosition  (newX + checkX [tempnum], newY + checkY [tempnum]);
					}
				} else {
					// Outside a fresh dungeon entry the player simply starts on this marker.
					playerScript.initPosition (x,y);
				}
				break;

			case 2:
				//生きているモンスター
				int monIndex = monparam.option [0];
				// option[0] indexes GC.monsterLibraryData and that entry's objectID names the
				// prefab, so objectID 12 loads monsters/mon12. The empty parent tagged monster
				// carries the world position and lets destroyAll find it.
				GameObject mon = Instantiate ((GameObject)Resources.Load ("monsters/mon" + GC.monsterLibraryData [monIndex].objectID), new Vector3 (0, 0.1f, 0), Quaternion.identity)as GameObject;
				GameObject parent = new GameObject ();
				parent.name = "monster";
				parent.tag = "monster";
				mon.transform.parent = parent.transform;
				parent.transform.position = new Vector3 (x * 1.6f, 0, y * 1.6f * -1);
				monster.Add (mon.GetComponent<monsterController>());

				//モンスター配置
				monster [monster.Count - 1].initialize (GC.monsterLibraryData [monIndex], x, y, monparam.option [1], monparam.option [2],  monparam.option [3],  monparam.option [4], rotate,monparam.message[0], monparam.option[5],monster.Count-1);
				// The spawn event is consumed; the monster's list index, Count - 1, was already
				// passed to initialize.
				map.events [x + y * map.xsize] = 0;
				break;

			case 3:	case 4:
				//階段
				if (monparam.option [5] != 0) {
					// option[5] picks the look: 0 spawns nothing, 50 turns the cell into an up
					// staircase that replaces the floor mesh and forces the cell walkable and
					// solid, and any other value loads the messageObj with that number.
					if (monparam.option [5] ==50) {
						monparam.eventObj=Instantiate (Resources.Load ("event/stairsUP"), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
						GameObject touchMap=GameObject.Find ("mapMeshGroup/mp"+(x+y*map.xsize));

						if(touchMap!=null){
							Destroy(touchMap);
						}

						if(monparam.message[0]==""){
							monparam.message[0]=GM.message [9];
						}
						map.pitfall [x + y * map.xsize] = false;
						map.walkable [x + y * map.xsize] = true;
					}else{
						monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/messageObj" + monparam.option [5]), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;

						//立ち上がれない氷はcharに起こしてもらう
						if (monparam.option [5] == 5 || monparam.option [5] == 6) {
							// messageObj variants 5 and 6 block the cell; cases 44, 92 and 107
							// apply the same rule.
							map.walkable [x + y * map.xsize] = false;
						}
					}
				}
				break;

			case 5:
				//宝箱	
				monparam.xy			= x + y * map.xsize;
				// The sparkle stands upright on walkable cells and uses the sideways prefab,
				// turned with the cell, on blocked ones.
				if (map.walkable [monparam.xy]) {
					monparam.eventObj = Instantiate ((GameObject)Resources.Load ("treasure/kirakira"), new Vector3 (x * 1.6f, 0.5f, y * 1.6f * -1), Quaternion.Euler (0,0, 0)) as GameObject;
				} else {
					monparam.eventObj = Instantiate ((GameObject)Resources.Load ("treasure/kirakira_yoko"), new Vector3 (x * 1.6f, 0.5f, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				}
				monparam.active		= false;
				break;

			case 6:
				//ローカルフラグを操作する
				dungeonFlag [monparam.option [0]] = monparam.option [1];

				break;
				/*	毎ターン繰り返しの処理	*/
			case 9:	//扉			               
				// The placeholder added first is replaced by monparam itself rather than a Clone()
				// result, so changes through the list and through the table's action hit the same
				// object.
				activeEvents.Add (new eventAction ());
				activeEvents [activeEvents.Count - 1] = monparam;
				activeEvents [activeEvents.Count - 1].xy = x + y * map.xsize;
				// The option array grows by one before option[5] is written, so doors with only
				// five options still get that slot.
				System.Array.Resize (ref activeEvents [activeEvents.Count -1].option, activeEvents [activeEvents.Count -1].option.Length+1);

				// option[3] of 100 or more sets option[5] to 1 and subtracts 100 for the prefab:
				// option[3] = 103 loads door3 with option[5] = 1, while 3 loads door3 with
				// option[5] = 0.
				if(activeEvents [activeEvents.Count - 1].option[3]>=100){
					activeEvents [activeEvents.Count - 1].option[5]=1;
				}else{
					activeEvents [activeEvents.Count - 1].option[5]=0;
				}

				activeEvents [activeEvents.Count - 1].eventObj = Instantiate ((GameObject)Resources.Load ("event/door" + ((monparam.option[3]>=100) ?monparam.option [3]-100:monparam.option [3])), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				map.walkable [x + y * map.xsize] = false;
				activeEvents [activeEvents.Count - 1].active = false;
				break;

			case 10:	//ノックバック
				break;
			case 11:	//箱
				// Box types above 1 use prefab box0 and pass type 0 to initialize, but the object
				// is named boxID plus option[2].
				int boxtype = monparam.option [1];
				if (boxtype > 1)
					boxtype = 0;
				GameObject boxobj = Instantiate ((GameObject)Resources.Load ("event/box" + boxtype), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				if(monparam.option [1]>1){boxobj.name="boxID"+monparam.option [2];	}
				boxes.Add (boxobj.GetComponent<box> ());
				boxes [boxes.Count - 1].initialize (x, y, boxtype, monparam.option [2], monparam.option [3]);
				map.events [x + y * map.xsize] = 0;
				// option[0] puts a second event under the box: the cell is set to that id and
				// processed recursively. The table is then read through the current map.events
				// value, which DoINeedCopy may have changed to a copy; if its selectedAction is
				// 34, GC.actionEvent runs it immediately.
				if (monparam.option [0] != 0) {
					//箱のイベントは重複として扱う　開封時にダメージとか食らってほしい
					map.events [x + y * map.xsize] =(ushort) monparam.option [0];
					checkEvent(monparam.option [0], x, y, rotate);
					int selectedAction=eventTableData [map.events [x + y * map.xsize]-1].selectedAction;
					if(selectedAction==34){GC.actionEvent (eventTableData [map.events [x + y * map.xsize]-1].getEventNum ());}
				}
				break;

			case 12:	//いかだ
				// The raft is offset 0.02 units on x and z from the cell centre; its event is
				// removed once the raft exists.
				GameObject Raft = Instantiate ((GameObject)Resources.Load ("event/raft" + (monparam.option [1])), new Vector3 (x * 1.6f - 0.02f, 0, y * 1.6f * -1 - 0.02f), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				Raft.GetComponent<raft> ().initialize(x, y, monparam.option[0], monparam.option[2], rotate, false);
				map.events [x + y * map.xsize] = 0;
				break;

			case 13:	//ボール

				activeEvents.Add(new eventAction());
				activeEvents [activeEvents.Count - 1] = monparam;
				activeEvents [activeEvents.Count - 1].eventObj  = Instantiate ((GameObject)Resources.Load ("event/ball" + monparam.option [0]), new Vector3 (x * 1.6f, 0.9f, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				// Grid x, y and rotation travel to the ball's script packed into one Vector3
				// through SendMessage.
				activeEvents [activeEvents.Count - 1].eventObj.SendMessage("initialize",new Vector3(x,y,rotate));

				map.events [x + y * map.xsize] = 0;
				break;
			case 87:	//ボール

				activeEvents.Add(new eventAction());
				activeEvents [activeEvents.Count - 1] = monparam;
				// Same as case 13, but the prefab is ballB numbered by option[3] and the entry is
				// marked active from the start.
				activeEvents [activeEvents.Count - 1].eventObj  = Instantiate ((GameObject)Resources.Load ("event/ballB" + monparam.option [3]), new Vector3 (x * 1.6f, 0.9f, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				activeEvents [activeEvents.Count - 1].eventObj.SendMessage("initialize",new Vector3(x,y,rotate));
				activeEvents [activeEvents.Count - 1].active=true;

				map.events [x + y * map.xsize] = 0;
				break;

			case 14:	//黄色い宝箱
				// The yellow chest blocks the cell and starts inactive; option[5] picks the
				// treasure prefab.
				map.walkable [x + y * map.xsize] = false;
				monparam.active = false;
				monparam.xy	    = x + y * map.xsize;
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/treasure" + monparam.option [5]), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				break;

			case 16:
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/townportal"), new Vector3 (x * 1.6f, 0.0f, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				monparam.xy = x + y * map.xsize;
				if(monparam.message[0]==""){
					monparam.message[0]=GM.message[13];
				}
				// The portal cell is forced walkable and solid whatever the part table said, with
				// GM.message[13] as the default text.
				map.pitfall [monparam.xy] = false;
				map.walkable [monparam.xy] = true;

				break;
			case 17:
				activeEvents.Add (new eventAction ());
				// Stores monparam.Clone() rather than monparam itself, then points that entry at
				// its own cell and a fallFloor prefab chosen by option[3].
				activeEvents [activeEvents.Count - 1] =monparam.Clone();
				activeEvents [activeEvents.Count - 1].xy = x + y * map.xsize;
				activeEvents [activeEvents.Count - 1].active=false;
				activeEvents [activeEvents.Count - 1].eventObj = Instantiate ((GameObject)Resources.Load ("event/fallFloor"+monparam.option[3]), new Vector3 (x * 1.6f, 0.0f, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				// initialize_down receives the cell index in the Vector3's x; variant 5 is then
				// made unwalkable through setWalkable.
				activeEvents [activeEvents.Count - 1].eventObj.SendMessage("initialize_down",new Vector3( x+y*map.xsize,0,0) );
				if(monparam.option[3]==5){
					activeEvents [activeEvents.Count - 1].eventObj.SendMessage("setWalkable",false);
				}
				break;

			case 19:	//針トラップ
				monparam.active=false;
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/needletrap"+monparam.option[2]), new Vector3 (x * 1.6f, 0.0f, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				// The needle child receives the cell index, option[0] and option[1] packed into
				// one Vector3 as floats.
				monparam.eventObj.transform.FindChild("needle").SendMessage("initialize", new Vector3( x+y*map.xsize , monparam.option[0],monparam.option[1] ));

				break;
			case 20:	//ファイアトラップ
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/fallFloor"+monparam.option[3]), new Vector3 (x * 1.6f, 0.0f, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				// option[2] of 0 starts the trap through initialize and any other value through
				// initialize_down; the same value is then sent to StartUpDown.
				if(monparam.option[2]==0){
					monparam.eventObj.SendMessage("initialize", new Vector3( x+y*map.xsize , monparam.option[0],monparam.option[1] ));
				}else{
					monparam.eventObj.SendMessage("initialize_down", new Vector3( x+y*map.xsize , monparam.option[0],monparam.option[1] ));
				}
				if(monparam.option[3]==5){
					monparam.eventObj.SendMessage("setWalkable",false);
				}
				monparam.eventObj.SendMessage("StartUpDown",monparam.option[2] );	// false:Up->down  true:Down->up
				// Only monster movement is blocked here; walkable keeps the part table's value.
				map.monserWalkable [x + y * map.xsize] = false;

				monparam.xy = x + y * map.xsize;
				break;

			case 25:
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/deck"), new Vector3 (x * 1.6f, 0.0f, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				break;

			case 26:
				activeEvents.Add (new eventAction ());
				activeEvents [activeEvents.Count - 1] =monparam.Clone();
				activeEvents [activeEvents.Count - 1].xy = x + y * map.xsize;
				activeEvents [activeEvents.Count - 1].active=false;
				activeEvents [activeEvents.Count - 1].eventObj = Instantiate ((GameObject)Resources.Load ("event/shooter"+monparam.option[5]), new Vector3 (x * 1.6f, 0.0f, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				// The shooter object gets the activeEvents entry itself, so it works on the same
				// eventAction the list holds.
				activeEvents [activeEvents.Count - 1].eventObj.SendMessage("initialize",activeEvents [activeEvents.Count - 1] );

				map.walkable [x + y * map.xsize] = false;
			break;

			case 28:
				//generate npc and set id
				GameObject npcMon=null;
				// option[6] picks the model range: up to 100 loads NPC/npcN, 101 to 199 loads
				// players/player(N - 100), and 200 or more loads monsters/mon(N - 200); 205, for
				// example, loads monsters/mon5.
				if(monparam.option[6]<=100){
					npcMon = Instantiate ((GameObject)Resources.Load ("NPC/npc"+(monparam.option[6])), new Vector3 (0, 0.1f, 0), Quaternion.identity)as GameObject;
				}else if(monparam.option[6]>100&&monparam.option[6]<200){
					npcMon = Instantiate ((GameObject)Resources.Load ("players/player"+(monparam.option[6]-100)), new Vector3 (0, 0.1f, 0), Quaternion.identity)as GameObject;

					// The player prefab gets a monsterController added before GetComponent below
					// reads it, and its body child is turned to (270, 180, 0).
					npcMon.AddComponent(typeof(monsterController));
					npcMon.transform.FindChild("body").transform.localRotation=Quaternion.Euler(270,180,0);
				}else{
					npcMon = Instantiate ((GameObject)Resources.Load ("monsters/mon"+(monparam.option[6]-200)), new Vector3 (0, 0.1f, 0), Quaternion.identity)as GameObject;
				}

				GameObject npcGroup = new GameObject ();
				npcGroup.name = "monster";
				npcGroup.tag = "monster";
				npcMon.transform.parent = npcGroup.transform;
				npcGroup.transform.position = new Vector3 (x * 1.6f, 0, y * 1.6f * -1);
				monster.Add (npcMon.GetComponent<monsterController>());

				//モンスター配置
				monster [monster.Count - 1].initializeNPC (x, y, monster.Count - 1,  rotate , monparam.option [0],  monparam.option [1],  monparam.option [2],  monparam.option [3],  monparam.option [4],  monparam.option [5]);
				map.events [x + y * map.xsize] = 0;
				// A balloon of style option[9] is shown only when that is nonzero and local flag
				// option[7] currently equals option[8]; it lives under UI3DCanvas and is handed to
				// the NPC.
				if(monparam.option[9]!=0&&dungeonFlag[monparam.option[7]]==monparam.option[8]){
					//吹き出しを出しておく
					GameObject baloon =Instantiate ((GameObject)Resources.Load ("UIparts/baloon"+monparam.option[9]), new Vector3 (0, 0.1f, 0), Quaternion.identity)as GameObject;
					baloon.transform.parent =GameObject.Find ("UI3DCanvas").transform;
					baloon.SendMessage ("initializeNPC", npcMon);
					monster [monster.Count - 1].setBaloon (baloon);
				}
			break;
			case 29: //視線を細める
				OrthographicSize=monparam.option[1];
			break;
			case 30:	//fallfloor
				// Same pattern as case 17 but started through initialize, and monsters are
				// explicitly allowed on the cell.
				activeEvents.Add (new eventAction ());
				activeEvents [activeEvents.Count - 1] =monparam.Clone();
				activeEvents [activeEvents.Count - 1].xy = x + y * map.xsize;
				activeEvents [activeEvents.Count - 1].active=false;
				activeEvents [activeEvents.Count - 1].eventObj = Instantiate ((GameObject)Resources.Load ("event/fallFloor"+monparam.option[3]), new Vector3 (x * 1.6f, 0.0f, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				activeEvents [activeEvents.Count - 1].eventObj.SendMessage("initialize", new Vector3( x+y*map.xsize ,0,0) );
				map.monserWalkable [x + y * map.xsize] = true;
				if(monparam.option[3]==5){
					activeEvents [activeEvents.Count - 1].eventObj.SendMessage("setWalkable",false);
				}
				break;
			case 31:	//血溜まり
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/bloodarea"), new Vector3 (x * 1.6f, 0.0f, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				monparam.xy = x + y * map.xsize;
				break;

			case 33:

				// startMessage becomes an action 3 with six options and two messages; only
				// option[2] carries data, copied from the source's option[0], and the other
				// options are zero.
				startMessage.action=3;
				System.Array.Resize (ref startMessage.option, 6);
				System.Array.Resize (ref startMessage.message, 2);
				startMessage.option[0]=0;
				startMessage.option[1]=0;
				startMessage.option[2]=monparam.option[0];	//option[0]=>Message DataNo  option[1]=>色
				startMessage.option[3]=0;
				startMessage.option[4]=0;
				startMessage.option[5]=0;

				startMessage.message[0]=monparam.message[0];	//message[0]=>message  message[1]=>音
				startMessage.message[1]=monparam.message[1];
				break;

			case 34:	//Button
				// The flag named by option[0] gets its starting value option[2] while the floor is
				// built; option[5] of 99 places no visible switch.
				dungeonFlag [monparam.option [0]] = monparam.option [2];
				monparam.active = false;
				if (monparam.option [5] != 99) {
					monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/switch" + monparam.option [5]), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				}
			break;

			case 35:	//Lever
				// originalEventID keeps the id the cell held before DoINeedCopy; leverSwitch holds
				// monparam itself, and the lever object receives it through initialize.
				monparam.originalEventID=beforeEvnum;
				map.walkable [x + y * map.xsize] = false;
				dungeonFlag [monparam.option [0]] = monparam.option [2];
				monparam.active = false;
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/lever" + monparam.option [5]), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				monparam.eventObj.SendMessage("initialize",monparam);
				leverSwitch.Add(new eventAction());
				leverSwitch[leverSwitch.Count-1] =monparam;
			break;

			case 36:	//brokebleBox
				monparam.active = false;
				map.walkable [x + y * map.xsize] = false;
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/brokenwall" + monparam.option [0]), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				// The breakable wall blocks its cell and gets the cell index with option[3] and
				// option[4].
				monparam.eventObj.GetComponent<brokable>().initialize(x+y*map.xsize,monparam.option[3],monparam.option[4]);
			break;

			case 37:
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/itemBom"), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				// Pickup cases such as this one keep the event on the cell and store the cell
				// index in xy.
				monparam.xy = x + y * map.xsize;
			break;

			case 38:
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/itemArrow"), new Vector3 (x * 1.6f, -0.4f, y * 1.6f * -1), Quaternion.Euler (0, (rotate * 90)+45, 0)) as GameObject;
				monparam.xy = x + y * map.xsize;
			break;

			case 39:
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/potion"), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				monparam.xy = x + y * map.xsize;
			break;

case 24:
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/itemRedPotion"), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				monparam.xy = x + y * map.xsize;
		break;
case 88:
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/itembox"), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				monparam.xy = x + y * map.xsize;
		break;

			case 40:
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/key"), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				monparam.xy = x + y * map.xsize;
			break;
			case 41:
				map.walkable [x + y * map.xsize] = false;
				monparam.active = false;
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/doorkey"), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				monparam.xy = x + y * map.xsize;
			break;
			case 42:
				// The fallFloor variant comes from option[2] here, not option[3] as in cases 17,
				// 20 and 30, and initialize gets option[0] and option[1].
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/fallFloor"+monparam.option[2]), new Vector3 (x * 1.6f, 0.0f, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				monparam.eventObj.SendMessage("initialize", new Vector3(x+y*map.xsize,monparam.option[0],monparam.option[1]));

				monparam.xy = x + y * map.xsize;
				if(monparam.option[2]==5){
					monparam.eventObj.SendMessage("setWalkable",false);
				}
			break;
			case 43:
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/bigcoin"), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				monparam.xy = x + y * map.xsize;
			break;
			case 44:
				if(monparam.option[2]!=0){

					monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/messageObj" + monparam.option [2]), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
					if (monparam.option [2] == 5 || monparam.option [2] == 6) {
						map.walkable [x + y * map.xsize] = false;
					}
				}
			break;
			case 45:	//matrix
				// A bare GameObject tagged event gets a raftMachine initialized with options 0 to
				// 4, the cell and rotation; case 48 builds the same kind of machine with true as
				// the last argument.
				GameObject raftmachine=new GameObject ();
				raftmachine.AddComponent<raftMachine> ();
				raftmachine.tag="event";
				raftmachine.name="raftMachine";
				raftmachine.GetComponent<raftMachine>().initialize(x,y,monparam.option[0],monparam.option[1],monparam.option[2],monparam.option[3],monparam.option[4],rotate,false);
			break;
			case 46: //必ず出現する  boss
				monparam.active=true;
				Debug.Log(monparam.active);
			break;
			case 47:	//通れる判定を変更する
				// Overrides passability: option[0] sets walkable, option[1] monster walkability,
				// and pitfall is cleared; option[2], when nonzero, chains another event onto the
				// cell.
				map.walkable [x + y * map.xsize]=(monparam.option[0]==0)?false:true;
				map.pitfall [x + y * map.xsize]=false;
				map.monserWalkable [x + y * map.xsize]=(monparam.option[1]==0)?false:true;
				map.events [x + y * map.xsize]=0;
				if(monparam.option[2]!=0){
					map.events [x + y * map.xsize]=(ushort)monparam.option[2];
					checkEvent(monparam.option[2],x,y,rotate);
				}
				break;
			case 48:
				//条件階段
				activeEvents.Add (new eventAction ());
				activeEvents [activeEvents.Count - 1] =monparam.Clone();
				activeEvents [activeEvents.Count - 1].xy = x + y * map.xsize;
				activeEvents [activeEvents.Count - 1].active=false;
				activeEvents [activeEvents.Count - 1].eventObj = new GameObject ();
				activeEvents [activeEvents.Count - 1].eventObj.AddComponent<raftMachine> ();
				activeEvents [activeEvents.Count - 1].eventObj.tag="event";
				activeEvents [activeEvents.Count - 1].eventObj.name="IFraftMachine";
				activeEvents [activeEvents.Count - 1].eventObj.GetComponent<raftMachine>().initialize(x,y,monparam.option[3],monparam.option[4],monparam.option[5],0,0,rotate,true);
			break;
			case 49:
			{
				// Like option[5] = 50 in cases 3 and 4, but it also stores the cell index in xy.
				monparam.eventObj=Instantiate (Resources.Load ("event/stairsUP"), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				monparam.xy = x + y * map.xsize;
				GameObject touchMap=GameObject.Find ("mapMeshGroup/mp"+monparam.xy);

				if(touchMap!=null){
					Destroy(touchMap);
				}


				if(monparam.message[0]==""){
					monparam.message[0]=GM.message [9];
				}
				map.pitfall [monparam.xy] = false;
				map.walkable [monparam.xy] = true;
				break;
			}
			case 51://隕石
				monparam.active=false;
				// option[3] nonzero gives a tracked meteor point whose Clone() result goes to
				// activeEvents and whose last flag is false; otherwise an untracked point with
				// true is placed.
				if(monparam.option[3]!=0){
					activeEvents.Add (new eventAction ());
					activeEvents [activeEvents.Count - 1] =monparam.Clone();
					activeEvents [activeEvents.Count - 1].xy = x + y * map.xsize;
					activeEvents [activeEvents.Count - 1].active=false;
					activeEvents [activeEvents.Count - 1].eventObj = Instantiate ((GameObject)Resources.Load ("event/meteoPoint"), new Vector3 (x * 1.6f, 0.0f, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
					activeEvents [activeEvents.Count - 1].eventObj.GetComponent<meteoPoint> ().initialize (x + y * map.xsize, monparam.option [0], monparam.option [1], monparam.option [2],false);
				}else{
					monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/meteoPoint"), new Vector3 (x * 1.6f, 0.0f, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
					monparam.eventObj.GetComponent<meteoPoint> ().initialize (x + y * map.xsize, monparam.option [0], monparam.option [1], monparam.option [2],true);
				}
				
			break;
			case 52://impassable barrel
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/barrel"+monparam.option[3]), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				monparam.xy=x+y*map.xsize;
				// The barrel blocks its cell and gets monparam through initializeBarrel.
				map.walkable[monparam.xy]=false;
				monparam.eventObj.GetComponent<brokable>().initializeBarrel(x+y*map.xsize,monparam.option[0],monparam.option[1],monparam);
			break;

			case 54:	//switch bomb setparam
			break;
			case 55: //EP
				// option[0] of 1 adds a sparkle 1.6 units above the cell.
				if(monparam.option[0]==1){
					Instantiate(Resources.Load ("treasure/kirakira"),new Vector3 (x * 1.6f, 1.6f, y * 1.6f * -1), Quaternion.Euler (0,0, 0));
				}
				monparam.xy=x+y*map.xsize;
				break;
			case 56:
				// Timer events spawn nothing; the action object is queued in startTimerEvent
				// inactive, after three addOtion(0) calls.
				monparam.active=false;
				startTimerEvent.Add (new eventAction ());
				startTimerEvent [startTimerEvent.Count - 1] =monparam;
				startTimerEvent [startTimerEvent.Count - 1].addOtion(0);
				startTimerEvent [startTimerEvent.Count - 1].addOtion(0);
				startTimerEvent [startTimerEvent.Count - 1].addOtion(0);
				break;
			case 60: //入場ダメージ
				startDamage=monparam.option[0];
				break;
			case 61:
				activeEvents.Add (new eventAction ());
				// Kept only in activeEvents and marked active at once; the cell no longer holds
				// its id.
				activeEvents [activeEvents.Count - 1] =monparam;
				activeEvents [activeEvents.Count - 1].active=true;
				map.events [x + y * map.xsize] = 0;
			break;
			case 63:
			monparam.active=false;
			break;
			case 65:
			monparam.active = false;
			// option[0] of 100 places the superDimension effect at height 1.3, any other value the
			// prop obj with that number; option[1] of 0 blocks the cell and option[2] chains
			// another event.
			if (monparam.option [0] == 100) {
				Instantiate ((GameObject)Resources.Load ("effects/superDimension"), new Vector3 (x * 1.6f, 1.3f, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0));
			} else {
				Instantiate ((GameObject)Resources.Load ("event/obj" + monparam.option [0]), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0));
			}
			if (monparam.option [1] == 0) {
				map.walkable [x + y * map.xsize] = false;
			}
			map.events [x + y * map.xsize] = 0;
			if (monparam.option [2] != 0) {
				map.events [x + y * map.xsize] = (ushort)monparam.option [2];
				checkEvent (monparam.option [2], x, y, rotate);
			}
			break;
			case 68:	//change fla
				GC.changeLight(monparam.option[0],monparam.message[0],monparam.option[1],monparam.message[1],0,monparam.option[2],monparam.option[3]);
			break;
			case 70:
			switch(monparam.option[0]){
				case 0:
					//shop
				break;
				case 1:	//campaign
					// option[0] of 0 spawns nothing here; 1 picks campaign0 to campaign7 at
					// random, since the integer Random.Range excludes 8.
					monparam.eventObj = Instantiate ((GameObject)Resources.Load ("campaign/campaign"+Random.Range(0,8)), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				break;
			}
			monparam.xy=x+y*map.xsize;
			break;
			case 72:
				// Shown when option[4] is 0, or 1 in debug builds; otherwise the event is removed.
				// The first time it sets active and, for option[3] 1 or 2, copies its own id onto
				// the 4 orthogonal or all 8 neighbours and blocks them.
				if(monparam.option[4]==0 || (monparam.option[4]==1&&GM.DEBUG) ){
					map.walkable [x + y * map.xsize]=false;
					if(!monparam.active){
						monparam.active=true;
						if(monparam.option[2]!=0){
							Instantiate ((GameObject)Resources.Load ("dungeonIcon/dungeon"+monparam.option[2]), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0));
						}
						// DoINeedCopy never copies action 72, so neighbour cells reached later in
						// the scan point at this same table entry.
						switch(monparam.option[3]){
							case 1:
								map.events [x-1 + y * map.xsize]
								=map.events [x+1 + y * map.xsize]
								=map.events [x   + (y+1) * map.xsize]
								=map.events [x   + (y-1) * map.xsize]
								=(ushort)evnum;
								map.walkable [x-1 + y * map.xsize]
								=map.walkable [x+1 + y * map.xsize]
								=map.walkable [x   + (y+1) * map.xsize]
								=map.walkable [x   + (y-1) * map.xsize]
								=false;
							break;
							case 2:
								map.events [x-1 + y * map.xsize] 		
								=map.events [x+1 + y * map.xsize] 		
								=map.events [x   + (y+1) * map.xsize] 	
								=map.events [x   + (y-1) * map.xsize]
								=map.events [x-1 + (y-1) * map.xsize]	
								=map.events [x-1 + (y+1) * map.xsize]	
								=map.events [x+1 + (y+1) * map.xsize]	
								=map.events [x+1 + (y-1) * map.xsize]	
								=(ushort)evnum;
									
								map.walkable [x-1 + y * map.xsize]
								=map.walkable [x+1 + y * map.xsize]
								=map.walkable [x   + (y+1) * map.xsize]
								=map.walkable [x   + (y-1) * map.xsize]
								=map.walkable [x-1 + (y-1) * map.xsize]
								=map.walkable [x-1 + (y+1) * map.xsize]
								=map.walkable [x+1 + (y+1) * map.xsize]
								=map.walkable [x+1 + (y-1) * map.xsize]
								=false;
							break; 
						}
					}
				
				}else{
					map.events [x + y * map.xsize] = 0;
				}
			break;
			case 76:
				// Copies stored config option[0] into local flag option[1], with option[2] as the
				// second getConfig argument.
				dungeonFlag [monparam.option [1]] =GM.MyData.getConfig(monparam.option[0], monparam.option[2]);
			break;
			case 77:
				// GC.checkIFparam tests a config value against option[1] and option[2] to choose
				// option[3] or option[4] as the cell's real event, which is processed at once; a
				// chosen 0 ends there.
				if(GC.checkIFparam(GM.MyData.getConfig( monparam.option[0], monparam.option[5] ), monparam.option[1], monparam.option[2])) {
					map.events [x + y * map.xsize] =(ushort)monparam.option[3];
				}else{
					map.events [x + y * map.xsize] =(ushort)monparam.option[4];
				}
				checkEvent(map.events [x + y * map.xsize],x,y,rotate);
			break;
			case 78:
				// option[3] nonzero shows a warp prefab; option[0] and option[1] are each
				// decreased by one when this case runs, and monsters may not enter the cell.
				if(monparam.option[3]!=0){	monparam.eventObj=Instantiate (Resources.Load("event/warp"+monparam.option[3]),new Vector3(x*1.6f,0,y*1.6f*-1),Quaternion.Euler(0,rotate*90,0))as GameObject;	}
				monparam.option[0]--;
				monparam.option[1]--;
				monparam.xy=x+y*map.xsize;
				map.monserWalkable [x + y * map.xsize] = false;
			break;
			case 79:
				if(monparam.option[2]!=0){	monparam.eventObj=Instantiate (Resources.Load("event/warp"+monparam.option[2]),new Vector3(x*1.6f,0,y*1.6f*-1),Quaternion.Euler(0,rotate*90,0))as GameObject;}
				// option[0] is the warp pair id; see warpXY for how the two endpoints fill slots
				// 2n and 2n+1. xy stores the slot index here, not a cell index.
				if(warpXY [monparam.option [0] * 2].z == -1) {
					warpXY [monparam.option [0] * 2].x = x;//X
					warpXY [monparam.option [0] * 2].y = y;//Y
					warpXY [monparam.option [0] * 2].z = (monparam.option [0] * 2);	//ID
					monparam.xy=monparam.option [0] * 2;
				} else {
					warpXY [monparam.option [0] * 2].z = (monparam.option [0] * 2) + 1;
					warpXY [monparam.option [0] * 2+1].x = x;//X
					warpXY [monparam.option [0] * 2+1].y = y;//Y
					warpXY [monparam.option [0] * 2+1].z = (monparam.option [0] * 2);	//ID
					monparam.xy=monparam.option [0] * 2+1;
				}
				map.monserWalkable [x + y * map.xsize] = false;
				break;
			case 80:
				clearSetConfigID=monparam.option[0];	//クリアしたことを判定するlocalFlag
				clearSetConfigParam= monparam.option[1];	//flagに代入すいｒ値
				break;
			case 81:
				// If floor option[0] has been cleared, config option[1] is set to option[2] at
				// build time.
				if(GM.MyData.IsClearedDungeonFloor( monparam.option[0] )){
					GM.MyData.setConfig(monparam.option[1],monparam.option[2]);
				}
				break;
				case 84:	//連鎖ポータブル
					// Same behaviour as case 72 with options shifted down by one (option[3] debug
					// gate, option[1] icon, option[2] spread); DoINeedCopy copies action 84, so a
					// neighbour reached later gets its own copy.
					if(monparam.option[3]==0 || (monparam.option[3]==1&&GM.DEBUG) ){
					map.walkable [x + y * map.xsize]=false;
					if(!monparam.active){
						monparam.active=true;
						if(monparam.option[1]!=0){
							Instantiate ((GameObject)Resources.Load ("dungeonIcon/dungeon"+monparam.option[1]), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0));
						}
						switch(monparam.option[2]){
							case 1:
								map.events [x-1 + y * map.xsize]
								=map.events [x+1 + y * map.xsize]
								=map.events [x   + (y+1) * map.xsize]
								=map.events [x   + (y-1) * map.xsize]
								=(ushort)evnum;
								map.walkable [x-1 + y * map.xsize]
								=map.walkable [x+1 + y * map.xsize]
								=map.walkable [x   + (y+1) * map.xsize]
								=map.walkable [x   + (y-1) * map.xsize]
								=false;
							break;
							case 2:
								map.events [x-1 + y * map.xsize] 		
								=map.events [x+1 + y * map.xsize] 		
								=map.events [x   + (y+1) * map.xsize] 	
								=map.events [x   + (y-1) * map.xsize]
								=map.events [x-1 + (y-1) * map.xsize]	
								=map.events [x-1 + (y+1) * map.xsize]	
								=map.events [x+1 + (y+1) * map.xsize]	
								=map.events [x+1 + (y-1) * map.xsize]	
								=(ushort)evnum;
									
								map.walkable [x-1 + y * map.xsize]
								=map.walkable [x+1 + y * map.xsize]
								=map.walkable [x   + (y+1) * map.xsize]
								=map.walkable [x   + (y-1) * map.xsize]
								=map.walkable [x-1 + (y-1) * map.xsize]
								=map.walkable [x-1 + (y+1) * map.xsize]
								=map.walkable [x+1 + (y+1) * map.xsize]
								=map.walkable [x+1 + (y-1) * map.xsize]
								=false;
							break; 
						}
					}
				
				}else{
					map.events [x + y * map.xsize] = 0;
				}
			break;
			case 83:
				// Only in debug builds: the cell becomes plain walkable floor and its event is
				// removed.
				if(GM.DEBUG){
					map.walkable [x + y * map.xsize] = true;
					map.pitfall [x + y * map.xsize] = false;
					map.events [x + y * map.xsize] = 0;
				}
			break;
			case 85:
				// Ground item: option[0] picks the item prefab and option[1] is a 0-based index
				// into map.dropItem; items with rare above 3 also get a particle effect under the
				// same parent.
				monparam.eventObj = new GameObject("TreasureItem");

				GameObject itw = Instantiate ((GameObject)Resources.Load ("itemObj/item"+monparam.option[0]), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.identity);
				itw.transform.parent=monparam.eventObj.transform;

				if(map.dropItem[monparam.option[1]].rare>3){
					itw = Instantiate ((GameObject)Resources.Load ("effects/itemParticle0"), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(-90,0,0));
					itw.transform.parent=monparam.eventObj.transform;
				}
				monparam.xy=x+y*map.xsize;
			break;
			case 86:
				// One child itemObj per lost item kind is switched on, so the marker shows which
				// kinds were lost.
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("effects/deadPoint"), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.identity);
				for(int i=0;i<GM.MyData.lostItems.Count;i++){
					monparam.eventObj.transform.FindChild("itemObj"+GM.MyData.lostItems[i].kind).gameObject.SetActive (true);
				}
				monparam.xy=x+y*map.xsize;
			break;
			case 89:
				if(GM.DEBUG){
					monparam.eventObj = Instantiate ((GameObject)Resources.Load ("effects/superDimension"), new Vector3 (x * 1.6f, 1.3f, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0));
					monparam.xy=x+y*map.xsize;
				}
			break;
			case 90:
				monparam.active=false;
				monparam.xy=x+y*map.xsize;
				// Special floors, compared with floorLevel + 1; floorLevel 22 matches 23 at index
				// 1, so the book is item kind 11.
				int[] lFloor=     {17 ,23 ,31 ,37 ,47,53,59,67,79};
				int spelBox=-1;
				for( int i=0;i<lFloor.Length;i++){
					if(GC.floorLevel+1==lFloor[i]){
						spelBox=i;
					}
				}

				// The book appears only outside GC.nowDirectSD and when the player lacks that
				// kind; the action turns into 93 with the kind appended and the cell stays
				// walkable, otherwise a blocking treasure2 chest is placed.
				if((!GC.nowDirectSD) && spelBox>=0 && (!GM.MyData.checkItemKind (10+spelBox))){
					monparam.addOtion(10+spelBox);
					map.walkable [x + y * map.xsize] = true;
					monparam.action=93;
					monparam.eventObj = Instantiate ((GameObject)Resources.Load ("itemObj/item_book"), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				}else{
					map.walkable [x + y * map.xsize] = false;
					monparam.eventObj=Instantiate ((GameObject)Resources.Load ("event/treasure2"), new Vector3 (x * 1.6f, 0.0f, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
				}
			break;
			case 91:
				// Always shows the superDimension effect and forces the cell walkable and solid.
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("effects/superDimension"), new Vector3 (x * 1.6f, 1.3f, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0));
				monparam.xy=x+y*map.xsize;
				map.pitfall [monparam.xy] = false;
				map.walkable [monparam.xy] = true;
			break;

			case 92:
				// The style chosen by checkBossAreaDrop arrives here as option[0], so dying
				// messages load messageObj2 or messageObj11 and never block the cell.
				if(monparam.option[0]!=0){
					monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/messageObj" + monparam.option [0]), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
					if (monparam.option [0] == 5 || monparam.option [0] == 6) {
						map.walkable [x + y * map.xsize] = false;
					}
				}
			break;
			case 95: //spell fldkuis
				// option[0] is a 1-based drop item index; kind 21 at level 2 loads
				// itemObj/gemobj1_2.
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("itemObj/gemobj"+(map.dropItem [monparam.option [0]-1].kind-20 )+"_"+map.dropItem [monparam.option [0]-1].level), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.identity);
				monparam.xy = x + y * map.xsize;

			break;

			case 98:	//所定のアイテム
				// option[2] picks the dropitem prefab; addEventTableQuestItem passes its obj
				// argument there.
				monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/dropitem"+monparam.option[2] ), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.identity);
				monparam.xy = x + y * map.xsize;
			break;
			case 99:	//switch bomb delete
				int StartBom	=0;
				// A config test picks option[3] or option[4]; a nonzero result queues a new timer
				// event with options 10, that value and four zeros, and the bomb switch becomes
				// inactive.
				if(GC.checkIFparam(GM.MyData.getConfig( monparam.option[0], monparam.option[5] ), monparam.option[1], monparam.option[2])) {
					StartBom=monparam.option[3];
				}else{
					StartBom=monparam.option[4];
				}
				if(StartBom!=0){
					Debug.Log("CONFIG "+StartBom);
					startTimerEvent.Add (new eventAction ());
					startTimerEvent [startTimerEvent.Count - 1].addOtion(10);
					startTimerEvent [startTimerEvent.Count - 1].addOtion(StartBom);
					startTimerEvent [startTimerEvent.Count - 1].addOtion(0);
					startTimerEvent [startTimerEvent.Count - 1].addOtion(0);
					startTimerEvent [startTimerEvent.Count - 1].addOtion(0);
					startTimerEvent [startTimerEvent.Count - 1].addOtion(0);
					monparam.active=false;
				}
				break;
			case 101:	//昼と夜
				// GC.isNight picks option[1] by night and option[0] by day; 102 places a spot
				// light right away, while any other id is only written to the cell and is not
				// processed here.
				if (GC.isNight()) {
					if (monparam.option [1] == 102) {
						checkEvent (monparam.option [1], x, y, rotate);
					} else {
						map.events [x + y * map.xsize] = (ushort)monparam.option [1];
					}
				} else {
					if (monparam.option [0] == 102) {
						checkEvent (monparam.option [0], x, y, rotate);
					} else {
						map.events [x + y * map.xsize] = (ushort)monparam.option [0];
					}
				}
				break;

			case 102:	//spot Light

				// Option values are tenths of a unit: option[2] = 25 raises the light 2.5, and
				// options 3 and 4 shift it on x and z; range and intensity are whole numbers and
				// the colour defaults to white.
				if(monparam.message[0]==""){monparam.message[0]="#FFFFFF";}
				GameObject rt=new GameObject("subLight");
				rt.AddComponent<Light> ();
				rt.tag="event";
				rt.GetComponent<Light>().range=monparam.option[0];
				rt.GetComponent<Light>().intensity=monparam.option[1];
				rt.GetComponent<Light>().type=LightType.Point;
				rt.GetComponent<Light>().color=GC.hexToColor(monparam.message[0]);
				rt.transform.position=new Vector3(x*1.6f+monparam.option[3]/10f,monparam.option[2]/10f,y*1.6f*-1+ monparam.option[4]/10f);
				break;

			case 103:	//Boss

				// A nonzero GC.bossTempHp spawns the boss from prefab objectID - 100 under a
				// parent tagged boss and starts it; otherwise a town portal is placed instead.
				if(GC.bossTempHp!=0){
					bosstemp = Instantiate ((GameObject)Resources.Load ("boss/boss" + (GC.monsterLibraryData [monparam.option [0]].objectID - 100)), new Vector3 (0, 0.1f, 0), Quaternion.identity)as GameObject;
					GameObject bossobj = new GameObject ();
					bossobj.name = "boss";
					bossobj.tag = "boss";
					bosstemp.name = "bs";
					bosstemp.transform.parent = bossobj.transform;
					bossobj.transform.position = new Vector3 (x * 1.6f, 0, y * 1.6f * -1);
					//ボスの設定
					bosstemp.GetComponent<bossController>().initialize (new Vector3 (x * 1.6f, 0, y * 1.6f * -1),  new Vector2 (x, y), GC.monsterLibraryData [monparam.option [0]],  monparam.option [1]);
					bosstemp.SendMessage ("startBoss");
					map.events [x + y * map.xsize] = 0;
				}else{
					setTownPortal(x,y);
				}
				break;
			case 105://checkConfig And Game out
				// Compares the kill count for monster option[0] with option[1]; reaching it chains
				// option[2], else option[3], and a zero choice leaves the cell as it is.
				if(GM.MyData.defeatedMonterCount[monparam.option[0]]>=monparam.option[1]){

					if(monparam.option[2]!=0){
						map.events [x + y * map.xsize] =(ushort) monparam.option[2];
						checkEvent(map.events [x + y * map.xsize],x ,y,rotate);
					}
				}else{

					if(monparam.option[3]!=0){
						map.events [x + y * map.xsize] =(ushort) monparam.option[3];
						checkEvent(map.events [x + y * map.xsize],x ,y,rotate);
					}
				}
				break;
			case 106://check local fld
				// Only in debug builds is the cell's event replaced by option[0] and processed.
				if(GM.DEBUG){
					map.events [x + y * map.xsize] =(ushort) monparam.option[0];
					checkEvent(map.events [x + y * map.xsize],x ,y,rotate);
				}
				break;
			case 107:
					// Like case 44 but the messageObj variant comes from option[3].
					if (monparam.option [3] != 0) {
						monparam.eventObj = Instantiate ((GameObject)Resources.Load ("event/messageObj" + monparam.option [3]), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler (0, rotate * 90, 0)) as GameObject;
						if (monparam.option [3] == 5 || monparam.option [3] == 6) {
							map.walkable [x + y * map.xsize] = false;
						}
					}
			break;
			case 96:	//gold
			case 999:	//gold
				monparam.eventObj=new GameObject () ;
				float fixedScale=Random.Range (1.2f,1.8f);
				// Coin count is option[0] capped at 15 (40 gives 15, 7 gives 7); all share one
				// random scale between 1.2 and 1.8 and fall from between 2.0 and 2.8 to the floor
				// in 0.15 seconds.
				for(int i=0,g_max=(monparam.option[0]>15)?15:monparam.option[0];i<g_max;i++){
					GameObject cn=Instantiate(Resources.Load ("event/gold"),new Vector3(x*1.6f+Random.Range (-0.7f,0.7f),Random.Range (2.8f,2.0f),y*1.6f*-1+Random.Range (-0.7f,0.7f)),Quaternion.Euler(0,Random.Range (0,4)*90,0))as GameObject;
					cn.transform.localScale=new Vector3(fixedScale,fixedScale,fixedScale);
					cn.transform.parent=monparam.eventObj.transform;
					LeanTween.moveY (cn, 0f, 0.15f).setEase (LeanTweenType.easeOutQuad);
				}
				monparam.xy=x+y*map.xsize;
				break;
			}
		}
	}

	/// <summary>
	/// A town portal prefab is placed on the cell, which then holds event id 15, that is
	/// eventTableData[14].
	/// </summary>
	private void setTownPortal(int x, int y){

		Instantiate ((GameObject)Resources.Load ("event/townportal"), new Vector3 (x * 1.6f, 0, y * 1.6f * -1), Quaternion.identity);
		map.events [x + (y) * map.xsize] = 15;
	}

	/// <summary>
	/// The first cell to use a table marks it as existing and gets the table's own action. Later
	/// cells, except for action 72, get a new table with every action's action, random, option and
	/// message values copied into fresh arrays; the cell is pointed at it and its first action is
	/// returned. A table used by three cells thus leaves the first on the original and gives the
	/// other two their own tables.
	/// </summary>
	eventAction DoINeedCopy (int evnum, int x, int y) {
		eventAction returnEvent = eventTableData [evnum - 1].getEventNum ();
		if (eventTableData [evnum - 1].exist) {
			if (returnEvent.action != 72) {	//move not need a copy
				eventTableData.Add (new eventTable ());
				// Option and message arrays are copied element by element into new arrays, so
				// later per-cell edits such as the door's option resize or the warp's decrement do
				// not reach the original.
				for (int i = 0; i < eventTableData [evnum - 1].eventActions.Count; i++) {
					eventTableData [eventTableData.Count - 1].eventActions.Add (new eventAction ());
					eventTableData [eventTableData.Count - 1].eventActions [i].action = eventTableData [evnum - 1].eventActions [i].action;
					eventTableData [eventTableData.Count - 1].eventActions [i].random = eventTableData [evnum - 1].eventActions [i].random;
					if (eventTableData [evnum - 1].eventActions [i].option != null) {
						System.Array.Resize (ref eventTableData [eventTableData.Count - 1].eventActions [i].option, eventTableData [evnum - 1].eventActions [i].option.Length);
						eventTableData [evnum - 1].eventActions [i].option.CopyTo (eventTableData [eventTableData.Count - 1].eventActions [i].option, 0);
					}
					if (eventTableData [evnum - 1].eventActions [i].message != null) {
						System.Array.Resize (ref eventTableData [eventTableData.Count - 1].eventActions [i].message, eventTableData [evnum - 1].eventActions [i].message.Length);
						eventTableData [evnum - 1].eventActions [i].message.CopyTo (eventTableData [eventTableData.Count - 1].eventActions [i].message, 0);
					}
				}
				map.events [x + y * map.xsize] = (ushort)eventTableData.Count;
				return eventTableData [eventTableData.Count - 1].getEventNum ();
			}
		} else {
			eventTableData [evnum - 1].exist = true;
		}
		return returnEvent;
	}
/// <summary>
/// Places a single-action event at cell index xy during play or building: appends the table, stores
/// its 1-based id on the cell and processes it with rotation 0. With 60 tables the new id is 61,
/// and with xsize 20, xy = 45 gives x = 5, y = 2.
/// </summary>
public void addEventTable(int action,int xy,int option1){
	// Gold drops (action 999) are not placed when GC.dungeonStates is 3.
	if (GC.dungeonStates == 3 && action==999) {
		return;
	}
	eventTableData.Add (new eventTable (eventTableData.Count - 1,new eventAction(action,new int[]{option1},new string[]{""} ) ));
	eventTableData [eventTableData.Count - 1].eventActions [0].xy =xy;

	map.events [xy] =(ushort) eventTableData.Count;
	checkEvent(eventTableData.Count, xy % map.xsize, xy / map.xsize, 0);
}
	/// <summary>
	/// Adds a random weapon drop for the current floor and places it as action 85 with the item's
	/// kind and its 0-based index in map.dropItem, matching how case 85 reads option[1].
	/// </summary>
	public void addEventTableWeapon(int xy){

		map.dropItem.Add (new item (GC.floorLevel,50,Random.Range(0,4)));
		eventTableData.Add (new eventTable (eventTableData.Count - 1,new eventAction(85,new int[]{map.dropItem[map.dropItem.Count-1].kind,map.dropItem.Count-1},new string[]{""} ) ));
		eventTableData [eventTableData.Count - 1].eventActions [0].xy =xy;

		map.events [xy] =(ushort) eventTableData.Count;
		checkEvent(eventTableData.Count, xy % map.xsize, xy / map.xsize, 0);
	}
public void addEventTableJem(int xy){
List<int> l=new List <int>();
		// The gem level pool grows with the floor: 0 for floors 0 to 99, plus 1 above 30, 2 above
		// 60 and 3 above 85; floorLevel 45 gives {0, 1}.
		if (GC.floorLevel>=0&&GC.floorLevel<100) {
			l.Add(0);
		}
		if (GC.floorLevel>30&&GC.floorLevel<100) {
			l.Add(1);
		}
		if (GC.floorLevel>60&&GC.floorLevel<100) {
			l.Add(2);
		}
		if (GC.floorLevel>85&&GC.floorLevel<100) {
			l.Add(3);
		}


		// Gem kind is 20, 21 or 22, since the integer Random.Range excludes 23.
		map.dropItem.Add (new item (Random.Range(20, 23),l[Random.Range (0,l.Count)] ));
		// The index stored is Count after the Add, a 1-based position, which case 95 turns back
		// with option[0] - 1.
		eventTableData.Add (new eventTable (eventTableData.Count - 1,new eventAction(95,new int[]{map.dropItem.Count},new string[]{""} ) ));
		eventTableData [eventTableData.Count - 1].eventActions [0].xy =xy;

		map.events [xy] =(ushort) eventTableData.Count;
		checkEvent(eventTableData.Count, xy % map.xsize, xy / map.xsize, 0);
	}

	/// <summary>
	/// Adds a quest item drop and places action 98 with its 1-based drop index, itemNum and obj,
	/// where obj picks the dropitem prefab.
	/// </summary>
	public void addEventTableQuestItem(int xy,int itemid,int rarerate,int itemNum,int obj){

		map.dropItem.Add (new item (itemid,itemNum,rarerate,true));
		eventTableData.Add (new eventTable (eventTableData.Count - 1,new eventAction(98,new int[]{map.dropItem.Count,itemNum,obj},new string[]{""} ) ));
		eventTableData [eventTableData.Count - 1].eventActions [0].xy =xy;

		map.events [xy] =(ushort) eventTableData.Count;
		checkEvent(eventTableData.Count, xy % map.xsize, xy / map.xsize, 0);
	}

	public void addEventTableMagicItem(int xy,int magic){

		eventTableData.Add (new eventTable (eventTableData.Count - 1,new eventAction(93,new int[]{0,magic+10},new string[]{""} ) ));
		eventTableData [eventTableData.Count - 1].eventActions [0].xy =xy;

		// checkEvent has no case for action 93, so the book object is created here; case 90 does
		// the same when it turns a chest into action 93.
		eventTableData [eventTableData.Count - 1].eventActions [0].eventObj = Instantiate ((GameObject)Resources.Load ("itemObj/item_book"), new Vector3 ((xy % map.xsize) * 1.6f, 0,  (xy / map.xsize) * 1.6f * -1), Quaternion.Euler (0, 0, 0)) as GameObject;

		map.events [xy] =(ushort) eventTableData.Count;
		checkEvent(eventTableData.Count, xy % map.xsize, xy / map.xsize, 0);
	}
}
