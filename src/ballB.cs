/*
 * A rolling ball that is started through go and shatters when it stops. It marks its tile
 * non-walkable and steps one tile per 0.18 s tween in its direction while checkMap allows, with
 * endMove calling checkNext again. A ball that was rolling and meets a blocked tile frees its
 * tile, plays a sound, spawns a collapse effect and removes itself. A ball blocked from rest does
 * nothing. Pit tiles make it sink instead, and its trigger hits players and monsters for 100.
 */
using UnityEngine;

public class ballB : MonoBehaviour {
	
	//GameControllerの参照
	private gameController GC;
	
	// 移動方向 0=南 1=西 2=北　3=東
	private int direction;
	//ダメージ 未使用
	private int damage;
	//動いてるかフラグ
	private bool active;
	//玉ころがしアニメ
	private Animator rollAnime;
	//動く施行類
	private Vector3 moveDiff; 
	//玉の場所保管
	public int x, y;
	//転がす先の玉の座標
	private int tox, toy;
	//玉が主人公に当たった事に関する計測
	private float countMov;
	//転がした結果特殊事項がおきるかどうかチェック用
	private bool pitfall;
	//破壊サれた玉フラグ
	private bool destroyed;
	//あざいゆか専用のフラグ
	private bool asaiYuka;
	
	void Start(){}
	
	/// <summary>
	/// 生成時処理
	/// </summary>
	public void initialize (Vector3 param) {
		
		//本当はStartに書きたいが生成タイミング的に怪しいので…
		GC = GameObject.Find("gameController").GetComponent<gameController>();
		
		destroyed = false;
		x = (int)param.x;
		y = (int)param.y;
		direction = (int)param.z;
		
		active = false;
		pitfall = false;
		asaiYuka = false;
		
		rollAnime = transform.FindChild("ballobj").GetComponent<Animator>();
		
		// Index is x + y*xsize, so x=4, y=1 with xsize 8 gives 12.
		GC.newdungeon.map.walkable [x+y*GC.newdungeon.map.xsize] = false;
	}
	
	void Update () {
		
	}
	
	//玉ころがし動作処理
	void checkNext(){
		//主人公が踏んだときの処理
		if(!destroyed && !active){
			// checkMap set this when the ball entered one of the listed event tiles, so the ball
			// stops and sinks there.
			if(asaiYuka){
				makeRoad();
			}else{
				if (GC.newdungeon.map.pitfall [x + y * GC.newdungeon.map.xsize]) {
					makeRoad ();
					
				} else {
					//転がる判定をする場所
					bool canMove = false;
					//ベクトルに沿って次の座標を決定するよー
					switch (direction) {
					// Cases 0 to 3 step +y, -x, -y, +x, and one +y step moves -1.6 along world z.
					// Unknown values leave canMove false.
					case 0:
						canMove = checkMap(x , y+1);
						tox = 0;
						toy = 1;
						moveDiff = new Vector3(0f,0f,-1.6f);
						break;
					case 1:
						canMove = checkMap(x-1 , y);
						tox = -1;
						toy = 0;
						moveDiff = new Vector3(-1.6f,0f,0f);
						break;
					case 2:
						canMove = checkMap(x , y-1);
						tox = 0;
						toy = -1;
						moveDiff = new Vector3(0f,0f,1.6f);
						break;
					case 3:
						canMove = checkMap(x+1 , y);
						tox = 1;
						toy = 0;
						moveDiff = new Vector3(1.6f,0f,0f);
						break;
					default:
						break;
					}
					//checkmapの結果動けたら実際に動かすよー
					if (canMove) {
						rollAnime.SetBool ("roll", true);
						
						//植える。
						GC.newdungeon.map.walkable [x + y * GC.newdungeon.map.xsize] = true;
						
						//座標変更
						x += tox;
						// The walkable marks move before the tween starts, so others see the new
						// tile as taken at once.
						y += toy;
						
						//掘る。
						GC.newdungeon.map.walkable [x + y * GC.newdungeon.map.xsize] = false;
						
						//実際に動かしに行く
						LeanTween.move (gameObject, transform.position + moveDiff, 0.18f).setOnComplete (endMove);
						// Blocks further checkNext calls until endMove clears it.
						active = true;
						countMov = 0f;
					} else if (rollAnime.GetBool ("roll")) {
						GC.shakeCamera (new Vector3 (0.3f, 0.3f, 0.3f), transform.position, 15);
						// Frees the tile before the object is destroyed, so the tile does not stay
						// blocked.
						GC.newdungeon.map.walkable [x + y * GC.newdungeon.map.xsize] = true;
						Destroy_bom();
					}
				}
			}
		}
	}
	
	//玉ころがしの動作終わり
	void endMove(){
		active = false;
		// While paused the ball stays where it is until go is called again.
		if(!GC.pause){
			checkNext();
		}
	}
	
	//玉の動けるかどうかチェックメソッド
	bool checkMap (int x, int y) {
		// x and y shadow the fields and name the target tile. Returns true for an in-bounds
		// walkable tile or any in-bounds pit.
		bool returntf = false;
		//あるかどうかが前提
		if (x>=0 && x<GC.newdungeon.map.xsize && y>=0 && y<GC.newdungeon.map.ysize){
			//壁に当たってないかどうか
			if(GC.newdungeon.map.walkable [x + y*GC.newdungeon.map.xsize]){
				returntf = true;
			}
			//落とし穴があるかどうか
			if (GC.newdungeon.map.pitfall [x + y * GC.newdungeon.map.xsize]) {
				if (GC.newdungeon.map.events [x + y * GC.newdungeon.map.xsize] == 0) {
					pitfall = true;
				} else {
				switch(GC.newdungeon.eventTableData[GC.newdungeon.map.events[x + y * GC.newdungeon.map.xsize]-1].getEventNum().action){
					//あざいゆか 悪の花 マグマ だきのからだ は底が抜けないようにする場所
				case 17:
				case 20:
				case 30:
				case 42:

					Debug.Log("a" + x + " " + y);
					// Appends the target index to ballXY, growing the array by one.
					System.Array.Resize (ref GC.newdungeon.ballXY,GC.newdungeon.ballXY.Length + 1);
					GC.newdungeon.ballXY[GC.newdungeon.ballXY.Length-1] = x + y * GC.newdungeon.map.xsize;
					
					asaiYuka = true;
					break;
					
				case 25:
					
					asaiYuka = true;
					break;
				default:
					pitfall = true;
					break;
				}
				}
				returntf = true;
			}
		}
		return returntf;
	}
	
	//ぶつかったときの判定
	void OnTriggerEnter(Collider other) {
		//モンスターに当たった場合（動きの判定用）
		if (other.gameObject.CompareTag ("monster")) {
			other.SendMessage ("attackedFromPlayer",100);
		} else if (other.gameObject.CompareTag ("Player")) {
			other.SendMessage ("attackedFromMonster",100);
		}
	}

	/// <summary>
	/// Public entry point for starting the roll. It does nothing while the ball is moving or
	/// destroyed.
	/// </summary>
	public void go(){
		checkNext();
	}
	
	//ごろごろ破壊処理
	void makeRoad(){
		// Sinks to y -0.79, clears the pit and frees the tile, then disables the collider so the
		// ball stops hitting things.
		iTween.MoveTo (gameObject, iTween.Hash ("y", -0.79f, "easeType","easeInQuad", "time", 0.3f));
		active = false;
		//え＝おっことす！
		GC.newdungeon.map.pitfall [x + y * GC.newdungeon.map.xsize] = false;
		GC.newdungeon.map.walkable [x + y * GC.newdungeon.map.xsize] = true;
		//アニメーションの停止（もう行かないのに無駄やけど）
		rollAnime.SetBool ("roll", false);
		//コライダーの無効化
		GetComponent<Collider>().enabled = false;
		//破壊されたので行き先削除
		destroyed = true;
	}
	
	//ごろごろ破壊処理
	void Destroy(){
		// This is not Object.Destroy: this overload sinks the ball to y -5 and removes the child
		// after 1.5 s.
		iTween.MoveTo (gameObject, iTween.Hash("y", -5f,"easeType","easeInQuad","time", 0.9f));
		//玉の子供のオブジェクトの削除
		Destroy(transform.FindChild ("ballobj").gameObject,1.5f);
		active = false;
		//破壊されたので行き先削除
		destroyed = true;
	}
	
	void Destroy_bom() {
	    GC.playSE(14);
		// Spawns the effect at the ball, tilted -90 on x and removed after 2 s.
		GameObject objw = (GameObject)Instantiate(Resources.Load("effects/stoneCollapse0"), transform.position + new Vector3(0f,0f,0f), Quaternion.identity);
	    objw.transform.eulerAngles = new Vector3(-90f, 0f, 0f);
		Destroy (objw, 2f);
		active = false;
		//破壊されたので行き先削除
		destroyed = true;		

      // Unity destroys the object after the current frame, so the flags set above still cover
      // calls made before then.
      Destroy(this.gameObject);
	}
}
