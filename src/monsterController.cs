/*
 * Runs one grid-based dungeon monster or NPC. An initializer registers it in the shared map
 * occupancy array. Update then runs a timer-driven AI tick that either flees, starts a melee or
 * ranged attack, or moves by its movement pattern. Damage handling lowers hp and leads through
 * dead to drops, events and deactivation. Map arrays (walkable, monsterXY, events, pitfall,
 * dungeonFlag) are shared with gameController, and player position is read from playerController.
 * Moves and attacks set nowAction, which blocks further ticks until moveFinish or endAttack clears
 * it. initialize or initializeNPC must run before Update, because setObjectPool is what finds GC
 * and player.
 */
using UnityEngine;
using System.Collections;

public class monsterController : MonoBehaviour {
	public monsterLibrary monsterLib;
	public float Height;	
	public int id;
	public int rotate;
	public int hp;
	public int x;
	public int y;
	/// <summary>
	/// Facing and step code: 0 is y+1, 1 is x-1, 2 is y-1, 3 is x+1. The model's Y rotation is
	/// direction*90 degrees.
	/// </summary>
	public int direction;

	private int diffX;
	private int diffY;
	public bool rotationCharactor;
	
	public float libOffsetY;
	private int dropitem;
	private int itemnum;
	
	private Animator animatorBody;
	private Animator animatorArm;
	private float timer;
	private float nextInterval;
	/// <summary>
	/// nowxy and lastxy are flattened map indices (x + y*xsize) of the current and previous tile.
	/// They drive the tile enter and leave event handling.
	/// </summary>
	private int nowxy;
	private int lastxy;
	private int attackPointX = 0;
	private int attackPointY = 0;
	/// <summary>
	/// True while a move tween or an attack coroutine is in progress. Update skips AI ticks while
	/// it is set.
	/// </summary>
	private bool nowAction = false;
	
	private GameObject rangeObj;
	
	private playerController player;
	private gameController GC;
	
	public GameObject bloodParticle;
	private GameObject bloodAttackedParticle;
	public GameObject parentObj;
	public int defeatedDungeonFlag;
	public int defeatedEvents;
	private AnimatorStateInfo animInfo;
	
	
	private bool ImFlying;
	
	private GameObject UI3DCanvas;
	
	public bool vanishing = false;
	
	/// <summary>
	/// -1 when not fleeing. Otherwise it holds the direction faced before fleeing began, which is
	/// restored once the player leaves the safe range.
	/// </summary>
	private int runFromPlayer = -1;
	/// <summary>
	/// checkDropXY walks these in order for dropX.Length entries, pairing each dropX with the dropY
	/// at the same index. The first pair is (0,0), so the monster's own tile is tried first.
	/// </summary>
	private static int[] dropX = new int[]{0,0,0,-1,1,-1,1 ,-1,1 ,0,0,-2,2,-1,1,-1,1,-2,-2,2,2,-2,2,-2,2};
	private static int[] dropY = new int[]{0,-1,1,0,1,0,-1,-1,1 ,1,-2,2 ,0,0,-2,-2,2,2,-1,1,1,1,2,-2,2,2};

	/// <summary>
	/// When true, a fleeing monster does not take ranged shots (see IsPlayrInRange). initialize
	/// changes it only for some objectIDs.
	/// </summary>
	private bool priority_run = true;
	private int goldMin;
	private int goldMax;
	private int goldRate;

	private GameObject exclametion;

	/// <summary>
	/// While true, Update does nothing. CheckHibernation with the matching id clears it, as do
	/// lateRessurectEnd and any hit in attackedFromPlayer.
	/// </summary>
	private bool Hibernation = false;
	private int HibernationID;

	/// <summary>
	/// Four points for the hop tween in moveGo. Points 1 and 2 are the same raised midpoint.
	/// </summary>
	private Vector3[] path = new Vector3[4];
	
	private Color originalColor;

	private int MyArryaID;
	private bool NPC;
	private int searchDistance;
	private GameObject CritRes;
	private bool ressurectMon;
	private eventAction ea;
	private GameObject baloon;

	/// <summary>
	/// World units per tile. Tile (x,y) maps to world (x*1.6, 0, -y*1.6), so tile (2,3) sits at
	/// (3.2, 0, -4.8).
	/// </summary>
	private const float dscale = 1.6f;
	
	/// <summary>
	/// Loads effect prefabs and creates this monster's own blood decal, parked off-map until dead
	/// shows it. The decal gets a random texture column (0–5 times 0.0625) and a random multiple of
	/// 90 degrees. GC and player are found here, so both initializers call this first.
	/// </summary>
	private void setObjectPool(){
 
		CritRes = (GameObject)Resources.Load ("effects/criticalEffect");

		GameObject bloodResource = (GameObject)Resources.Load ("effects/plane");
		bloodobj = Instantiate (bloodResource,new Vector3(-100,0,100), Quaternion.identity) as GameObject;
		bloodobj.GetComponent<Renderer>().material.SetTextureOffset("_MainTex",new Vector2(Random.Range(0,6) * 0.0625f,0));
		bloodobj.transform.Rotate(new Vector3(0,Random.Range(0,11) * 90 ,0));
		originalColor = new Color(1,1,1);

		bloodParticle = (GameObject)Resources.Load ("effects/blood");
		bloodAttackedParticle = (GameObject)Resources.Load ("effects/bloodAttacked");
		
		GC = GameObject.Find ("gameController").GetComponent<gameController> ();
		
		player = GameObject.Find ("playerController").GetComponent<playerController> ();
	}

	/// <summary>
	/// Resurrection reveal: waits one second, shows the body, then tweens the flattened scale back
	/// to 1. lateRessurectEnd runs when the tween completes and lets Update act.
	/// </summary>
	public IEnumerator lateRessurect(){
		yield return new WaitForSeconds(1f);
		// ゲームオブジェクを表示(実際は見た目表示にhide, show)
		transform.FindChild("body").gameObject.SetActive(true);
		// 一秒かけて拡大
		LeanTween.scale( gameObject, new Vector3(1,1,1), 1 ).setEase(LeanTweenType.easeInCubic).setOnComplete(lateRessurectEnd);
	}

	private void lateRessurectEnd(){
		// 拡大終了
		Hibernation = false;
	}
	
	/// <summary>
	/// HibernationID selects the start mode. Positive means asleep until CheckHibernation receives
	/// the same id. Negative means a delayed resurrection animation. Zero means active at once.
	/// </summary>
	public void initialize(monsterLibrary ml,int x,int y,int defeatedDungeonFlag,int defeatedEvents,int dropitem,int itemnum,int rotate,string goldsString,int HibernationID,int MyArryaID){
		this.HibernationID = HibernationID;
		setObjectPool ();
		if(HibernationID >0){
			Hibernation = true;
		}
		else{
			Hibernation = false;
			if(HibernationID <0){
				GC.playSE(58);

				// ゲームオブジェクを表示(実際は見た目非表示にhide）
				transform.FindChild("body").gameObject.SetActive(false);

				// The ground effect is placed at this tile's world position using the same dscale
				// mapping as movement.
				Instantiate((GameObject)Resources.Load ("effects/bokoboko"),new Vector3(x*dscale,0,y*dscale*-1),Quaternion.identity);

				// 原寸サイズの0.8倍（倍を掛けるとだめだった
				transform.localScale = new Vector3(0.8f ,0 ,0.8f );

				// コルーチンキック
				StartCoroutine(lateRessurect());

				//　地面の色をへんにゃらリズムしているモンスターである印
				ressurectMon = true;

				//　ランダムで消える＝蘇る時間
				Hibernation = true;

			}
		}
		NPC = false;
		attackPointX = attackPointY = 0;
		runFromPlayer = -1;
		vanishing = false;
		UI3DCanvas = GameObject.Find ("UI3DCanvas");
		monsterLib = ml;
		// goldsString holds "min,max,rate". For example "10,20,50" gives 10–20 gold with a 50
		// percent chance in dead. An empty string falls back to the library values.
		if(goldsString!=string.Empty){
			string[] golds = goldsString.Split(',');
			goldMin = int.Parse(golds[0]);
			goldMax = int.Parse(golds[1]);
			goldRate = int.Parse(golds[2]);
		}
		else{
			goldMin = monsterLib.minGold;
			goldMax = monsterLib.maxGold;
			goldRate = monsterLib.goldRand;
		}
		// Library hp is scaled by the dungeon rank and truncated. For example, maxhp 40 at erank
		// 1.5 gives 60.
		hp = (int)(monsterLib.maxhp * GC.erank);
		this.x = x;
		this.y = y;
		lastxy = 0;
		diffX = diffY = 0;

		// moveMethod 1 or 2 counts as flying. Flying monsters skip tile events and pitfall death,
		// and they take 1.5x arrow damage.
		if(monsterLib.moveMethod ==1 ||monsterLib.moveMethod == 2){
			ImFlying = true;
		}
		else{
			ImFlying = false;
		}
		
		this.rotate = rotate;
		this.dropitem = dropitem;
		this.itemnum = itemnum;
		this.defeatedDungeonFlag = defeatedDungeonFlag;
		this.defeatedEvents = defeatedEvents;
		nowAction = false;
		parentObj = transform.root.gameObject;
		this.MyArryaID = MyArryaID;
		
		// Marks this tile as occupied by this monster's array id. checkAndMove and
		// checkWizardPosition treat any value other than -1 as blocked.
		GC.newdungeon.map.monsterXY [(x+y*GC.newdungeon.map.xsize)] = MyArryaID;
		
		// With the player's invisibility equipment, monsters whose search range is over 3 get 0,
		// which makes sightCheck always return false.
		if(player.equipInvisible==true && monsterLib.searchDistance >3){
			searchDistance = 0;
		}
		else{
		searchDistance =monsterLib.searchDistance;}
		
		animatorBody = transform.FindChild ("body").GetComponent<Animator> ();
		if (transform.FindChild ("body/arm")) {
			animatorArm = transform.FindChild ("body/arm").GetComponent<Animator> ();
		}
		timer = 0;
		// A random first delay in [0, interval) staggers monsters created at the same moment.
		nextInterval = Random.Range (0, monsterLib.interval);
		bloodAtk=false;
		normalAtk = true;
			// startDirection turns almost instantly, so the monster appears already facing rotate
			// instead of visibly turning.
			startDirection (rotate);
		// Preloads the prefab that the attack coroutines spawn for this objectID and sets the
		// flee-versus-shoot priority. IDs 14 and 12 hit through bloodAttackedFromMonster only, and
		// 32 uses both damage calls.
		switch (monsterLib.objectID) {
		case 3:
			rangeObj = (GameObject)Resources.Load ("effects/ripple");
			break;
		case 5:
			rangeObj = (GameObject)Resources.Load ("effects/arrow");
			priority_run = false;
			break;
		case 24:
			rangeObj = (GameObject)Resources.Load ("effects/arrow");
			priority_run = true;
			break;
		case 34:
			rangeObj = (GameObject)Resources.Load ("effects/stoneball");
			priority_run = false;
			break;
		case 8:
			rangeObj = (GameObject)Resources.Load ("magic/firemagic");
				priority_run = true;
			break;
		case 22:
			rangeObj = (GameObject)Resources.Load ("magic/icemagic");
				priority_run = false;
			break;
		case 37:
			rangeObj = (GameObject)Resources.Load ("effects/bullet");
				priority_run = true;
			break;
		case 2:
			rangeObj = (GameObject)Resources.Load ("effects/smokeEffect");
			break;
		case 15:
			rangeObj = (GameObject)Resources.Load ("effects/fireEffect");
			break;
		case 14:
			bloodAtk = true;
			normalAtk = false;
			break;
		case 12:
			bloodAtk = true;
			normalAtk = false;
			break;
		case 32:
			bloodAtk = true;
			normalAtk = true;
			break;
					
		}
		// movetype 6 starts fully transparent with vanishing set. sightCheck later calls
		// wizardAppear to bring it in.
		if (monsterLib.movetype == 6) {
			transform.FindChild ("body").gameObject.GetComponent<Renderer>().material.color = new Color(1,1,1,0);
			iTween.ColorTo (transform.FindChild ("body").gameObject, new Color(1,1,1,0), 0.1f);
			vanishing = true;
		}
	}
	
	/// <summary>
	/// Builds a harmless library in code: no attack method, zero search and safe distance,
	/// attackRange 0. op0 becomes the movement pattern, and op1–op5 become options of an action-8
	/// event that checkNPCevents fires when the player strikes it.
	/// </summary>
	public void initializeNPC(int x,int y,int MyArryaID,int rotate,int op0,int op1,int op2,int op3,int op4,int op5){
		
		setObjectPool ();
		monsterLib = new monsterLibrary ();
		monsterLib.blood = 100;
		monsterLib.moveMethod = 0;
		monsterLib.moveanime = 1;
		monsterLib.movetype = op0;

		monsterLib.attackmethod = 0;
		monsterLib.searchDistance = 0;
		searchDistance = 0;

		monsterLib.turnWhenAttaked = true;
		monsterLib.interval = 2.0f;
		monsterLib.moveSpeed = 0.6f;
		monsterLib.attackRange = 0;
		monsterLib.safeDistance = 0;
		hp = monsterLib.maxhp = 100;

		ea = new eventAction ();
		ea.action = 8;
		ea.addOtion (op1);
		ea.addOtion (op2);
		ea.addOtion (op3);
		ea.addOtion (op4);
		ea.addOtion (op5);

		NPC = true;
		
		this.x = x; this.y = y;		
		lastxy = 0;
		diffX = diffY = 0;
		ImFlying = false;
		Hibernation = false;
		runFromPlayer = -1;
		vanishing = false;

		this.rotate = rotate;	
		dropitem = dropitem;	
		itemnum = itemnum;		
		defeatedDungeonFlag = defeatedDungeonFlag;
		defeatedEvents = defeatedEvents;
		nowAction = false;
		parentObj = transform.root.gameObject;
		
		timer = 0;
		nextInterval = Random.Range (0, monsterLib.interval);
		this.MyArryaID = MyArryaID;
		GC.newdungeon.map.monsterXY [(x+y*GC.newdungeon.map.xsize)] = MyArryaID;
		// Unlike initialize, this uses the 0.3-second turn tween rather than the instant
		// startDirection.
		changeDirection (rotate);
	}
	public void setBaloon(GameObject baloon){
		this.baloon = baloon;
	}
	/// <summary>
	/// Fires the NPC's own event through GC and removes the speech balloon given by setBaloon, if
	/// any.
	/// </summary>
	private void checkNPCevents(){
		GC.actionEvent (ea);
		if (baloon != null) {
						
			Destroy (baloon);
		}
	}
	
	/// <summary>
	/// Wakes only a sleeping monster whose HibernationID equals id. It shows an exclamation mark
	/// under UI3DCanvas and passes this object to it through SendMessage.
	/// </summary>
	public void CheckHibernation(int id){
		
		if (HibernationID == id && Hibernation == true) {
			Hibernation = false;

			exclametion = Instantiate ((GameObject)Resources.Load ("UIparts/exclamation"), new Vector3 (0, 0.1f, 0), Quaternion.identity) as GameObject;
			exclametion.transform.parent = UI3DCanvas.transform;
			exclametion.SendMessage ("initialize", this.gameObject);

		}
	}
	
	/// <summary>
	/// One AI tick runs when the timer passes nextInterval while the monster is alive, idle, awake
	/// and not globally stopped.
	/// </summary>
	void Update () {
		if (Hibernation == false && GC.stopMonster == false) {
						timer += Time.deltaTime;
						if (timer > nextInterval && hp > 0 && nowAction == false) {
								// Order matters. checkSafeRange may turn the monster and start
								// fleeing. IsPlayerNearAttack then starts a melee, and
								// IsPlayrInRange is only evaluated if no melee began. Movement
								// happens only when neither attack started.
								checkSafeRange ();

								if (IsPlayerNearAttack () == false && IsPlayrInRange() == false) {
				
										// A fleeing monster walks straight ahead. When blocked it
										// turns one step, and the side is picked from
										// rotationCharactor, which checkAndMove re-randomizes on
										// each successful step.
										if (runFromPlayer != -1) {
												if (checkAndMove (direction) == false) {
														if (rotationCharactor == true) {
																changeDirection (direction + 1);		
														} else {
																changeDirection (direction - 1);	
																
														}
												
												}
										} else {
												switch (monsterLib.movetype) {
												case 0: // do nothing
														break;
												case 1:// move to random direction
														if (sightCheck () == true) {
																headToPlayer ();		
														} else {
																checkAndMove (Random.Range (0, 4));
														}
														break;
												case 2:// move to diagonal
														if (sightCheck () == true) {
																headToPlayer ();		
														} else {
																// Wandering: a one-in-three chance to turn left or
																// right in place, otherwise step forward and turn
																// when blocked.
																if (Random.Range (0, 3) == 0) {
																		if (Random.Range (0, 2) == 0) {
																				changeDirection (direction + 1);
																		} else {
																				changeDirection (direction - 1);
																		}
																} else {
																		if (checkAndMove (direction) == false) {
																				if (rotationCharactor == true) {
																						changeDirection (direction + 1);		
																				} else {
																						changeDirection (direction - 1);	
																				
																				}
																		}
																}
														}
														break;
												case 3:// head to Player
														if (sightCheck () == true) {
																headToPlayer ();		
														}
														break;
												case 4: // go horizontal
														if (sightCheck () == true) {
																headToPlayer ();		
														} else {
																if (!checkAndMove (direction)) {
																		// Reverses facing by mapping 0↔2 and 1↔3. For
																		// example, a monster facing 3 that is blocked tries
																		// 1.
																		direction = direction > 1 ? direction - 2 : direction + 2;
																		checkAndMove (direction);
																}
														}
														break;
												case 5: // do nothing
														break;
												case 6: // wizard
														sightCheck ();
														break;
												}
										}
					
								}	
								// Fleeing monsters tick three times as often. For example,
								// interval 1.5 gives 0.5 seconds between ticks.
								timer = 0;
								if (runFromPlayer == -1) {
										nextInterval = monsterLib.interval;	
								} else {
										nextInterval = monsterLib.interval / 3;	
								}
						}
				}
				
	}
	
	/// <summary>
	/// State kept between sightCheck calls. avoidCount accumulates failed criteria across calls and
	/// resets only on a fresh detection.
	/// </summary>
	float distance,lastDistance;
	bool found = false;
	int avoidCount = 0;
	
	/// <summary>
	/// Decides whether to chase. Three criteria are tested: within searchDistance (Euclidean; dx 3
	/// and dy 4 gives 5), a clear line, and the player inside the facing cone. Each failed
	/// criterion adds to avoidCount.
	/// </summary>
	bool sightCheck(){
		if (GC.magicInvisible.nowOn == true)	return false;
		if (player.nowWarp) return false;
		if (NPC == true) return false;
		if (searchDistance == 0) return false;
		bool ir = false;
		distance = Mathf.Sqrt(Mathf.Pow(Mathf.Abs( player.x-x),2)+Mathf.Pow(Mathf.Abs( player.y-y),2));
		if(searchDistance >= distance){
			ir = true;
		}else{avoidCount++;}
		bool blocked = false;
		bool direc = false;
		// objectID 6 and wizards skip the line-of-sight and facing tests.
		if(monsterLib.objectID == 6 || monsterLib.movetype == 6){
			direc = true;
		}
		else{
		if (bresenhamCheck (x, player.x, y, player.y) == false) {
			avoidCount++;
			blocked = true;
		}
		// direction check
		float angle= 0;
		// Rotates the offset into the monster's own frame so that angle 0 means straight ahead.
		// For example, facing 0 with the player at dx 0, dy 5 gives atan2(0,5) = 0.
		switch (direction) {
		case 0:
			angle = Mathf.Atan2 (player.x - x, player.y - y);
			break;
		case 1:
			angle = Mathf.Atan2 (y -player.y ,x - player.x);
			break;
		case 2:
			angle = Mathf.Atan2 (x - player.x , y- player.y);
			break;
		default:
			angle = Mathf.Atan2 (player.y - y,player.x - x);
			break;
				
		}
		
		// Within 3 tiles the cone is ±1.5 rad (about 86°); farther away it narrows to ±1.1 rad
		// (about 63°).
		if(distance <=3){
			if(angle<=1.5f && angle>=-1.5f){
				direc = true;
			}
		}
		else{
			if(angle<=1.1f && angle>=-1.1f){
				direc = true;
			}
		}

		}
		if (!direc) {
			avoidCount++;
		}
		
		// Once found, chasing continues without a new exclamation until 5 failures have piled up.
		if (avoidCount < 5 && found == true)
						return true;
		
		if (direc == true && blocked == false && ir == true) 
		{
			// Wizards never chase. Full detection only gives them a chance to reappear near the
			// player.
			if(monsterLib.movetype == 6){
				if (vanishing == true) {
										wizardAppear ();	
				}
				return false;
			}
			else{
			found = true;
			avoidCount =0;
			exclametion = Instantiate ((GameObject)Resources.Load ("UIparts/exclamation"), new Vector3 (0, 0.1f, 0), Quaternion.identity) as GameObject;
			exclametion.transform.parent = UI3DCanvas.transform;
			exclametion.SendMessage ("initialize", this.gameObject);
			lastDistance = distance;
			return true;
			}
		}
		found = false;
		lastDistance = 0;
		return false;
	}
	
	int bmax;
	float xdelta,ydelta;
	float bsx,bsy;
	/// <summary>
	/// Walks bmax equal float steps from (x1,y1) to (x2,y2), truncating each to a tile, and fails
	/// on any non-walkable tile. The start tile is excluded and the end tile included. From (0,0)
	/// to (4,2) the steps visit (1,0), (2,1), (3,1), (4,2). The same start and end tile run no
	/// steps and return true.
	/// </summary>
	bool bresenhamCheck(int x1,int x2,int y1,int y2){
		if (x1 < 0 || y1 < 0 || x2 >= GC.newdungeon.map.xsize || y2 >= GC.newdungeon.map.ysize) {
						return false;		
				}
		// is there hindrance?
		if (Mathf.Abs (x1 - x2) > Mathf.Abs (y1 - y2)) {
			bmax = Mathf.Abs (x1 - x2);
		} else {
			bmax = Mathf.Abs (y1 - y2);	
		}
		
		xdelta = (float)(x2 - x1) / bmax;
		ydelta = (float)(y2 - y1) / bmax;
		bsx = x1;
		bsy = y1;
		
		for (int i = 0; i < bmax; i++) {
			bsx += xdelta;
			bsy += ydelta;
			if (GC.newdungeon.map.walkable [((int)bsx + (int)bsy * GC.newdungeon.map.xsize)] == false)
				return false;
		}
		return true;
		
	}
	
	/// <summary>
	/// Does nothing while fleeing. With an attackRange it moves along the axis that closes the gap
	/// to a shooting line and returns if the player is outside range on both axes. Otherwise it
	/// steps along the larger axis, breaking ties at random.
	/// </summary>
	void headToPlayer(){
		if (runFromPlayer != -1)
						return;



		int deltaX = player.x - x;
		int deltaY = player.y - y;
		int moveTo;
		if (monsterLib.attackRange != 0) {
				if(Mathf.Abs (deltaX) <= monsterLib.attackRange ){
						if (deltaY >= 0) {
								moveTo = 0;
						} else {
								moveTo = 2;	
						}
				}
				else if(Mathf.Abs (deltaY) <= monsterLib.attackRange){
						if (deltaX >= 0) {
								moveTo = 3;
						} else {
								moveTo = 1;	
						}
				}
				else{
						return;
				}
		}
		else if (Mathf.Abs (deltaX) > Mathf.Abs (deltaY)) {
						if (deltaX >= 0) {
								moveTo = 3;
						} else {
								moveTo = 1;	
						}
				} else if (Mathf.Abs (deltaX) < Mathf.Abs (deltaY)) {
						if (deltaY >= 0) {
								moveTo = 0;
						} else {
								moveTo = 2;	
						}		
				} else {
						if (Random.Range (0, 2) == 0) {
								if (deltaX >= 0) {
										moveTo = 3;
								} else {
										moveTo = 1;	
								}
			
						} else {
								if (deltaY >= 0) {
										moveTo = 0;
								} else {
										moveTo = 2;	
								}	
						}
				}
				// Fallbacks: first the perpendicular step toward the player, then at random the
				// reverse of either choice, so the monster may step away.
				if (checkAndMove (moveTo) == false) {
						int secondChoice;
						if (moveTo == 1 || moveTo == 3) {
								if (deltaY >= 0) {
										secondChoice = 0;
								} else {
										secondChoice = 2;	
								}		
						} else {
								if (deltaX >= 0) {
										secondChoice = 3;
								} else {
										secondChoice = 1;	
								}	
						}
						if (checkAndMove (secondChoice) == false) {
								if (Random.Range (0, 2) == 0) {
										checkAndMove (moveTo > 1 ? moveTo - 2 : moveTo + 2);		
								} else {
										checkAndMove (secondChoice > 1 ? secondChoice - 2 : secondChoice + 2);
								}
						}
				}
	}
	
	/// <summary>
	/// Returns true only when the step started, after updating occupancy, facing and the tween.
	/// Out-of-map targets, occupied tiles and the player's tile always fail.
	/// </summary>
	bool checkAndMove(int dir){
		bool moved = false;
		int afterx = x;
		int aftery = y;
		switch (dir) {
		case 0:
			aftery++;
			break;	
		case 1:	
			afterx--;
			break;
		case 2:
			aftery--;
			break;
		case 3:
			afterx++;
			break;
		}
		if (afterx >= 0 && afterx < GC.newdungeon.map.xsize && aftery >= 0 && aftery < GC.newdungeon.map.ysize) {
						if (ImFlying == false) {
								moved = (GC.newdungeon.map.walkable [(afterx + aftery * GC.newdungeon.map.xsize)] && GC.newdungeon.map.monserWalkable [(afterx + aftery * GC.newdungeon.map.xsize)]);		
						} else {
								moved = true;	
						}
			
						// moveMethod overrides the flying result: 0 needs a walkable and
						// monster-walkable tile, 1 also accepts pitfalls, and 2 goes anywhere.
						// Other values keep the result from the ImFlying test.
						switch (monsterLib.moveMethod) {
			
						case 0:
							moved = (GC.newdungeon.map.walkable [(afterx + aftery * GC.newdungeon.map.xsize)] && GC.newdungeon.map.monserWalkable [(afterx + aftery * GC.newdungeon.map.xsize)]);
				break;
						case 1:
							moved = (GC.newdungeon.map.walkable [(afterx + aftery * GC.newdungeon.map.xsize)] && GC.newdungeon.map.monserWalkable [(afterx + aftery * GC.newdungeon.map.xsize)]);
				if(GC.newdungeon.map.pitfall[afterx + aftery * GC.newdungeon.map.xsize])	moved = true;
				break;
						case 2:	
							moved = true;
				break;
			
						}
						if (GC.newdungeon.map.monsterXY [(afterx + aftery * GC.newdungeon.map.xsize)] != -1)
								moved = false;
				}

		if (player.y == aftery && player.x == afterx){	moved = false;}

				if (moved == true) {
						rotationCharactor = Random.Range (0, 2) == 0 ? true : false;
						// Occupancy moves to the destination before the tween starts, which
						// reserves the tile during the animation.
						GC.newdungeon.map.monsterXY [(x + y * GC.newdungeon.map.xsize)] = -1;
						GC.newdungeon.map.monsterXY [(afterx + aftery * GC.newdungeon.map.xsize)] = MyArryaID;
						nowAction = true;
						// Old minus new position. moveGo uses it to place the hop midpoint. Moving
						// from (2,3) to (3,3) gives diffX -1 and midpoint x 2.5.
						diffX = x - afterx;
						diffY = y - aftery;
						x = afterx;
						y = aftery;
			changeDirection (dir);
						moveGo ();
				}
		return moved;
	
	}
		
	/// <summary>
	/// moveanime 0 slides linearly. 1 hops through a midpoint raised 0.8 units. Each calls
	/// moveFinish when the tween completes.
	/// </summary>
	void moveGo(){
		switch (monsterLib.moveanime) {
		case 0:
			LeanTween.moveLocal( parentObj, new Vector3( x*dscale, 0 , y*dscale*-1) , monsterLib.moveSpeed).setEase(LeanTweenType.linear).setOnComplete (moveFinish);
			break;
		case 1:
			path[0] = parentObj.transform.position;
			path[1] = new Vector3( (x+diffX/2.0f)*dscale, 0.8f , (y+diffY/2.0f)*dscale*-1);
			path[2] = path[1];
			path[3] = new Vector3( x*dscale, 0 , y*dscale*-1);
						LeanTween.moveLocal( parentObj, path , monsterLib.moveSpeed).setEase(LeanTweenType.easeInOutQuad).setOnComplete (moveFinish);
			
			break;	
		}
	}
	
	/// <summary>
	/// objectID 9 leaves an effect on each tile it enters.
	/// </summary>
	void moveFinish(){
			if (monsterLib.objectID == 9) {
				Instantiate ((GameObject)Resources.Load ("effects/monGoldP"), new Vector3 (x * dscale, 0.5f, y * dscale * -1), Quaternion.Euler (-90, 0, 0));	
			}

		// Runs the leave event for the tile in lastxy before the enter event for the new tile.
		// checkEvent sets nowxy.
		checkAfterEvent ();
		checkEvent ();
		// If an adjacent player triggers a melee here, nowAction stays set and endAttack clears it
		// later.
		if (IsPlayerNearAttack() == false){
			timer = 0;
						nowAction = false;
		}
		// map.events stores 1-based indices into eventTableData, with 0 meaning none. Leaving a
		// tile with an action-9 event re-checks ball events.
		if (GC.newdungeon.map.events [(lastxy)] != 0 && GC.newdungeon.eventTableData [(GC.newdungeon.map.events [(lastxy)]) - 1].getEventNum ().action == 9) {
			GC.checkActiveEvents_ball ();	
		}
		lastxy = nowxy;
	}
	/// <summary>
	/// Enter handling for non-flying monsters. Action 34 fires the event. Action 63 is a switch: if
	/// inactive it adds option[4] to dungeonFlag[option[0]], or sets the flag to option[1] when
	/// option[4] is 0, marks itself active, fires the chained event option[5] (1-based) and
	/// re-evaluates events.
	/// </summary>
	void checkEvent(){
		// MAPイベント発動
		nowxy = x + y * GC.newdungeon.map.xsize;
		if(GC.newdungeon.map.events[nowxy] !=0 && ImFlying ==false){
			switch(GC.newdungeon.eventTableData[(GC.newdungeon.map.events[nowxy])-1].selectedAction){
			case 34:
				GC.actionEvent(GC.newdungeon.eventTableData[(GC.newdungeon.map.events[nowxy])-1].getEventNum());
				break;
			case 63:
				eventAction mapEvent = GC.newdungeon.eventTableData[(GC.newdungeon.map.events[nowxy])-1].getEventNum();
				Debug.Log(mapEvent.active + " a");
				if(mapEvent.active == false){
					Debug.Log(mapEvent.active + " b");
					if(mapEvent.option[4] != 0){
						GC.newdungeon.dungeonFlag[mapEvent.option[0]] += mapEvent.option[4];
					}
					else{
						GC.newdungeon.dungeonFlag[mapEvent.option[0]] = mapEvent.option[1];
					}
					mapEvent.active = true;
					if(mapEvent.option[5] != 0){
						GC.actionEvent(GC.newdungeon.eventTableData[mapEvent.option[5]-1].getEventNum());
					}
					GC.checkActiveEvents();
				}
				break;
			}
		}
	}
	/// <summary>
	/// Leave handling, the mirror of checkEvent. A type-63 switch releases only when option[3] is
	/// 1, subtracting option[4] or setting option[2]. For example, option[4] = 1 takes a flag from
	/// 3 back to 2.
	/// </summary>
	void checkAfterEvent(){
		if(GC.newdungeon.map.events[(lastxy)] !=0 && ImFlying ==false){
			switch(GC.newdungeon.eventTableData[(GC.newdungeon.map.events[(lastxy)])-1].selectedAction){
			case 34:
				GC.checkAfterEvents(GC.newdungeon.eventTableData[(GC.newdungeon.map.events[(lastxy)])-1].getEventNum());
				break;
			case 63:
				eventAction mapEvent = GC.newdungeon.eventTableData[(GC.newdungeon.map.events[(lastxy)])-1].getEventNum();
				if(mapEvent.active == true && mapEvent.option[3] == 1){
					mapEvent.active = false;
					Debug.Log("4 " + mapEvent.option[4]);
					if(mapEvent.option[4] != 0){
						GC.newdungeon.dungeonFlag[mapEvent.option[0]] -= mapEvent.option[4];
					}
					else{
						GC.newdungeon.dungeonFlag[mapEvent.option[0]] = mapEvent.option[2];
					}
					if(mapEvent.option[5] != 0){
						GC.actionEvent(GC.newdungeon.eventTableData[mapEvent.option[5]-1].getEventNum());
					}
					GC.checkActiveEvents();
				}
				break;
			}
		}
	}
	
	
	/// <summary>
	/// Melee check for the four orthogonal neighbours. dr is the direction to face, with 9 meaning
	/// no attack. Method 1 hits any neighbour. Method 2 skips a player directly behind. Method 3
	/// hits only the player it already faces. A hit starts the attack as a side effect.
	/// </summary>
	bool IsPlayerNearAttack(){
		if (NPC == true)	{
					return false;
				}
		if(player.nowWarp) return false;
		bool ifr = false;
		int dr = 9;
		switch (monsterLib.attackmethod) {
					case 0:
					break;
					case 1: // no advantage
						if ((player.y == y) && (player.x == x - 1)) {
								dr = 1;
						} else if ((player.y == y ) && (player.x == x + 1)) {
								dr = 3;
						} else if ((player.x == x) && (player.y == y - 1)) {
								dr = 2;
						} else if ((player.x == x) && (player.y == y + 1)) {
								dr = 0;
						}
					break;
					case 2: // back advantage
						if ((player.y == y) && (player.x == x - 1)) {
								dr = (direction != 3) ? 1 : 9;
						} else if ((player.y == y ) && (player.x == x + 1)) {
								dr = (direction != 1) ? 3 : 9;
						} else if ((player.x == x) && (player.y == y - 1)) {
								dr = (direction != 0) ? 2 : 9;
						} else if ((player.x == x) && (player.y == y + 1)) {
								dr =(direction != 2) ? 0 : 9;
						}
					break;
					case 3: // strong back advantage
						if ((player.y == y) && (player.x == x - 1)) {
								dr = (direction == 1) ? 1 : 9;
						} else if ((player.y == y ) && (player.x == x + 1)) {
								dr = (direction == 3) ? 3 : 9;
						} else if ((player.x == x) && (player.y == y - 1)) {
								dr = (direction == 2) ? 2 : 9;
						} else if ((player.x == x) && (player.y == y + 1)) {
								dr =(direction == 0) ? 0 : 9;
						}
					break;
					
					}
			if (dr != 9) {
				ifr = true;
						nowAction = true;
						changeDirection (dr);
						animatorBody.SetBool ("isPrepare", true);
						if (animatorArm != null) {
								animatorArm.SetBool ("isPrepare", true);		
						}
						StartCoroutine (beforAttack ());
				}
		return ifr;
	}

	/// <summary>
	/// Ranged check: the player must share a row or column within attackRange. The tiles are
	/// scanned from the player's tile toward the monster, and the shot fires only if the scan
	/// reaches the monster's coordinate. Monster (5,2), player (2,2), range 4 with tiles 2–4
	/// walkable: it faces 1 and fires.
	/// </summary>
	bool IsPlayrInRange(){
		if(GC.magicInvisible.nowOn == true)	return false;
		if ( runFromPlayer != -1 && priority_run == true)
						return false;
		if (monsterLib.attackRange != 0) {
						if (player.y == y) {

								if (Mathf.Abs (player.x - x) <= monsterLib.attackRange) {
										if (player.x < x) {
												int cx = player.x;
												for (; cx < x; cx++) {
														if (GC.newdungeon.map.walkable [(cx + GC.newdungeon.map.xsize * y)] == false)
																break;
												}
												if (cx == x) {
														changeDirection (1);
														rangeAttack ();
												} else {
														return false;	
												}
						
										} else {
												int cx = player.x;
												for (; cx > x; cx--) {
														if (GC.newdungeon.map.walkable [(cx + GC.newdungeon.map.xsize * y)] == false)
																break;	
												}
												if (cx == x) {
														changeDirection (3);
														rangeAttack ();
												} else {
														return false;	
												}
										}
										return true;
								}
						} else if (player.x == x) {
								if (Mathf.Abs (player.y - y) <= monsterLib.attackRange) {
										if (player.y < y) {
												int cy = player.y;
												for (; cy < y; cy++) {
														// In column scans a pitfall tile does not block the
														// shot even when it is not walkable; row scans test
														// walkable only.
														if (GC.newdungeon.map.walkable [(x + GC.newdungeon.map.xsize * cy)] == false && GC.newdungeon.map.pitfall [(x + GC.newdungeon.map.xsize * cy)] == false)
																break;
												}
												if (cy == y) {
														changeDirection (2);
														rangeAttack ();
												} else {
														return false;	
												}
											
										} else {
												int cy = player.y;
												for (; cy > y; cy--) {
														if (GC.newdungeon.map.walkable [(x + GC.newdungeon.map.xsize * cy)] == false && GC.newdungeon.map.pitfall [(x + GC.newdungeon.map.xsize * cy)] == false)
																break;	
												}
												if (cy == y) {
														changeDirection (0);
														rangeAttack ();
												} else {
														return false;	
												}
										}
										return true;
								}
						}
				}
		return false;
	}
	
	private GameObject bloodobj;
	/// <summary>
	/// Enters the wind-up pose and hands off to beforRangeAttack.
	/// </summary>
	private void rangeAttack(){
				nowAction = true;	
				animatorBody.SetBool ("isPrepare", true);
				if (animatorArm != null) {
					animatorArm.SetBool ("isPrepare", true);	
				}
				StartCoroutine (beforRangeAttack());
	}
	
	/// <summary>
	/// After attackWaitBefore, spawns the preloaded projectile for this objectID. Arrows carry
	/// minAttack*erank*1.5 truncated, so 10 at erank 1.2 gives 18. Stone and bullet carry fixed
	/// values, and objectID 23 spawns nothing.
	/// </summary>
	private IEnumerator beforRangeAttack(){
	
			yield return new WaitForSeconds (monsterLib.attackWaitBefore);
		animatorBody.SetBool ("isAttack", true);			
			if (animatorArm != null) {
				animatorArm.SetBool ("isAttack", true);		
				}
		switch(monsterLib.objectID){
		case 3:
			GameObject temp = Instantiate(rangeObj,transform.position+new Vector3(0,0.7f,0),Quaternion.identity) as GameObject;
			temp.GetComponent<ripple>().initialize(direction,0.15f);
			temp.transform.eulerAngles = new Vector3 (0,direction * 90,0);
			break;
		case 24:
			GameObject plarrowTmp = Instantiate (rangeObj, transform.position + new Vector3 (0, 0.6f, 0), Quaternion.identity) as GameObject;
			plarrowTmp.SendMessage("initialize",direction + 1000);
			plarrowTmp.SendMessage("setFromMonster",(int)(monsterLib.minAttack * GC.erank*1.5f));
			break;
		case 5:
			GameObject arrowtemp = Instantiate (rangeObj, transform.position + new Vector3 (0, 0.6f, 0), Quaternion.identity) as GameObject;
			arrowtemp.SendMessage("initialize",direction + 1000);
			arrowtemp.SendMessage("setFromMonster",(int)(monsterLib.minAttack * GC.erank*1.5f));
			break;
		case 34:
			GameObject stoneTemp = Instantiate (rangeObj, transform.position + new Vector3 (0, 0.6f, 0), Quaternion.identity) as GameObject;
			stoneTemp.SendMessage("initialize",direction + 1000);
			stoneTemp.SendMessage("setFromMonster" ,100);
			break;
		case 8:
			GameObject magictemp = Instantiate(rangeObj,transform.position + new Vector3(0,0.85f,0),Quaternion.Euler(0,direction * 90 + 180, 0)) as GameObject;
			magictemp.name = "firemagic";
			break;
		case 22:
			GameObject iceTemp =Instantiate(rangeObj,transform.position + new Vector3(0,0.85f,0),Quaternion.Euler(0,direction * 90 + 180, 0)) as GameObject;
			iceTemp.name = "icemagic";
		break;
		case 37:
			GameObject bulletTemp = Instantiate(rangeObj,transform.position + new Vector3(0,0.6f,0),Quaternion.identity) as GameObject;
			bulletTemp.SendMessage("initialize",direction + 1000);
			bulletTemp.SendMessage("setFromMonster",50);
			break;
		//　monster breath
		case 23:
							break;
		}
					
		StartCoroutine (endAttack ());
	}
	
	/// <summary>
	/// After the wind-up, attacks the tile in front of the monster. The player's position is read
	/// at this point, so a player who stepped away during the wind-up is missed. A monster killed
	/// during the wind-up does nothing more.
	/// </summary>
	private IEnumerator beforAttack(){
		yield return new WaitForSeconds(monsterLib.attackWaitBefore);
		
		if(hp > 0){
						atok = true;
						if (animatorBody != null) {
								animatorBody.SetBool ("isAttack", true);	
				
						}
						if (animatorArm != null) {
								animatorArm.SetBool ("isAttack", true);					
						}

						switch (direction) {
							case 0:
							attackPointY = y+1;
							attackPointX = x;
							break;
							case 1:
							attackPointY = y;
							attackPointX = x-1;
							break;
							case 2:
							attackPointY = y-1;
							attackPointX = x;
							break;
							case 3:
							attackPointY = y;
							attackPointX = x+1;
							break;
						}
					
			// Poison rolls: objectID 13 is one in 4, 19 one in 12, 20 and 29 one in 3, and 21
			// always. Each applies only if the player stands on the attacked tile.
			bool onPoint = player.x == attackPointX && player.y == attackPointY;
			switch(monsterLib.objectID){
				case 15:
				case 2:
					atok = false;
					// Smoke and fire users place a damaging effect on the tile instead of hitting
					// directly, so atok is cleared.
					GameObject smoke = (GameObject) Instantiate(rangeObj, new Vector3(attackPointX*dscale,0.1f,attackPointY*dscale*-1), transform.rotation);
					smoke.GetComponent<smokeAttack>().initialize(Random.Range((int)(monsterLib.minAttack  * GC.erank),(int)(monsterLib.maxAttack * GC.erank)));
					break;
				case 13:
					if(onPoint && Random.Range(0,4)==0){
						player.poisonAttacked(12.0f);
					}
					break;
				case 21:
					if(onPoint) player.poisonAttacked(12.0f);
					break;
				case 19:
					if (onPoint && Random.Range (0, 12) == 0) {
						player.poisonAttacked(8.0f);

					}
					break;
				case 20:
					if (onPoint && Random.Range (0, 3) == 0) {
						player.poisonAttacked(20.0f);
					}
					break;
				case 29:
					if (onPoint && Random.Range (0, 3) == 0) {
						player.poisonAttacked(40.0f);
					}
					break;
				default:
				break;
				}
				if (player.x == attackPointX && player.y == attackPointY && atok == true){
					// The +1 makes the upper bound inclusive for the int Random.Range. min 5 and
					// max 8 at erank 1 rolls 5 through 8.
					if(bloodAtk) player.bloodAttackedFromMonster(Random.Range((int)(monsterLib.minAttack * GC.erank),(int)(monsterLib.maxAttack * GC.erank) + 1),direction*90,this.gameObject.transform);
					if(normalAtk) player.attackedFromMonster(Random.Range((int)(monsterLib.minAttack * GC.erank),(int)(monsterLib.maxAttack * GC.erank) + 1),direction * 90);
				}
			StartCoroutine (endAttack ());
		}

	}
	
	/// <summary>
	/// After attackWaitAfter, ends the action and resets the timer, so the next tick waits a full
	/// interval. Wizards fade out afterwards.
	/// </summary>
	private IEnumerator endAttack(){
		yield return new WaitForSeconds(monsterLib.attackWaitAfter);
		timer = 0;
		nowAction = false;
		if (hp > 0) {
			animatorBody.SetBool ("isAttack", false);	
			animatorBody.SetBool ("isPrepare", false);
			if (animatorArm != null) {
				animatorArm.SetBool ("isAttack", false);
				animatorArm.SetBool ("isPrepare", false);
				}
			if (monsterLib.movetype == 6) {
				StartCoroutine (wizardDisappear ());	
			}
		}
	}
	
	int safeDis;
	int lastDiff;
	/// <summary>
	/// Flee logic. safeDistance 0 disables it. Values of 1000 and above apply only at 30 percent hp
	/// or less, using safeDistance-1000: 1003 with maxhp 100 flees within 3 tiles once hp is 30 or
	/// less. Distance here is max(|dx|,|dy|).
	/// </summary>
	private void checkSafeRange(){
		if (monsterLib.safeDistance == 0)
			return;
		if (monsterLib.safeDistance >= 1000) {
			if (hp > monsterLib.maxhp * 0.3f)
				return;

				safeDis = monsterLib.safeDistance - 1000;
		}
		else{
				safeDis= monsterLib.safeDistance;
		}
		int deltaX = player.x - x;
		int deltaY = player.y - y;
		int assumeDist = Mathf.Abs (deltaX) < Mathf.Abs (deltaY) ? Mathf.Abs (deltaY) : Mathf.Abs (deltaX);
		if (assumeDist <= safeDis) {
				// If the player closed in since the last tick, it turns away again. Otherwise, if
				// not yet fleeing, it saves the current facing and turns away. A player at +x
				// (deltaX ≥ 0) makes it face 1.
				if (lastDiff > assumeDist) {
						if (Mathf.Abs (deltaX) >= Mathf.Abs (deltaY)) {
								if (deltaX >= 0) {
										changeDirection (1);
								} else {
										changeDirection (3);	
								}
						} else if (Mathf.Abs (deltaX) < Mathf.Abs (deltaY)) {
								if (deltaY >= 0) {
										changeDirection (2);
								} else {
										changeDirection (0);	
								}		
						}
				} else if (runFromPlayer == -1) {
						runFromPlayer = direction;
						if (Mathf.Abs (deltaX) >= Mathf.Abs (deltaY)) {
								if (deltaX >= 0) {
										changeDirection (1);
								} else {
										changeDirection (3);
								}
						} else if (Mathf.Abs (deltaX) < Mathf.Abs (deltaY)) {
								if (deltaY >= 0) {
										changeDirection (2);
								} else {
										changeDirection (0);
								}
						}
				}
				lastDiff = assumeDist;	
		} else if (runFromPlayer != -1) {
				changeDirection(runFromPlayer);
				runFromPlayer = -1;
		}
	}
	
	
	/// <summary>
	/// Wraps by one step only: 4 becomes 0 and -1 becomes 3. The tween uses the raw value, so 4
	/// rotates to 360°, which looks the same as 0°.
	/// </summary>
	void changeDirection(int dir){
		direction = dir;
		if (direction > 3) {
						direction = 0;		
				}
		if (direction < 0) {
						direction = 3;
						
				}
		LeanTween.rotateY (parentObj, dir*90, 0.3f); 
	}
	void startDirection(int dir){
		direction = dir;
		if (direction > 3) {
						direction = 0;		
				}
		if (direction < 0) {
						direction = 3;
						
				}
		LeanTween.rotateY (parentObj, dir*90, 0.001f); 
	}
	/// <summary>
	/// One-in-five chance per sight check. It teleports near the player, fades in over one second,
	/// then fires a ranged attack.
	/// </summary>
	void wizardAppear(){
		if(Random.Range(0,5)==0){
			bool move = false;
			move = checkWizardPosition();
			if(move){
				LeanTween.alpha(	transform.FindChild("body").gameObject,1,1).setOnComplete(wizardAttack);
				vanishing = false;
			}
		}
	}
	/// <summary>
	/// Forces the body fully opaque at once without changing the vanishing flag.
	/// </summary>
	public void vanishingFalse(){
		transform.FindChild("body").GetComponent<Renderer>().material.color = new Color(1,1,1,1);
	}
	/// <summary>
	/// Picks a tile 3–6 tiles from the player along a row or column, clamped to the map. It needs a
	/// clear line to the player and a walkable, unoccupied tile, then moves occupancy, snaps into
	/// place and faces the player.
	/// </summary>
	bool checkWizardPosition(){
		bool move = false;
		int targetx = player.x;
		int targety = player.y;
		if(Random.Range(0,2)==1){
			// random left right
			targetx = player.x + Random.Range(3,7)*((Random.Range(0,2)==0)?-1:1);
			if(targetx <0)	targetx =0;
			if(targetx >= GC.newdungeon.map.xsize)	targetx = GC.newdungeon.map.xsize-1;
		}
		else{
			targety = player.y + Random.Range(3,7)*((Random.Range(0,2)==0)?-1:1);
			if(targety <0)	targety =0;
			if(targety >= GC.newdungeon.map.ysize)	targety = GC.newdungeon.map.ysize-1;
		}
		move = bresenhamCheck (targetx, player.x, targety,  player.y);
		if (GC.newdungeon.map.walkable [((targetx + targety * GC.newdungeon.map.xsize))] == false)
			move = false;
		if (GC.newdungeon.map.monsterXY [((targetx + targety * GC.newdungeon.map.xsize))] != -1 )
			move = false;
		if(move==true){
			GC.newdungeon.map.monsterXY [((x + y * GC.newdungeon.map.xsize))] = -1;
			x = targetx;
			y=targety;
			GC.newdungeon.map.monsterXY [((x + y * GC.newdungeon.map.xsize))] = MyArryaID;
			parentObj.transform.localPosition = new Vector3(x*dscale,0,y*dscale*-1);
			if(player.x == x && player.y > y){
				changeDirection(0);
			}
			else if(player.x == x && player.y < y){
				changeDirection(2);
			}
			else if(player.x > x && player.y == y){
				changeDirection(3);
			}
			else{
				changeDirection(1);
			}
		}
		return move;
	}
	void wizardAttack(){
		rangeAttack();
	}
	/// <summary>
	/// Waits 1.5 seconds, fades out over 1.5 seconds and marks vanishing, so a later sightCheck can
	/// bring it back.
	/// </summary>
	IEnumerator wizardDisappear(){
		yield return new WaitForSeconds(1.5f);
		LeanTween.alpha(	transform.FindChild("body").gameObject,0,1.5f);
		vanishing = true;
	}
	
	/// <summary>
	/// NPCs take no damage. They turn to face a player on the same row or column and fire their
	/// event.
	/// </summary>
	public void attackedFromPlayerWeapon(int ap, float rot,bool crit){
		if(NPC){
			if(player.x == x && player.y > y){
				changeDirection(0);
			}
			if(player.x == x && player.y < y){
				changeDirection(2);
			}
			if(player.x > x && player.y == y){
				changeDirection(3);
			}
			if(player.x < x && player.y == y){
				changeDirection(1);
			}
			checkNPCevents();
		}
		else{
		attackedFromPlayer (ap,rot,crit);}
	}
	/// <summary>
	/// -99 as rot marks a hit that cannot miss and shows no directional blood. During dungeonStates
	/// 5, NPCs ignore it.
	/// </summary>
	public bool attackedFromPlayer(int ap){
		if (GC.dungeonStates == 5 && NPC == true) {
			return false;
		}
		else{
		return attackedFromPlayer (ap,-99,false);
			}
	}
	public void attackedFromPlayerArrow(float dmage){
		if(GC.dungeonStates == 5 && NPC == true){return;}
		// Flying targets take 1.5x arrow damage, truncated, so 7 becomes 10.
		if (ImFlying == true) {
			attackedFromPlayer((int)(dmage*1.5f));
		} else {
			attackedFromPlayer((int)(dmage));
		}

	}
	/// <summary>
	/// Returns true only for the hit that kills. Monsters at hp 0 or below ignore hits. Any hit,
	/// including a miss, wakes a hibernating monster.
	/// </summary>
	public bool attackedFromPlayer(int ap, float rot, bool crit){
		
		if(hp> 0){
						Hibernation = false;
						// Random.Range(0,101) yields 0–100, so speed 20 lands a hit on 81 of 101
						// values. A rot of -99 always hits.
						if (Random.Range (0, 101) <= 100 - monsterLib.speed || rot == -99) {
								GC.playSE (17);
								transform.FindChild ("body").gameObject.GetComponent<Renderer> ().material.color = new Color (1, 0, 0);
								if (transform.FindChild ("arm")) {
					transform.FindChild ("arm").gameObject.GetComponent<Renderer> ().material.color = new Color (1, 0, 0);
					LeanTween.color (transform.FindChild ("arm").gameObject, originalColor, 0.15f);
									
								}
								// Subtracts a defence roll and clamps at 0. ap 30 with a roll of
								// 12 deals 18.
								ap -= Random.Range ((int)(monsterLib.minDefence * GC.erank), (int)(monsterLib.maxDefence * GC.erank));
								if (ap < 0) {
										ap = 0;
								}
								hp -= ap;
				iTween.ShakePosition (gameObject, iTween.Hash ("x", 0.2, "y", 0.2, "time", 0.2f, "islocal", true));
								if (crit == true) {
										GC.makeNumber (transform, ap.ToString (), new Color (1, 1, 0));
					Instantiate (CritRes, new Vector3 (x * dscale, 1.2f, y * -1 * dscale), transform.rotation);
								} else {
										GC.makeNumber (transform, ap.ToString (), new Color (1, 1, 1));
					
								}
								if (rot != -99) {
					GameObject emitter = Instantiate (bloodAttackedParticle, new Vector3 (transform.position.x, 2f, transform.position.z),Quaternion.Euler (0, (rot + 180), 0)) as GameObject;
								}
								
								// Turns toward the attacker only when aligned on a row or column
								// and not mid-move or mid-attack.
								if (monsterLib.turnWhenAttaked == true && nowAction == false) {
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
				
								if (hp <= 0) {
										// objectIDs 11 and 17 explode after a delay instead of
										// dying at once: 11 waits 1.2 seconds and deals 80, 17
										// waits 2.5 seconds and deals 40.
										if (monsterLib.objectID == 17 || monsterLib.objectID == 11) {
												// bom
						transform.FindChild("body").GetComponent<Renderer>().material.color = new Color (1, 0, 0);
				
												animatorBody.SetBool ("bom", true);
						if(monsterLib.objectID == 11){
							StartCoroutine (bomDead (1.2f, 80));
						}
						else{
							StartCoroutine (bomDead (2.5f,40));
						}
										} else {
												LeanTween.color (transform.FindChild ("body").gameObject, Color.white, 0.15f);
												dead ();
										}
										return true;
								}else{
									LeanTween.color (transform.FindChild ("body").gameObject, Color.white, 0.15f);
								}
						} else {
								GC.playSE (18);
								GC.makeNumber (transform, "MISS", new Color (1, 1, 0));
						}
				}

		return false;
	}
		/// <summary>
		/// Spawns the explosion carrying dmg, shakes the camera, then runs the normal death.
		/// </summary>
		private IEnumerator bomDead(float time,int dmg){
		yield return new WaitForSeconds (time);
		GC.playSE (8);
		GameObject temp = Instantiate ((GameObject)Resources.Load ("effects/bom"), transform.position, Quaternion.identity) as GameObject;
		temp.GetComponent<itemBom> ().initialize (dmg);
		GC.shakeCamera (new Vector3 (0.3f, 0.3f, 0.3f));
		dead ();
	}
	
	private void dead(){
		// Treats death as stepping off the tile, so a switch it held is released.
		lastxy = nowxy;
		checkAfterEvent();
		
		
		if (monsterLib.blood != 0 && GC.dungeonStates != 2) {
			GC.addBloodEXP (monsterLib.blood,transform);
		}
		
		GameObject emitter = Instantiate (bloodParticle, new Vector3 (transform.position.x, 1.5f, transform.position.z), Quaternion.identity) as GameObject;
		emitter.transform.parent = this.gameObject.transform;
		
		bloodobj.SetActive(true);
		bloodobj.transform.localPosition = new Vector3 (x*dscale,0.05f,y*dscale*-1);
		
		iTween.Stop (gameObject);
		LeanTween.cancel (gameObject);
		// The squash tween's oncomplete calls DestroyMe by name, passing "Complete".
		iTween.ScaleTo (gameObject, iTween.Hash ("x", 1.5f, "z", 1.5f, "y", 0.1f, "easeType", "linear", "time", 0.3f, "oncomplete", "DestroyMe","oncompleteparams","Complete"));

			GC.addScoreMonster (monsterLib.score, transform);
		GC.newdungeon.map.monsterXY [((x + y * GC.newdungeon.map.xsize))] = -1;
		if(NPC){
			GC.wantedPerson += 3;
		}
		else{
		GC.newdungeon.defeatedMonterCountTemp [monsterLib.id]++;}
		
		
		// Drops happen only in dungeonStates 1 and never for NPCs. dropitem 0 uses the library's
		// two independent rolls, and a successful second roll replaces the first. If neither
		// succeeds, gold drops with goldRate percent chance, with goldMin to goldMax inclusive.
		if (NPC==false && GC.dungeonStates == 1) {
				if (dropitem == 0) {
						int droploc = checkDropXY ();
						int dropID = -1;
						int dropRand = 99;
						int dropRandType = 1;

						if (monsterLib.droprand [0] != 0 && Random.Range (0, 100) < monsterLib.droprand [0]) {
								dropID = monsterLib.item [0];
								dropRand = monsterLib.droprand [0];
								dropRandType = 1;
				
						}

						if (monsterLib.droprand [1] != 0 && Random.Range (0, 100) < monsterLib.droprand [1]) {
								dropID = monsterLib.item [1];
								dropRand = monsterLib.droprand [1];
								dropRandType = 2;
				
						}

						if (dropID != -1) {
								GC.newdungeon.addEventTableQuestItem (droploc, dropID, dropRand, 1, dropRandType);
				

						} else {
				
								if (Random.Range (0, 100) < goldRate) {
										if (droploc != -1) {
												GC.newdungeon.addEventTable (999, droploc, Random.Range (goldMin, goldMax + 1));
										}
						
								}
				
						}

				} else {
						// A nonzero dropitem gives a fixed reward of itemnum on the drop tile.
						// Values not listed drop nothing.
						int droploc = checkDropXY ();
						if (droploc != -1) {
								switch (dropitem) {
								
								case 1:
										GC.newdungeon.addEventTable (40, droploc, itemnum);
										break;
								case 2:
										GC.newdungeon.addEventTable (38, droploc, itemnum);
										break;
								case 3:
										GC.newdungeon.addEventTable (37, droploc, itemnum);
										break;
								case 4:
										GC.newdungeon.addEventTable (39, droploc, itemnum);
										break;
								case 5:
										GC.newdungeon.addEventTable (24, droploc, itemnum);
										break;
								case 6:
										GC.newdungeon.addEventTable (88, droploc, itemnum);
										break;
								case 9:
										GC.newdungeon.addEventTableWeapon (droploc);
										break;
								case 10:
										GC.newdungeon.addEventTableJem (droploc);
										break;
									default:
										break;
								}
						}
				}
		}
		
	}
	
	/// <summary>
	/// Returns the first map index, in offset order, that is inside the map, has no event, is
	/// walkable and is not a pitfall, or -1 if none.
	/// </summary>
	int checkDropXY(){
		int check = -1;
		for (int countDrop = 0; countDrop < dropX.Length; countDrop++) {
						if (x + dropX [countDrop] >= 0 && y + dropY [countDrop] >= 0 && x + dropX [countDrop] < GC.newdungeon.map.xsize && y + dropY [countDrop] < GC.newdungeon.map.ysize) {
								int p = x + dropX [countDrop] + (y + dropY [countDrop]) * GC.newdungeon.map.xsize;
								if (GC.newdungeon.map.events [p] == 0 && GC.newdungeon.map.walkable [p] && !GC.newdungeon.map.pitfall [p]) {
										check = p;
										break;
								}
						}
				}
		return check; 
	}
	
	/// <summary>
	/// A non-flying monster on a pitfall dies at once and sinks. Unlike dead, it grants blood EXP
	/// in any dungeonStates and runs no leave event, no drop and no per-id defeat count.
	/// </summary>
	public void pitaFallCheck(){
			if(GC.newdungeon.map.pitfall [(x + y * GC.newdungeon.map.xsize)] && !ImFlying) {
			hp = 0;
			iTween.Stop (gameObject);
			LeanTween.cancel (gameObject);
			LeanTween.cancel(parentObj);
			iTween.MoveTo(gameObject,iTween.Hash("y",-1.6f,"easeType","linear", "time",0.1f,"islocal",true));
			if (monsterLib.blood != 0) {
				GC.addBloodEXP (monsterLib.blood,transform);
			}
			
			GameObject emitter = Instantiate (bloodParticle, new Vector3 (transform.position.x, 1.5f, transform.position.z), Quaternion.identity) as GameObject;
			emitter.transform.parent = this.gameObject.transform;
			
			iTween.ScaleTo (gameObject, iTween.Hash ("x", 1.5f, "z", 1.5f, "y", 0.1f, "easeType", "linear", "time", 0.3f, "oncomplete", "DestroyMe","oncompleteparams","Complete"));
			
				GC.newdungeon.map.monsterXY [((x + y * GC.newdungeon.map.xsize))] = -1;
			
			GC.addScoreMonster (monsterLib.score, transform);
			
		}
	}
	
	/// <summary>
	/// Deactivates after time seconds. The message argument is not used by DestroyMe.
	/// </summary>
	private IEnumerator timerEvent(float time){
			yield return new WaitForSeconds (time);
		DestroyMe ("-");
		}
	
	/// <summary>
	/// Final teardown. It counts the defeat, bumps defeatedDungeonFlag and re-evaluates events, and
	/// fires defeatedEvents (1-based). The references are then nulled and the object deactivated,
	/// so initialize must run again before any reuse.
	/// </summary>
	private void DestroyMe(string message){
		iTween.Stop (gameObject);
		LeanTween.cancel (gameObject);
		LeanTween.cancel (parentObj);
		if (exclametion != null) {
			exclametion.SendMessage("DestroyMe");
			exclametion = null;
		}
		
		
		GC.newdungeon.defeated ++;
		if (defeatedDungeonFlag != 0) {
				GC.newdungeon.dungeonFlag [defeatedDungeonFlag]++;
			GC.checkActiveEvents ();
							}
		if (defeatedEvents!=0) {
			GC.actionEvent(GC.newdungeon.eventTableData[defeatedEvents-1].getEventNum());
		}
		monsterLib = null;
		animatorBody = null;
		animatorArm = null;
		player = null;
		GC = null;
		bloodParticle = null;
		gameObject.SetActive(false);
	}
	/// <summary>
	/// atok is cleared by smoke-type attacks to skip the direct hit. bloodAtk and normalAtk pick
	/// which player damage calls land.
	/// </summary>
	bool atok;
	bool bloodAtk;
	bool normalAtk;
	/// <summary>
	/// Particles from an object named "fireframe" deal GC.attackPoint through the overload that
	/// cannot miss.
	/// </summary>
	public void OnParticleCollision(GameObject other){
			switch(other.name){
			case "fireframe":
			if (hp > 0) {
				attackedFromPlayer(GC.attackPoint);				
						}
				break;
			default:
				break;
			}
	}
	
}
