/*
 * Drives the hero on a grid of 1.6-unit tiles, where tile (x, y) sits at world (x*1.6, 0, -y*1.6).
 * Keyboard arrows, on-screen pad buttons and touch drags all end in rotateCharactor, which snaps
 * an angle to one of four facings, and in moveCharactor, which asks moveCheck whether the next
 * tile can be entered, attacked, pushed, fallen into or ridden. Each step is a LeanTween hop whose
 * callbacks, JumpHighPosition and jumpEnd, fire tile events, continue ice slides and clear
 * nowMoving, the flag that keeps Update from taking new movement input. Drawn stroke sequences are
 * packed into numbers by checkGesture and cast spells paid through GC.reduceBlood, while incoming
 * damage, pits, warps and death are settled against gameController state. Start must run before
 * initPosition, and initPosition builds the model that startPlayer and the other methods use.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class playerController : MonoBehaviour {
	
	/// <summary>
	/// Current grid tile, with row y growing toward negative world z; a step changes it at the
	/// start of the hop, before the tween ends.
	/// </summary>
	[HideInInspector]
	public int x;
	[HideInInspector]
	public int y;
	/// <summary>
	/// Last tile reached on firm footing (not ice, a raft, a floated pit or a warp); a pit fall
	/// carries the hero back here.
	/// </summary>
	[HideInInspector]
	public int gx;
	[HideInInspector]
	public int gy;

	/// <summary>
	/// Stroke icons for the command strip, indexed by direction_code (0 down, 1 left, 2 up, 3
	/// right).
	/// </summary>
	public GameObject[] comicon = new GameObject[4];

	private float tapTime;
	private Vector2 startTap;
	/// <summary>
	/// Facing in degrees, always 0, 90, 180 or 270 once rotateCharactor has run; moveCharactor and
	/// moveCheck switch on it.
	/// </summary>
	[HideInInspector]
	public float direction;
    /// <summary>
    /// The same facing as a 0–3 code, used for gesture strokes, command icons and the fireball.
    /// </summary>
    public int direction_code;
	private float timer;
	/// <summary>
	/// True while a step, warp, pit return or resurrection animation runs; Update takes no movement
	/// input while it is set.
	/// </summary>
	public bool nowMoving;
	/// <summary>
	/// Flattened index x + y*xsize of the tile the last hop landed on, compared with the new tile
	/// so leave and enter events fire once per tile change.
	/// </summary>
	private int lastxy;
	public Animator ParentPlayer;
	/// <summary>
	/// Held on-screen pad button, 0–3, or -1 once released; moveViretual does not step while it is
	/// -1.
	/// </summary>
	private int virtualPadDirction;
	public GameObject commandArea;
	/// <summary>
	/// Stroke codes of the current touch gesture, oldest first, never holding the same code twice
	/// in a row.
	/// </summary>
	private List<int> gesture = new List<int>();
	private bool tutrialFall = false;
	private bool tutrialCure = false;
	private bool nowDeffece = false;

	public GameObject playpadCiecle;
	public GameObject cir_left;
	public GameObject cir_down;
	public GameObject cir_right;
	public GameObject cir_up;
	public bool playpadCircleOn;
	/// <summary>
	/// Slide steps taken during the current hold; from the third one the circle shrinks and a
	/// shorter drag is enough for the next step.
	/// </summary>
	public int playpadCount = 0;
	private bool playPadmall = false;
	private bool circlePadCancel = false;
	private bool playPadOn = false;
	private bool circleBig = false;

	public GameObject poisonView;

	public bool attack;
	public bool pitfall;
	/// <summary>
	/// While true, Update snaps the hero to raftObj on every idle frame and derives x and y from
	/// the raft's position.
	/// </summary>
	private bool onRaft;
	private GameObject raftObj;
	private float raftX;
	private float raftY;
	private bool moving;
	/// <summary>
	/// Cleared whenever a hop lands on a different tile; while set, jumpEnd does not record the
	/// tile as the safe return point.
	/// </summary>
	public bool eventPitfall;

	private Animator animatorBody;
	private Animator animatorArm;
	private Animator animatorShield;

	private float padLastDirection;
	private Animator myAnimator;
	private gameController GC;
	private GameObject playerGroup;
	private Color baseCol;
	private float activeTime;

	/// <summary>
	/// Loads effect prefabs and finds the pad children and camera references; initPosition and the
	/// spells instantiate from these, so it must run first.
	/// </summary>
	void Start(){
		this.GC = GameObject.Find ("gameController").GetComponent<gameController> ();
		bloodParticle = (GameObject)Resources.Load ("effects/blood"); 
		bloodAttackedParticle = (GameObject)Resources.Load ("effects/bloodAttacked"); 
		bloodplane = (GameObject)Resources.Load ("effects/plane"); 
		resurrectPoll = (GameObject)Resources.Load ("effects/resurrect"); 
		resurrectwing = (GameObject)Resources.Load ("effects/resurrectwing"); 
		fireBall = (GameObject)Resources.Load ("effects/fireball"); 
		fireframe = (GameObject)Resources.Load ("effects/fireframe"); 
		icewall = (GameObject)Resources.Load ("effects/icewall"); 
		meteoMagic = (GameObject)Resources.Load ("magic/meteoMagic"); 
		this.playPad_down = this.playPad.transform.FindChild ("pad/down").gameObject;
		this.playPad_up = this.playPad.transform.FindChild ("pad/up").gameObject;
		this.playPad_left = this.playPad.transform.FindChild ("pad/left").gameObject;
		this.playPad_right = this.playPad.transform.FindChild ("pad/right").gameObject;

		cameraTargetRef = GameObject.Find ("cameraTarget").GetComponent<cameraTarget> ();
		cameraRef = GameObject.FindWithTag ("MainCamera").GetComponent<camera> ();
	}

	/// <summary>
	/// Switches between the two camera layouts: the rotated view shifts camera and target sideways
	/// and tilts the pad by -22 degrees, the other view tilts the circle by 23 degrees instead.
	/// </summary>
	public void viewModeChange(){
		if (GM.viewRotMode) {
			cameraRef.cx = 10;
			cameraTargetRef.offsetX = -0.5f;
			playPad.transform.FindChild ("circle").transform.localRotation = Quaternion.Euler (0, 0, 0);
			playPad.transform.FindChild ("pad").transform.localRotation = Quaternion.Euler (0, 0, -22);
		} else {
			cameraTargetRef.offsetX = 0;
			cameraRef.cx = 0;
			playPad.transform.FindChild ("circle").transform.localRotation = Quaternion.Euler (0, 0, 23);
			playPad.transform.FindChild ("pad").transform.localRotation = Quaternion.Euler (0, 0, 0);
		}
	}

	public void setRatio(){
		// Touch limits scale with the short screen side relative to 960; a 1080-pixel short side
		// gives 1.125, so the landscape pad half-width is 520*1.125/2 = 292.5.
		screenRacio = (float)GM.screenShort / 960;

		if (GM.Landscape == 1) {
			touchAreaExceptBackpack = GM.screenLong - 80;
			touchAreaUnder = 185f * screenRacio;
			RectTransform rtrans = this.VirtualPad.GetComponent<RectTransform> ();

			Debug.Log ("alkdhaklshdalsk "+rtrans.anchoredPosition.x);

			this.virtualPadPos = new Vector2 (245f * screenRacio, rtrans.anchoredPosition.y * screenRacio);
			this.virtualPadWidth = (520f * screenRacio) / 2f;
			touchAreaTop = (GM.ScreenHeight * 0.83f) * screenRacio - 0;
			this.backPackPosition = new Vector2 (GM.ScreenWidth * 0.83f * screenRacio, (GM.ScreenHeight - 400f) * screenRacio);
			// plscr is taken as the hero's screen point (the screen centre), which short taps
			// outside tap mode aim from.
			this.plscr = new Vector2 ((float)GM.screenLong / 2, (float)GM.screenShort / 2);
			
		} else {
			touchAreaExceptBackpack = GM.screenLong - 80;
			touchAreaUnder = 185f * screenRacio;
			RectTransform rtrans = this.VirtualPad.GetComponent<RectTransform> ();
			this.virtualPadPos = new Vector2 (GM.screenShort / 2, rtrans.anchoredPosition.y * screenRacio);
			this.virtualPadWidth = (0.5208333f * GM.screenShort) / 2f;
			touchAreaTop = (GM.ScreenHeight * 0.83f) * screenRacio - 0;
			this.backPackPosition = new Vector2 ((GM.ScreenWidth - 156) * screenRacio, (GM.ScreenHeight - 400f) * screenRacio);
			this.plscr = new Vector2 ((float)GM.screenShort / 2, (float)GM.screenLong / 2);
		}

	}

	bool checkTutrial(){

		// In dungeon state 5 every finished hop counts one step, and steps 1, 5, 12 and 15 open
		// prompts or an event from fixed rows of the event table; any other count returns false.
		if (this.GC.dungeonStates == 5) {
			tutrialCount++;
			
			switch (tutrialCount) {
			case 1:
				this.GC.viewTutrial (this.GC.newdungeon.eventTableData [9].getEventNum ());
				return true;
			case 5:
				this.GC.viewTutrial (this.GC.newdungeon.eventTableData [10].getEventNum ());
				return true;
			case 12:
				this.GC.viewTutrial (this.GC.newdungeon.eventTableData [11].getEventNum ());
				return true;
			case 15:
				this.GC.actionEvent (this.GC.newdungeon.eventTableData [14].getEventNum ());
				return true;
			}
		}
		return false;
			
	}

	private int tutrialCount;

	/// <summary>
	/// Resets every per-run flag, rebuilds the hero model and places it on tile (x, y) facing down,
	/// since angle 30 falls in the down range. nowMoving is left true, so input stays blocked until
	/// startPlayer hands control over using the model built here.
	/// </summary>
	public void initPosition(int x,int y){

		if (this.GC.dungeonStates == 5) {
			tutrialCount = 0;
		}

		tutrialFall = false;
		tutrialCure = false;

		this.x = x;
		this.y = y;
		layerMask = LayerMask.GetMask("BossRaft");
		nowDeffece = false;

		// The blood particle is created stopped and hidden so dead can move it and play it later.
		blood = Instantiate (bloodParticle,new Vector3 (0,0,0),Quaternion.identity) as GameObject;
		blood.GetComponent<ParticleSystem>().Stop();
		blood.SetActive(false);

		magicParticle = (GameObject)Resources.Load ("effects/magicParticle"); 
		Instantiate (magicParticle,new Vector3 (-200.6f,0,2001.6f),Quaternion.Euler(-90,0,0));

		VirtualPad.SetActive (GM.virtualPad);
		setRatio ();
		virtualPadMove = false;

		onRaft = false;
		onIce = 0;
		raftX = raftY = 0;
		moving = false;
		gestureCommandCount = 0;
		tapOn = false;
		attack = false;
		nowWarp = false;
		presChar = false;

		GameObject mainObj = GameObject.Find ("main");
		mainRef = mainObj.GetComponent<main>();

		playpadCircleOn = false;
		playpadCount = 0;
		playPadmall = false;
		circlePadCancel = false;
		playPadOn = false;
		circleBig = false;
		LeanTween.scale (playpadCiecle, new Vector3 (0.3f, 0.3f, 0.3f), 0.1f);

		// lastxy starts at the spawn tile so the first hop's tile-change test compares against it.
		lastxy = x + y * this.GC.newdungeon.map.xsize;
		this.playerGroup = GameObject.Find ("playerGroup");
		timer = 0;
		direction = 0;
		tapTime = 0;
		pitfall = false;
		playpadHide ();
		transform.eulerAngles = new Vector3 (0, this.direction * 90, 0);
		slidemove = false;
		setChara ();

		nowMoving = true;
		rotateCharactor (30);
		
		gx = x;
		gy = y;

		this.transform.position = new Vector3 (x * 1.6f, 0, -y * 1.6f);
		this.transform.localScale = new Vector3 (1f, 1f, 1f);


		this.cameraTargetRef.initPosition ();

	}

	//プレイヤースタート

	public void startPlayer(){
		
		
		// On dungeon start, states 3 or 5, or an award retry, the hero drops in through the
		// resurrect animation, which clears nowMoving at its end; otherwise the model is placed
		// directly and control is given at once.
		if (this.GC.nowStartDungeon || this.GC.dungeonStates == 3 || this.GC.dungeonStates == 5 || this.GC.awardRetry) {
			ressurect1 ();
		} else {
			this.player.transform.localPosition = new Vector3 (0, 0, 0);
			nowMoving = false;
		}

		checkEffect ();
		changeColor ();

	}

	/// <summary>
	/// First link of a LeanTween callback chain: drop from 6 units over 0.8 s, squash to 0.7
	/// height, spring back, and ressurect4 finally lets input through.
	/// </summary>
	public void ressurect1(){
		GC.playSE (0);
		
		Instantiate (resurrectwing,new Vector3(x * 1.6f, 6f, -y * 1.6f),Quaternion.Euler(90,0,0));
		
		GameObject parteObj = Instantiate (resurrectPoll, new Vector3 (x * 1.6f, 0f, -y *1.6f), Quaternion.identity) as GameObject;
		Destroy (parteObj, 2f);
		
		player.transform.localPosition = new Vector3 (0, 6, 0);
		LeanTween.moveLocal (player, new Vector3 (0, 0, 0), 0.8f).setEase (LeanTweenType.linear).setOnComplete(ressurect2);
	}
	
	public void ressurect2(){
		LeanTween.scale (player, new Vector3 (1f, 0.7f, 1f), 0.1f).setEase (LeanTweenType.easeOutQuad).setOnComplete(ressurect3);
	}
	
	public void ressurect3(){
		GC.playSE (6);
		LeanTween.moveLocal (player, new Vector3 (0, 0, 0), 0.2f).setEase (LeanTweenType.linear).setOnComplete(ressurect4);
		LeanTween.scale (player, new Vector3 (1f, 1f, 1f), 0.2f).setEase (LeanTweenType.easeInQuad);
	}
	
	public void ressurect4(){
		nowMoving = false;
	}

	/// <summary>
	/// Clears per-run equipment effects; nothing in this class sets them again.
	/// </summary>
	public void checkEffect(){
		this.OrthographicSize = 0;
		this.equipFloat = false;
		this.equipInvisible = false;	
	}
	
	public float OrthographicSize;
	public bool nowWarp;

	public GameObject player;
	
	/// <summary>
	/// Loads the model for the current hero id, parents it under this object and attaches weapon
	/// and shield; BODY and animatorBody, used for tinting and attack animations, come from its
	/// body child.
	/// </summary>
	public void setChara(){
		
		GameObject prefab = (GameObject)Resources.Load ("players/player"+mainRef.nowHero.id);
		this.player = Instantiate (prefab, new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;
		this.player.transform.parent = this.transform;
		this.player.tag = "player";
		this.BODY = this.player.transform.FindChild ("body").gameObject;
		setArm ();
		setShield ();
		player.SetActive (true);
		this.animatorBody = this.player.transform.FindChild ("body").GetComponent<Animator>();

	}

	public void setArm(){

		// The weapon prefab is arm plus (rank+1) of the first item with equip 1, arm0 when nothing
		// is equipped, and always arm5 in state 5.
		int rank = 0;
		for(int i=0;i<GM.MyData.items.Count;i++){
			if(GM.MyData.items[i].equip == 1){
				rank = GM.MyData.items[i].rank+1;
				break;
			}
		}		
		if(GC.dungeonStates == 5){
			rank = 5;
		}
		
		if (this.player.transform.FindChild ("body/arm")) {
			Destroy (this.player.transform.FindChild ("body/arm").gameObject);
		}
		
		this.armObj = Instantiate ((GameObject)Resources.Load ("players/arm" + rank), new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;
		armObj.transform.parent = this.player.transform;
		this.armObj.name = "arm";
		armObj.transform.localPosition = new Vector3 (0.33f, 0.66f, 0);
		armObj.transform.localRotation = Quaternion.Euler (270, 180, 180);

	}

	public bool equipFloat;
	public bool equipInvisible;

	/// <summary>
	/// Damage multiplier for frontal hits taken while defending; 1 means no reduction, and in that
	/// case attackedFromArrow never blocks an arrow outright.
	/// </summary>
	public float shieldCutRate;
	public void setShield(){
		// shield becomes the equipped shield's rank+1, or stays 0 with none; state 5 forces shield
		// 6 at half damage. The left arm prefab is left_arm1 with a shield and left_arm0 without.
		this.shield = 0;
		this.shieldCutRate = 1;
		for (int i = 0; i < GM.MyData.items.Count; i++) {
			if (GM.MyData.items [i].equip == 2) {
				this.shield = GM.MyData.items [i].rank + 1;
				this.shieldCutRate = GM.MyData.items[i].getCutRate();
				break;
			}
		}
		
		if (GC.dungeonStates == 5) {
			this.shield = 6;
			this.shieldCutRate = 0.5f;
		}

		if (this.player.transform.FindChild ("body/shield")) {
			Destroy (this.player.transform.FindChild ("body/shield").gameObject);
		}
		if (this.player.transform.FindChild ("body/leftarm")) {
			Destroy (this.player.transform.FindChild ("body/leftarm").gameObject);
		}
		if (this.shield != 0) {
			GameObject shieldObj = Instantiate ((GameObject)Resources.Load ("players/shield" + this.shield), new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;
			shieldObj.transform.parent = this.player.transform.FindChild ("body").transform;
			shieldObj.name = "shield";
			shieldObj.transform.localPosition = new Vector3 (-0.157f, 0.1771653f,0.1377953f);
			shieldObj.transform.localRotation = Quaternion.Euler (-90, 0, 0);
			animatorShield = shieldObj.GetComponent<Animator> ();
		}

		//leftArm
		GameObject leftArmObj = Instantiate ((GameObject)Resources.Load ("players/left_arm"+((this.shield==0)?0:1)), new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;
		leftArmObj.transform.parent = this.player.transform.FindChild ("body").transform;
		leftArmObj.transform.localScale = new Vector3 (1, 1, 1);
		leftArmObj.transform.localPosition = new Vector3 (0f, 0.0f, 0f);
		leftArmObj.transform.localRotation = Quaternion.Euler (0, 0, 0);
		leftArmObj.name = "leftarm";

	}

	public void changeColor(){
		// Later checks win, so invisibility overrides iron skin, which overrides poison; baseCol
		// is also the colour the red hit flash fades back to.
		baseCol = new Color (1, 1, 1);
		if (this.poisonView.GetComponent<poisonView> ().nowPoison) {
			baseCol = new Color (0.61f, 0.2f, 0.83f);
		}
		if (GC.magicIron.nowOn) {
			baseCol = new Color (0.5f, 0.77f, 1);
		}
		if (GC.magicInvisible.nowOn) {
			baseCol = new Color (0.13f, 0.13f, 0.13f);		
		}

		this.BODY.GetComponent<Renderer>().material.color = baseCol;
		this.player.transform.FindChild ("body/leftarm").GetComponent<Renderer>().material.color = baseCol;
		if (this.shield != 0) {
			this.player.transform.FindChild ("body/shield").GetComponent<Renderer>().material.color = baseCol;
		}
		this.player.transform.FindChild ("arm").GetComponent<Renderer>().material.color = baseCol;
	}
	
	public void changeChara(){
		// Swaps the model for the current hero while keeping its facing; BODY and animatorBody are read
		// again from the new model.
		Quaternion rot = this.player.transform.localRotation;
		
		Destroy(this.player);
		GameObject prefab = (GameObject)Resources.Load ("players/player"+mainRef.nowHero.id);
		this.player = Instantiate (prefab, new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;
		this.player.transform.parent = this.transform;
		this.player.tag = "player";
		this.player.SetActive (true);
		this.player.transform.localPosition = new Vector3 (0, 0, 0);
		this.player.transform.localRotation = rot;
		
		this.BODY = this.player.transform.FindChild ("body").gameObject;
		this.animatorBody = this.player.transform.FindChild ("body").GetComponent<Animator>();
	}

	// Update is called once per frame
	void Update () {
		
		// Nothing runs unless playing with no panel or dialogue. Movement input further needs no
		// pause, hp above 0, no fall, no view mode and no ice slide, and it waits for both the
		// current step and any attack or spell lock to end; the Fire2 shield button is still
		// polled mid-step and mid-attack.
		if (this.GC.nowPlaying && !GC.panelActive && !this.GC.dialogueON) {
		
			//check移動を止めるアニメーション中かどうか

			if (!this.GC.pause && this.GC.playerStatus.hp > 0 && !this.pitfall && !GM.viewMode && onIce == 0) {	
				if (!nowMoving) {	
					if (!this.attack) {
						this.touchCheck ();
						this.checkController ();
					}
				}
				this.checkControllerButton ();
			}else if(this.GC.pause && this.playPadOn){
				this.playpadHide();
			}
			
			// gestureTime is reset only by gestureStart, so strokes drawn more than a second after
			// touch-down restart the gesture.
			gestureTime += Time.deltaTime;
			tapTime += Time.deltaTime;

			if(this.onRaft){
				// On a raft the tile comes from the raft, e.g. a raft at world z = -4.8 gives y =
				// round(4.8/1.6) = 3; the raft tile's event is sent on every idle frame spent
				// there.
				x = Mathf.RoundToInt(raftObj.transform.position.x / 1.6f);
				y = Mathf.RoundToInt(raftObj.transform.position.z * -1f / 1.6f);
				if(!moving){
					this.transform.position = raftObj.transform.position;
					xytemp = x + y * this.GC.newdungeon.map.xsize;
					if(this.GC.newdungeon.map.events[xytemp] != 0){
						GC.raftActionEvent (this.GC.newdungeon.eventTableData [this.GC.newdungeon.map.events [xytemp] - 1].getEventNum ());
					}				
				}
			}

		}
	}
	
	private int xytemp; 
	
	/// <summary>
	/// Each arrow passes a fixed angle that rotateCharactor maps to one facing (down 60, left 80,
	/// right -30, up -120). virtualPadMove blocks another step until the hop lands, and while the
	/// shield is held the hero only turns.
	/// </summary>
	private void checkController(){
		if (Input.GetKey ("down") && !virtualPadMove) {
			if (GC.nowPotalStone) {
				GC.potalStoneCancel ();
			}
			rotateCharactor (60);
			if (!tapDeffence) {
				virtualPadMove = true;
				nowMoving = true;
				moveCharactor(direction);
			}
		}
		if (Input.GetKey ("left") && !virtualPadMove) {
			if (GC.nowPotalStone) {
				GC.potalStoneCancel ();
			}
			rotateCharactor (80);
			if (!tapDeffence) {
				virtualPadMove = true;
				nowMoving = true;
				moveCharactor(direction);
			}
		}
		if (Input.GetKey ("right") && !virtualPadMove) {
			if (GC.nowPotalStone) {
				GC.potalStoneCancel ();
			}
			rotateCharactor (-30);
			if (!tapDeffence) {
				virtualPadMove = true;
				nowMoving = true;
				moveCharactor(direction);
			}
		}
		if (Input.GetKey ("up") && !virtualPadMove) {
			if (GC.nowPotalStone) {
				GC.potalStoneCancel ();
			}
			rotateCharactor (-120);
			if (!tapDeffence) {
				virtualPadMove = true;
				nowMoving = true;
				moveCharactor(direction);
			}
		}
	}

	/// <summary>
	/// Pressing Fire2 while idle raises the shield; once it is released, a hop in place
	/// (moveCharactor 999) runs the normal step cycle, which clears the movement flags again.
	/// </summary>
	private void checkControllerButton(){
		if (Input.GetButtonDown ("Fire2") && !nowMoving) {
			Debug.Log("fire2");
			this.tapDeffence = true;

			this.nowDeffece = true;
			LeanTween.scale (player, new Vector3 (1.1f, 0.8f, 1.1f), 0.1f).setEase (LeanTweenType.linear);
			
			if (this.shield != 0) {
				this.animatorShield.SetBool ("isDeffence", true);
			}
			
		}
		if (!Input.GetButton ("Fire2") && this.tapDeffence) {
			this.nowDeffece = false;
			if (this.shield != 0) {
				this.animatorShield.SetBool ("isDeffence", false);
			}
			this.virtualPadMove = true;
			this.moveCharactor (999);
			this.tapDeffence = false;
		}
		if (Input.GetButtonUp ("Fire2")) {
			Debug.Log("fire2UP");
			if (this.tapDeffence) {
				this.nowDeffece = false;
				if (this.shield != 0) {
					this.animatorShield.SetBool ("isDeffence", false);
				}
				this.virtualPadMove = true;
				this.moveCharactor (999);
				this.tapDeffence = false;
			}
		}
	}

	/// <summary>
	/// Pad buttons only record the held direction, tint it and turn the hero; moveViretual takes
	/// the step when touchCheck sees a touch inside the pad area. Presses are ignored during an ice
	/// slide.
	/// </summary>
	public void virtualPadDown(){
		if (onIce == 0) {
			this.virtualPadOff ();
			VirtualPad.transform.FindChild ("down").GetComponent<Image> ().color = new Color (1, 0, 0, 0.5f);
			virtualPadDirction = 0;
			rotateCharactor (60);
		}
	}
	public void virtualPadLeft(){
		if (onIce == 0) {
			this.virtualPadOff ();
			VirtualPad.transform.FindChild ("left").GetComponent<Image> ().color = new Color (1, 0, 0, 0.5f);
			virtualPadDirction = 1;
			rotateCharactor (80);
		}
	}
	public void virtualPadUp(){
		if (onIce == 0) {
			this.virtualPadOff ();
			VirtualPad.transform.FindChild ("up").GetComponent<Image> ().color = new Color (1, 0, 0, 0.5f);
			virtualPadDirction = 2;
			rotateCharactor (-120);
		}
	}
	public void virtualPadRight(){
		if (onIce == 0) {
			this.virtualPadOff ();
			VirtualPad.transform.FindChild ("right").GetComponent<Image> ().color = new Color (1, 0, 0, 0.5f);
			virtualPadDirction = 3;
			rotateCharactor (-30);
		}
	}

	/// <summary>
	/// Release handlers reset the tints and mark no button held, which stops moveViretual from
	/// stepping.
	/// </summary>
	public void virtualPadOff_down(){
		virtualPadOff ();
		virtualPadDirction = -1;
	}
	public void virtualPadOff_left(){
		virtualPadOff ();
		virtualPadDirction = -1;
	}
	public void virtualPadOff_up(){
		virtualPadOff ();
		virtualPadDirction = -1;
	}
	public void virtualPadOff_right(){
		virtualPadOff ();
		virtualPadDirction = -1;
	}
	
	public void virtualPadOff(){
		VirtualPad.transform.FindChild ("down").GetComponent<Image> ().color = new Color (1, 1, 1, 0.5f);
		VirtualPad.transform.FindChild ("left").GetComponent<Image> ().color = new Color (1, 1, 1,0.5f);
		VirtualPad.transform.FindChild ("up").GetComponent<Image> ().color = new Color (1, 1, 1, 0.5f);
		VirtualPad.transform.FindChild ("right").GetComponent<Image> ().color = new Color (1, 1, 1, 0.5f);
	}

	private void moveViretual(){
		
		// Steps in the current facing only when every gate is clear, including a hidden floating
		// pad and a held pad button; virtualPadMove then holds off repeats until the hop ends.
		if (this.GC.nowPlaying && !GC.panelActive && !this.GC.dialogueON && !this.playPad.active && !virtualPadMove && !nowMoving && !attack && !this.GC.pause
		    && virtualPadDirction != -1 && this.GC.playerStatus.hp > 0 && !this.pitfall) {
			nowMoving = true;
			virtualPadMove = true;
			moveCharactor (direction);
		}
	}
	
	IEnumerator padChangeDirection(){
		yield return new WaitForSeconds (0.3f);
		if (virtualPadDirction != -1) {
			virtualPadDirction = -1;
			moveCharactor (direction);
		}
	}
	
	//TOUCH
	private bool tapDeffence = false;
	
	private bool tapOn= false;
	
	private float distans = 0;
	private float angle = 0;
	private Touch touch;
	private bool slidemove = false;
	private int dis = 0;
	private float saveDir;

	private float gestureTime = 0;//無入力でリセット
	private int gestureCommandCount = 0;
	
	private void touchCheck(){
		
		// Only the first touch is read. With the on-screen pad enabled, a touch within
		// virtualPadWidth of the pad centre and between touchAreaUnder and the pad's top goes to
		// the pad and skips gesture handling.
		if (Input.touchCount > 0) {
			touch = Input.GetTouch (0);
			if(GM.virtualPad){
				if (touch.position.x <= virtualPadPos.x + virtualPadWidth && 
				    touch.position.x >= virtualPadPos.x - virtualPadWidth && touch.position.y <= virtualPadPos.y && touchAreaUnder < touch.position.y){
					this.moveViretual();
					return;
				}
			}

			// Other touches count only between touchAreaUnder and touchAreaTop and outside the
			// corner above and to the right of backPackPosition; this corner test reads
			// Input.mousePosition rather than the touch.
			if (touchAreaTop > touch.position.y  && touchAreaUnder < touch.position.y &&  
				(this.backPackPosition.x >= Input.mousePosition.x || this.backPackPosition.y >= Input.mousePosition.y) ){

				switch (touch.phase) {
				// A new touch starts a fresh gesture, lowers the shield and cancels a pending
				// portal stone.
				case TouchPhase.Began:
					this.gestureStart ();
					startTap = touch.position;
					tapTime = 0;
					tapOn = true;
					this.nowDeffece = false;
					if (GC.nowPotalStone) {
						GC.potalStoneCancel ();
					}
					break;
				case TouchPhase.Moved:
				case TouchPhase.Stationary:
					if (!tapOn) {
						startTap = touch.position;
						tapTime = 0;
						tapOn = true;
					} else {
						// After 0.2 s of holding while idle and not sliding the shield goes up and
						// the direction circle appears; the floating pad is placed under the
						// finger the first time it shows.
						if (tapTime > 0.2f) {
							if(!nowMoving && !slidemove){
								this.nowDeffece = true;
								if (this.shield != 0) {
									this.animatorShield.SetBool ("isDeffence", true);
								}
							}
							startCircle ();
						}
						if (!this.playPad.active) {
							this.playpadShow ();
							RectTransformUtility.ScreenPointToLocalPointInRectangle (this.GUIcanvas.transform as RectTransform, Input.mousePosition, this.GUIcanvas.worldCamera, out this.playPadpos);
							this.playPad.transform.position = this.GUIcanvas.transform.TransformPoint (this.playPadpos);
						}

							// Drag distance needed for a slide step: 120 pixels, 60 once three
							// slide steps have shrunk the circle, or 220 while the circle is
							// enlarged.
							dis = 120;
							if(!circleBig){
								if (playpadCount >= 3) {
									dis = 60;
								}
							}else{
								dis = 220;
							}
						// A drag past that distance after 0.3 s turns the hero toward the drag and
						// slides one tile. The angle is Atan2 of the offset turned into degrees
						// (57.29578 per radian), plus 25 in the unrotated view.
						if ((!circlePadCancel && Vector2.Distance (startTap, touch.position) > dis && tapTime > 0.3f)) {
							if (!virtualPadMove) {
								this.clearCoomand ();
								this.rotateCharactor (Mathf.Atan2 (startTap.x - touch.position.x, startTap.y - touch.position.y) * 57.29578f + ((!GM.viewRotMode) ? 25 : 0));
								this.moveSlide ();

								this.nowDeffece = false;
								if (this.shield != 0) {
									this.animatorShield.SetBool ("isDeffence", false);
								}
							}
						} else {
							// Holding over a second with at most one slide step enlarges the
							// circle; shorter drags past GM.touchDistance only turn the hero and
							// add a gesture stroke.
							if (tapTime > 1f && !circleBig && playpadCount <= 1) {
								this.circleToBig ();
								nowDeffece = true;
							}

							if (Vector2.Distance (startTap, touch.position) > GM.touchDistance) {
								rotateCharactor (Mathf.Atan2 (startTap.x - touch.position.x, startTap.y - touch.position.y) * 57.29578f + ((!GM.viewRotMode) ? 25 : 0));
								if (!playpadCircleOn && GM.tapMode) {
									this.setPlayPad ();
								}
								addGesture ();
							}
							LeanTween.scale (player, new Vector3 (1.1f, 0.8f, 1.1f), 0.1f).setEase (LeanTweenType.linear);
						}
					}

					break;
				case TouchPhase.Canceled:
					Debug.Log ("CANCEL");
					break;
				case TouchPhase.Ended:
					Debug.Log ("END");
					this.touchEnded ();
					break;
				}
			}
		} else {
			// With no touches left, a hold that never reported Ended is still closed out here.
			if (this.tapOn) {
				this.touchEnded ();
			}
		}
	}
	
	/// <summary>
	/// Decides what a lifted finger does: end a slide with a hop in place, cast a drawn gesture,
	/// or, for a touch shorter than 0.5 s, take one step; longer holds that drew nothing only hop
	/// in place. Every branch calls moveCharactor, so the step cycle resets nowMoving and
	/// virtualPadMove.
	/// </summary>
	private void touchEnded(){
		this.playpadHide ();
		this.nowDeffece = false;
		this.circlePadCancel = false;
		
		tapOn = false;
		if (slidemove) {
			slidemove = false;
			this.moveCharactor (999);
		}else if (!this.checkGesture ()) {
			if(tapTime < 0.5f){
				if (this.shield != 0) {
					this.animatorShield.SetBool ("isDeffence", false);
				}
				
				nowMoving = true;
				// A quick swipe in tap mode steps toward the swipe; outside tap mode it only hops
				// in place.
				if (Vector2.Distance (startTap, touch.position) > GM.touchDistance) {
					if(GM.tapMode){
						rotateCharactor (Mathf.Atan2 (startTap.x - touch.position.x, startTap.y - touch.position.y) * 57.29578f + ((!GM.viewRotMode)?25:0));
						moveCharactor(direction);
					}else{
						moveCharactor(999);
					}
				} else {
					if(GM.tapMode){
						moveCharactor(direction);
					}else{
						// Outside tap mode a short tap aims from plscr: a tap more than 140 pixels
						// away steps toward it, a closer one only turns. With plscr (540, 960), a
						// tap at (540, 700) is 260 away and gives Atan2(0, 260) = 0 degrees plus
						// 25, the down facing.
						saveDir = direction;
						float tempRotate = Mathf.Atan2 (this.plscr.x - touch.position.x, this.plscr.y - touch.position.y)*57.29578f + ((!GM.viewRotMode)?25:0);
						this.rotateCharactor (tempRotate);
						if(Vector2.Distance(this.plscr,Input.mousePosition)>140){
							moveCharactor(direction);
							this.setPlayPad();
						}else{
							moveCharactor(999);
						}
					}
				}
			}else{
				moveCharactor(999);
			}
		}else{
			moveCharactor(999);
		}
		if (this.shield != 0) {
			this.animatorShield.SetBool ("isDeffence", false);
		}
	}
	
	/// <summary>
	/// Slide steps in one hold are counted, and on the third the circle shrinks to 0.6 scale. Each
	/// step turns again with a fixed angle for the current facing, enables only that circle button
	/// and moves one tile.
	/// </summary>
	private void moveSlide(){
		if(!virtualPadMove){
			if (!slidemove) {
				playpadCount = 0;
			}

			slidemove = true;
			playpadCount++;
			if (playpadCount >= 3 && !playPadmall) {
				LeanTween.scale (playpadCiecle, new Vector3 (0.6f, 0.6f, 0.6f), 0.1f);
				playPadmall = true;
				circleBig = false;
			}

			if (GC.nowPotalStone) {
				GC.potalStoneCancel ();
			}
			
			playPad_down.active = playPad_left.active = playPad_right.active = playPad_up.active = false;
			cir_down.GetComponent<Button> ().interactable = false;
			cir_left.GetComponent<Button> ().interactable = false;
			cir_right.GetComponent<Button> ().interactable = false;
			cir_up.GetComponent<Button> ().interactable = false;
			
			switch ((int)direction) {
			case 180:
				virtualPadMove = true;
				nowMoving = true;
				cir_down.GetComponent<Button> ().interactable = true;
				rotateCharactor(60);
				moveCharactor (direction);
				break;
			case 270:
				virtualPadMove = true;
				nowMoving = true;
				cir_left.GetComponent<Button> ().interactable = true;
				rotateCharactor(80);
				moveCharactor (direction);
				break;
			case 90:
				virtualPadMove = true;
				nowMoving = true;
				cir_right.GetComponent<Button> ().interactable = true;
				rotateCharactor(-30);
				moveCharactor (direction);
				break;
			case 0:
				virtualPadMove = true;
				nowMoving = true;
				cir_up.GetComponent<Button> ().interactable = true;
				rotateCharactor(-120);
				moveCharactor (direction);
				break;
			default:
				break;
			}		
		}
	}
	
	public void presEnd(){
		presChar = false;
	}
	
	private void startCircle(){
		if (!playpadCircleOn) {
			this.playpadCircleOn = true;
			circleShow ();
		}
	}
	
	/// <summary>
	/// Circle scales in use: 0.3 hidden, 1 shown, 1.6 enlarged, 0.6 after three slide steps.
	/// </summary>
	private void circleShow(){		
		LeanTween.scale (playpadCiecle, new Vector3 (1f, 1f, 1f), 0.1f);
		playpadCiecle.GetComponent<CanvasGroup> ().alpha = 1;
	}
	
	private void circleHide(){
		
		LeanTween.scale (playpadCiecle, new Vector3 (0.3f, 0.3f, 0.3f), 0.1f).setOnComplete (hidepl);
	}

	private void circleToBig(){
		circleBig = true;
		LeanTween.scale (playpadCiecle, new Vector3 (1.6f, 1.6f, 1.6f), 0.1f);
		playPadmall = false;
	}

	/// <summary>
	/// If the circle is showing, its buttons are disabled and it shrinks before hidepl deactivates
	/// it; otherwise everything is hidden at once. Slide count and enlargement reset either way.
	/// </summary>
	private void playpadHide(){
		playPadOn = false;
		if (this.playpadCircleOn) {
			this.playpadCircleOn = false;
			this.playPadmall = false;
			
			
			cir_down.GetComponent<Button> ().interactable = false;
			cir_left.GetComponent<Button> ().interactable = false;
			cir_right.GetComponent<Button> ().interactable = false;
			cir_up.GetComponent<Button> ().interactable = false;
			circleHide ();
			
		} else {
			hidepl ();
		}
		this.circleBig = false;
		this.playpadCount = 0;
	}
	
	private void hidepl(){
		this.playPad.SetActive (false);
		
		playpadCiecle.SetActive (false);
		playpadCiecle.GetComponent<CanvasGroup> ().alpha = 0;
	}
	
	private void playpadShow(){
		playPadOn = true;
		this.playPad.SetActive (true);
		
		playpadCiecle.SetActive (true);
		
		playPad_down.active = playPad_left.active = playPad_right.active = playPad_up.active = false;
	}
	
	/// <summary>
	/// Lights the single pad arrow that matches the current facing.
	/// </summary>
	private void setPlayPad(){
		playPad_down.active = playPad_left.active = playPad_right.active = playPad_up.active = false;
		
		switch ((int)direction) {
		case 180:
			playPad_down.active = true;
			break;
		case 270:
			playPad_left.active = true;
			break;
		case 90:
			playPad_right.active = true;
			break;
		case 0:
			playPad_up.active = true;
			break;
		default:

			break;
		}
	}
	
	
	
	/// <summary>
	/// Angles from -20 up to 70 give down (180), 70 to 160 give left (270), above -110 and below
	/// -20 give right (90), and everything else gives up (0); so 25 is down and -120 is up.
	/// direction changes at once, while the visible turn is a 0.1 s tween.
	/// </summary>
	private void rotateCharactor(float angle){
		if (angle < 70 && angle >= -20) {
			direction = 180f;
            direction_code = 0;
		} else if (angle >= 70 && angle  <= 160) {
			direction = 270f;
            direction_code = 1;
		} else if (angle < -20 && angle  > -110) {
			direction = 90f;
            direction_code = 3;
		} else {
			direction = 0f;
            direction_code = 2;
        }
		LeanTween.rotate (this.gameObject, new Vector3(0,direction*1,0), 0.1f).setEase (LeanTweenType.linear);
	}
	
	
	/// <summary>
	/// Starts a new gesture: resets its timer and strokes and clears the icon strip.
	/// </summary>
	private void gestureStart(){
		gestureTime = 0;
		this.gesture.Clear ();
		this.clearCoomand ();
	}

	private void clearCoomand(){
		foreach (Transform child in commandArea.transform) {
			Destroy(child.gameObject);
		}
		gestureCommandCount = 0;
	}

	/// <summary>
	/// Icons sit 60 pixels apart; when more than eight are on the strip it is cleared first, so it
	/// never holds more than nine.
	/// </summary>
	private void addCommand(){
		if (gestureCommandCount > 8) {
			clearCoomand();
		}
		GameObject ob = (GameObject)Instantiate (comicon[direction_code], new Vector3 (0, 0, 0), Quaternion.identity);
		ob.transform.parent = commandArea.transform;
		RectTransform rtran = ob.GetComponent<RectTransform> ();
		rtran.anchoredPosition = new Vector2 (gestureCommandCount * 60, 0);
		gestureCommandCount++;
	}

	/// <summary>
	/// A stroke is kept only within a second of gestureStart and only if it differs from the
	/// previous one, so holding one direction adds one stroke; a stroke after that second restarts
	/// the gesture instead.
	/// </summary>
	private void addGesture(){
		if (gestureTime < 1f) {
			if (gesture.Count > 0) {
				if (gesture [gesture.Count - 1] != direction_code) {
					gesture.Add (direction_code);
					addCommand();
				}

			} else {
				gesture.Add (direction_code);
				addCommand();
			}
		} else {
			gestureStart();
		}
	}	
	
	private int code;
	private int codecount;
	private Vector3 lastDirection;
	/// <summary>
	/// Packs the last eight strokes at most into one number, two bits each with the newest lowest;
	/// strokes 2 then 3 give 3 | 2&lt;&lt;2 = 11. Eight strokes are compared whole, four to seven
	/// on the newest five and then the newest four, three on all three, two on both; each length is
	/// tested only in its own branch. A match returns true even if the spell is not paid for, the
	/// strip is always cleared, and casting is skipped in the start dungeon and super dimension.
	/// </summary>
	private bool checkGesture(){

		if (!this.GC.nowStartDungeon && !this.GC.nowSuperDimension) {
			code = 0;
			codecount = (gesture.Count >= 8) ? 8 : gesture.Count;
			for (int i = 0; i < codecount; i++) {
				code = code | gesture [gesture.Count - i - 1] << i * 2;
			}

	
			if (codecount == 8) {
				switch (code) {
				case 14649:
				case 20046:
				case 37779:
				case 58596:
					magicWarp ();
					clearCoomand ();
					return true;
				case 6939:
				case 27756:
				case 45489:
				case 50886:
					magicMeteo ();
					clearCoomand ();
					return true;

				}

			} else if (codecount >= 4) {
				int baseCode = code & (1023);

				switch (baseCode) {
				case 718:
					this.magicFloat ();
					clearCoomand ();
					return true;

				}

				switch (code & 255) {
				case 57:
				case 78:
				case 147:
				case 228:
					magicInvisible ();
					clearCoomand ();
					return true;
				case 27:
				case 108:
				case 177:
				case 198:
					magicIcewall ();
					clearCoomand ();
					return true;
				case 155:
					this.magicIron ();
					clearCoomand ();
					return true;
				case 19:
					magicCure ();
					clearCoomand ();
					return true;
				}
				
			} else if (codecount >= 3) {
				switch (code & 63) {
				case 6:
				case 27:
				case 44:
				case 49:
					magicFireframe ();
					clearCoomand ();
					return true;
				}
				
			} else if (codecount >= 2) {
				switch (code & 15) {
				case 7:
				case 8:
				case 2:
				case 13:
					magicFire ();
					clearCoomand ();
					return true;
				}
			}
			
		}

		clearCoomand ();
		return false;

	}
	
	/// <summary>
	/// Every spell needs its magicBook entry or GM.DEBUG and runs only if GC.reduceBlood accepts
	/// the cost, 5 here; the fireball starts 0.7 above the hero and takes direction_code and the
	/// current attack point.
	/// </summary>
	private void magicFire(){
		if (this.GC.magicBook [0] || GM.DEBUG) {

			if (this.GC.reduceBlood (5)) {
				GC.playSE (17);
				GameObject parteObj = Instantiate (fireBall, this.transform.position + new Vector3 (0f, 0.7f, 0f), Quaternion.identity) as GameObject;
				parteObj.transform.parent = this.GC.UI3DCanvas.transform;
                parteObj.GetComponent<fireball>().initialize(direction_code,this.GC.attackPoint);
			}
		}
	}
	
	/// <summary>
	/// Costs 50 and restores 50 hp, capped at maxhp.
	/// </summary>
	private void magicCure(){
		if (this.GC.magicBook [1] || GM.DEBUG) {
			if (this.GC.reduceBlood (50)) {


				setMagicParticle ();

				this.GC.makeNumber (this.transform, "CURE", new Color (0.4f, 0.4f, 1f),true);
				cure (50);
				setMagicParticle ();
				this.GC.playSE (11);

			}
		}
	}
	
	/// <summary>
	/// Costs 20 and locks movement for 2 s; the flame is turned to the current facing.
	/// </summary>
	private void magicFireframe(){
		if (this.GC.magicBook [2] || GM.DEBUG) {
			if (this.GC.reduceBlood (20)) {
				this.canNotMove (2);
				this.GC.playSE (17);
				GameObject parteObj = Instantiate (this.fireframe, this.transform.position + new Vector3 (0f, 0.7f, 0f), Quaternion.identity) as GameObject;
				parteObj.name = "fireframe";
				parteObj.transform.localRotation = Quaternion.Euler (0, this.direction, 0);
			}
		}
		
	}
	
	/// <summary>
	/// Costs 50; while GC.magicIron is on, incoming damage is halved in attackedFromMonster and
	/// changeColor tints the hero.
	/// </summary>
	private void magicIron(){
		if (this.GC.magicBook [3] || GM.DEBUG) {
			if (this.GC.reduceBlood (50)) {

				setMagicParticle ();
			
				this.GC.magicIron.showMagic ();
				this.GC.playSE (11);
			}
		}
	}

	/// <summary>
	/// Costs 50; while GC.magicFloat is on, pits do not catch the hero and rafts are not boarded.
	/// </summary>
	private void magicFloat(){
		if (this.GC.magicBook [4] || GM.DEBUG) {
			if (this.GC.reduceBlood (50)) {
				
				setMagicParticle ();
				
				this.GC.magicFloat.showMagic ();
				this.GC.playSE (11);
			}
		}
	}
	
	/// <summary>
	/// Costs 30 and locks movement for 0.5 s; one wall of strength attackPoint*5 goes on each of
	/// the eight tiles around the hero, jittered by up to 0.2 units and tilted up to 15 degrees.
	/// </summary>
	private void magicIcewall(){
		if (this.GC.magicBook [5] || GM.DEBUG) {
			if (this.GC.reduceBlood (30)) {
				this.canNotMove (0.5f);
				this.GC.playSE (17);
				GameObject parteObj;
				for (int yy = y - 1; yy <= y + 1; yy++) {
					for (int xx = x - 1; xx <= x + 1; xx++) {
						if (x != xx || y != yy) {
							parteObj = Instantiate (this.icewall, new Vector3 (xx * 1.6f + UnityEngine.Random.Range(-0.2f,0.2f), 0f, yy * -1.6f+UnityEngine.Random.Range(-0.2f,0.2f)), Quaternion.identity) as GameObject;
							parteObj.GetComponent<icewall>().initialize(this.GC.attackPoint*5);
							parteObj.transform.localRotation = Quaternion.Euler(UnityEngine.Random.Range(-15f,15f),UnityEngine.Random.Range(-15f,15f),0);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Costs 50 and turns on GC.magicInvisible, which also darkens the tint in changeColor.
	/// </summary>
	private void magicInvisible(){
		if (this.GC.magicBook [6] || GM.DEBUG) {
			if (this.GC.reduceBlood (50)) {

				setMagicParticle ();

				this.GC.magicInvisible.showMagic ();
				this.GC.playSE (11);
			}
		}
	}
	
	/// <summary>
	/// Costs 150 and warps to the goal tile split from its flat index: with xsize 20, goalXY 65
	/// gives tile (5, 3).
	/// </summary>
	private void magicWarp(){
		if (this.GC.magicBook [7] || GM.DEBUG) {
			if (this.GC.reduceBlood (150)) {
				this.GC.playSE (15);
				this.warpTo(this.GC.newdungeon.map.goalXY % this.GC.newdungeon.map.xsize, this.GC.newdungeon.map.goalXY / this.GC.newdungeon.map.xsize, 0);
			}			
		}
	}
	
	/// <summary>
	/// Costs 100 and spawns the meteor effect for the hero's tile.
	/// </summary>
	private void magicMeteo(){
		if (this.GC.magicBook [8] || GM.DEBUG) {
			if (this.GC.reduceBlood (100)) {
				
				setMagicParticle ();
				
				this.GC.playSE (11);
				GameObject parteObj = Instantiate (meteoMagic, new Vector3 (0f, 0f, 0f), Quaternion.identity) as GameObject;
				parteObj.GetComponent<meteoMagic>().initialize(x,y);
			}
		}
	}

	private void  setMagicParticle(){
		Instantiate (magicParticle,new Vector3 (x * 1.6f, 0, -y * 1.6f),Quaternion.Euler(-90,0,0));
	}

	/// <summary>
	/// Sets attack so Update skips movement input, and clears it after the given seconds; the
	/// coroutine is kept in a GC.coroutines slot.
	/// </summary>
	private void  canNotMove(float time){
		attack = true;
		this.GC.coroutines [this.GC.coroutinesCounter ()] = this.StartCoroutine (canMove(time));
	}
	
	private IEnumerator canMove(float time){
		yield return new WaitForSeconds (time);
		attack = false;
	}
	
	//MOVE
	private void moveCharactor(float dir){
		// One step: moveCheck decides whether x or y changes, then the root tweens to the tile, or
		// onto the raft, over moveSpeed while the model hops 1.3 up in half that time. Any dir
		// other than 0, 90, 180 or 270, such as 999, leaves the tile as it is, so the call only
		// hops in place yet still runs JumpHighPosition and jumpEnd. A monster or boss in the way
		// is attacked inside moveCheck, and during an ice slide the model glides without hopping.
		Vector3 judgePosition = new Vector3 (0, 0, 0);
		switch ((int)dir) {
		case 180:
			lastDirection = new Vector3(0,0,-1);
			if(moveCheck(x,y+1)){
				y++;
			}
			break;
		case 270:
			lastDirection = new Vector3(-1,0,0);
			if(moveCheck(x-1,y)){
				x--;
			}
			break;
		case 90:
			lastDirection = new Vector3(1,0,0);
			if(moveCheck(x+1,y)){
				x++;
			}
			break;
		case 0:
			lastDirection = new Vector3(0,0,1);
			if(moveCheck(x,y-1)){
				y--;
			}
			break;
		}

		this.moving = true;
		if (this.onRaft) {
			LeanTween.moveLocal (this.gameObject, new Vector3 (raftObj.transform.localPosition.x, 0, raftObj.transform.localPosition.z), this.GC.playerStatus.moveSpeed).setEase (LeanTweenType.linear);
		} else {
			LeanTween.moveLocal (this.gameObject, new Vector3 (x * 1.6f, 0, -y * 1.6f), this.GC.playerStatus.moveSpeed).setEase (LeanTweenType.linear);
		}
		if (onIce != 2) {
			LeanTween.scale (player, new Vector3 (1f, 1.2f, 1f), this.GC.playerStatus.moveSpeed / 2).setEase (LeanTweenType.linear);
			LeanTween.moveLocal (player, new Vector3 (0, 1.3f, 0), this.GC.playerStatus.moveSpeed / 2).setEase (LeanTweenType.linear).setOnComplete (JumpHighPosition);
		} else {
			LeanTween.moveLocal (player, new Vector3 (0, 0, 0), this.GC.playerStatus.moveSpeed / 2).setEase (LeanTweenType.linear).setOnComplete (JumpHighPosition);
		}
	}
	
	
	/// <summary>
	/// Snaps the root back onto its tile over 0.05 s.
	/// </summary>
	private void attackEnd(){
		LeanTween.move (this.gameObject, new Vector3 (x * 1.6f, 0, -y * 1.6f), 0.05f).setEase (LeanTweenType.linear);
	}
	
	/// <summary>
	/// Runs at the top of the hop. A pit sends the model down to -2.1 and on to pitfallDead;
	/// otherwise nowMoving is cleared here, before landing, and the model drops over a quarter of
	/// moveSpeed. On a tile change eventPitfall clears, the left tile's after-event fires before
	/// the new tile's event, and lastxy moves on.
	/// </summary>
	private void JumpHighPosition(){

		if (this.GC.playerStatus.hp > 0) {

			int nowxy = x + y * this.GC.newdungeon.map.xsize;
			
			if (lastxy != nowxy) {
				this.eventPitfall = false;
			}
			
			LeanTween.scale (player, new Vector3 (1f, 1f, 1f), this.GC.playerStatus.moveSpeed / 2).setEase (LeanTweenType.linear);
			
			if (this.pitfall) {
				LeanTween.moveLocal (player, new Vector3 (0, -2.1f, 0), this.GC.playerStatus.moveSpeed / 2).setEase (LeanTweenType.linear).setOnComplete (pitfallDead);
			} else {
				nowMoving = false;
				LeanTween.moveLocal (player, new Vector3 (0, 0, 0), this.GC.playerStatus.moveSpeed / 4).setEase (LeanTweenType.linear).setOnComplete (jumpEnd);
			}
			
			GC.playSE (6);

			if (lastxy != nowxy) {
				if (this.GC.newdungeon.map.events [lastxy] != 0) {
					this.GC.checkAfterEvents (this.GC.newdungeon.eventTableData [this.GC.newdungeon.map.events [lastxy] - 1].getEventNum ());
				}
				checkEvent (nowxy);
			}
			lastxy = nowxy;
			moving = false;

		} else {
			// With hp gone the model is only reset to its local origin.
			this.player.transform.localPosition = new Vector3 (0, 0, 0);

		}
	}
	
	IEnumerator virtualWait(){
		yield return new WaitForSeconds (0.05f);
		virtualPadMove = false;
	}
	
	/// <summary>
	/// Advances the ice state: 3 becomes 0, 1 becomes 2, and 2 keeps sliding by stepping again in
	/// the same facing. The safe tile gx, gy is updated only on firm ground, the start dungeon
	/// saves the tile to config slots 0 and 1, and virtualPadMove is released 0.05 s later through
	/// virtualWait.
	/// </summary>
	private void jumpEnd(){
		checkTutrial ();
		
		if (onIce == 3) {
			onIce =0;
		}
		if (onIce == 1) {
			onIce = 2;
		}
		if (onIce == 2) {
			this.moveCharactor (this.direction);
		}
			
		if (!onRaft && !eventPitfall && this.onIce == 0 && !nowWarp && !lastMagicFloat) {
			gx = x;
			gy = y;
		}

		if (this.GC.nowStartDungeon) {
			GM.MyData.setConfig (0, x);
			GM.MyData.setConfig (1, y);
		}
		if (virtualPadMove ) {
			StartCoroutine(virtualWait());
		}
	}
	
	/// <summary>
	/// A fall costs 100 hp except in dungeon states 0 and 5, and state 5 shows a one-time dialogue
	/// instead. With hp left the hero is lifted out after 1.5 s and carried back to gx, gy through
	/// the fromPitformEnd chain, with nowWarp keeping damage away meanwhile.
	/// </summary>
	private void pitfallDead(){

		if (this.GC.dungeonStates != 0 && this.GC.dungeonStates != 5) {
			this.GC.playerStatus.hp -= 100;
			this.GC.setStatus ();
			this.BODY.GetComponent<Renderer> ().material.color = new Color(1,0,0);				
			LeanTween.color (this.BODY,baseCol, 0.1f);
			iTween.ShakePosition(this.playerGroup,iTween.Hash("x",0.15f,"y",0.15f,"time",0.2f));
			this.GC.makeNumber (this.transform, "100", new Color (1f, 0.25f, 0f));
		}

		if (this.GC.dungeonStates == 5 && !tutrialFall) {
			tutrialFall = true;
			this.GC.viewDialogue (this.GC.newdungeon.eventTableData [7].getEventNum (), 0);
		}

		if (this.GC.playerStatus.hp <= 0) {
			this.GC.playerStatus.hp = 0;
			this.nowMoving = false;
			this.dead ();
		} else {
			onIce = 0;
			GC.playSE (32);

			GameObject parteObj = Instantiate (bloodParticle, new Vector3 (this.player.transform.position.x, 2, this.player.transform.position.z), Quaternion.identity) as GameObject;

			this.nowWarp = true;
			StartCoroutine (reTryFromPitfall ());
		}
	}
	
	private IEnumerator reTryFromPitfall(){
		yield return new WaitForSeconds (1.5f);
		LeanTween.moveLocal (this.player, new Vector3 (0, 1.6f, 0), 0.5f).setEase (LeanTweenType.linear).setOnComplete (this.fromPitformEnd1);
	}
	public void fromPitformEnd1(){
		LeanTween.moveLocal (this.gameObject, new Vector3 (this.gx * 1.6f, 0, -this.gy * 1.6f), 0.8f).setEase (LeanTweenType.easeInOutQuad).setOnComplete (this.fromPitformEnd2);
	}
	public void fromPitformEnd2(){
		LeanTween.moveLocal (this.player, new Vector3 (0, 0, 0), 0.4f).setEase (LeanTweenType.linear).setOnComplete (this.fromPitformEnd3);
		
	}
	public void fromPitformEnd3(){
		LeanTween.scale (player, new Vector3 (1f, 0.7f, 1f), 0.1f).setEase (LeanTweenType.easeOutQuad).setOnComplete (this.fromPitformEnd4);
	}	
	public void fromPitformEnd4(){
		GC.playSE (6);
		LeanTween.moveLocal (this.player, new Vector3 (0, 0, 0), 0.2f).setEase (LeanTweenType.linear).setOnComplete (this.fromPitformEnd5);
		LeanTween.scale (player, new Vector3 (1f, 1f, 1f), 0.2f).setEase (LeanTweenType.easeInQuad);	
	}	
	/// <summary>
	/// Ends the return: tile, tile index and every movement flag are reset so the next input starts
	/// clean.
	/// </summary>
	public void fromPitformEnd5(){
		nowMoving = false;
		nowWarp = false;		
		x = gx;
		y = gy;
		this.onRaft = false;
		pitfall = false;
		lastxy = x + y * this.GC.newdungeon.map.xsize;
		moving = false;
		virtualPadMove = false;
	}

	/// <summary>
	/// Set when float magic saved a step over a pit, so jumpEnd does not record that pit as the
	/// safe tile.
	/// </summary>
	private bool lastMagicFloat = false;
	private int tempmonID;
	private GameObject ColligionBoos;
	private Vector3 offsetRay;
	private int monattckLeanID;

	//moveCheck
	private int layerMask;
	/// <summary>
	/// Decides whether tile (x, y) can be entered and deals with what blocks it; the parameters
	/// shadow the hero's own x and y, and tiles outside the map are never entered. monsterXY holds
	/// -1 for empty, a monster index below 10000, which is attacked unless vanishing and returns at
	/// once, or a value of 10000 or more, which only blocks.
	/// </summary>
	private bool moveCheck(int x, int y){
		lastMagicFloat = false;
		bool canmove = false;
		this.nowDeffece = false;
		if (x >= 0 && x < this.GC.newdungeon.map.xsize && y >= 0 && y < this.GC.newdungeon.map.ysize) {
			canmove = this.GC.newdungeon.map.walkable[x + y * this.GC.newdungeon.map.xsize];
			tempmonID = this.GC.newdungeon.map.monsterXY [this.GC.newdungeon.map.xsize * y + x];
			
			if (tempmonID != -1 && this.GC.newdungeon.map.monsterXY [this.GC.newdungeon.map.xsize * y + x] < 10000) {
				if(this.GC.newdungeon.monster[tempmonID] != null&& !this.GC.newdungeon.monster[tempmonID].vanishing){
					canmove = false;
					onIce = 0;
					Attack (tempmonID,true);
					return false;
				}
			} else if(tempmonID >= 10000) {
				canmove = false;
				onIce = 0;
			}
			// On a blocked tile boxes may be pushed (not while on ice), and a pit is entered and
			// sets pitfall unless the dungeon is cleared or float magic is on; when no box moved,
			// the blocked tile's event fires.
			bool t = false;
			if (!canmove) {
				if (onIce == 0) {
					for (int i = 0; i < this.GC.newdungeon.boxes.Count; i++) {
						t = this.GC.newdungeon.boxes [i].moveCheck (x, y, (int)direction);
						if (t) {
							break;
						}
					}
				}

				if (!attack && this.GC.newdungeon.map.pitfall [x + y * this.GC.newdungeon.map.xsize]) {
					if (this.GC.newdungeon.dungeonClear) {
						canmove = false;
					} else {
                        canmove = true;
						pitfall = true;
						if (GC.magicFloat.nowOn) {
							pitfall = false;
							lastMagicFloat = true;
						}
					}
				}

				if (t) {
					canmove = true;
				} else {
					checkEvent (x + y * this.GC.newdungeon.map.xsize);
				}
			}
			
			// Entering ice from firm ground sets 1 if the step succeeds and 3 if blocked; while
			// sliding, a blocked step sets 3, and so does any step onto non-ice, so jumpEnd ends
			// the slide.
			if (this.GC.newdungeon.map.ice [x + y * this.GC.newdungeon.map.xsize]) {
				if (onIce == 0) {
					if (canmove) {
						onIce = 1;
					} else {
						onIce = 3;
					}
				} else {
					if (!canmove) {
						onIce = 3;
					}
				}
			} else {
				if (onIce > 0) {
					onIce = 3;
				}
			}
		}

		if (canmove) {
			onRaft = false;
		}
		
		// The facing ray tilts 0.3 upward and, like the second one, only hits the BossRaft layer
		// set in initPosition. A raft hit boards it and makes the step valid even over a pit
		// unless float magic is on; a living boss, or a boss part leading to its head, is attacked
		// instead of entered. The second ray starts one unit behind the hero, reaches 3 units and
		// only checks for bosses.
		Vector3 dir;
		switch ((int)this.direction) {
		case 180://Down
			dir = new Vector3 (0, 0.3f, -1);
			offsetRay = new Vector3(0,0,1);
			break;
		case 270://LEFT
			dir = new Vector3 (-1, 0.3f, 0);
			offsetRay = new Vector3(1,0,0);
			break;
		case 90://RIGHT
			dir = new Vector3 (1, 0.3f, 0);
			offsetRay = new Vector3(-1,0,0);
			break;
		case 0://UP
			dir = new Vector3 (0, 0.3f, 1);
			offsetRay = new Vector3(0,0,-1);
			break;
		default:
			dir = new Vector3(0,0.5f,0);
			offsetRay = new Vector3(0,0,0);
			break;
		}
		
		RaycastHit hit=new RaycastHit();
		
		
		if (Physics.Raycast (this.transform.position, dir, out hit,2, this.layerMask)) {

				Debug.Log(hit.transform.gameObject.name);
				switch (hit.collider.tag) {
				case "raft":
					if (!GC.magicFloat.nowOn) {
						raftObj = hit.transform.gameObject;
						onRaft = true;
						canmove = true;
						pitfall = false;
					}
					break;
				case "boss":
					ColligionBoos = hit.transform.root.transform.FindChild ("bs").gameObject;
					if (ColligionBoos.GetComponent<bossController> ().hp > 0) {
						canmove = false;
						onIce = 0;
						pitfall = false;
						Attack (0, false);
					}
					break;
				case "bossOp":

					ColligionBoos = hit.transform.gameObject.GetComponent<boss2ball> ().Head;
					if (ColligionBoos.GetComponent<bossController> ().hp > 0) {
						canmove = false;
						pitfall = false;
						onIce = 0;
						Attack (0, false);
					}
					break;
				}
		} else if(Physics.Raycast(this.transform.position+offsetRay,dir,out hit,3,this.layerMask)){
			switch (hit.collider.tag) {
			case "boss":
				ColligionBoos = hit.transform.root.transform.FindChild ("bs").gameObject;
				if (ColligionBoos.GetComponent<bossController> ().hp > 0) {
					canmove = false;
					pitfall = false;
					onIce = 0;
					Attack (0, false);
				}
				break;
			case "bossOp":
				ColligionBoos = hit.transform.gameObject.GetComponent<boss2ball> ().Head;
				if (ColligionBoos.GetComponent<bossController> ().hp > 0) {
					canmove = false;
					pitfall = false;
					onIce = 0;
					
					Attack (0, false);
				}
				break;
			}
		}

		return canmove;
	}

	
	/// <summary>
	/// Locks input through attack, raises the weapon and strikes after attackWaitBefore; id is a
	/// monster index when normal is true, otherwise the boss held in ColligionBoos is hit.
	/// </summary>
	private void Attack(int id,bool normal){
		this.attack = true;
		this.animatorBody.SetBool ("isPrepare", true);
		LeanTween.rotateLocal (this.armObj, new Vector3 (0, 180, 180), 0.1f);
		this.StartCoroutine (beforAttack (id,normal));
		GC.playSE (16);
	}
	
	private IEnumerator beforAttack(int id,bool normal){
		yield return new WaitForSeconds (this.GC.playerStatus.attackWaitBefore);
		if (this.GC.nowPlaying) {
			this.animatorBody.SetBool ("isAttack", true);
			LeanTween.rotateLocal (this.armObj, new Vector3 (270, 180, 180), 0.1f);
			
			// A crit happens with chance criticalPoint in 100 and multiplies by 1.5 to 2;
			// attackPoint 40 with 1.75 deals 70, and any multiplier other than 1 marks the hit as
			// critical.
			float crit = 1f;
			if(UnityEngine.Random.Range(0,100)<GC.criticalPoint){
				crit = UnityEngine.Random.Range(1.5f,2f);
			}

			if (normal) {
                this.GC.newdungeon.monster[id].attackedFromPlayerWeapon(((int)(this.GC.attackPoint*crit)), this.direction, (!(crit==1) ));
			} else {
				this.ColligionBoos.GetComponent<bossController> ().attackedFromPlayerWeapon(((int)(this.GC.attackPoint*crit)), this.direction, (!(crit==1) ));
			}
			this.StartCoroutine (endAttack ());
		}
	}
	
	/// <summary>
	/// The lock is released only if still playing after attackWaitAfter; the animation flags reset
	/// either way.
	/// </summary>
	private IEnumerator endAttack(){
		yield return new WaitForSeconds (this.GC.playerStatus.attackWaitAfter);
		if (this.GC.nowPlaying) {
			this.attack = false;
		}
		this.animatorBody.SetBool ("isAttack", false);
		this.animatorBody.SetBool ("isPrepare", false);
	}
	
	/// <summary>
	/// Particle hits are told apart by the emitter's name; a boss4wave does no damage when a touch
	/// has been held over 0.1 s while facing up.
	/// </summary>
	public void OnParticleCollision(GameObject other){
		switch (other.name) {
		case "firemagic":
			this.attackedFromMonster(5);
			break;
		case "icemagic":
			this.attackedFromMonster(7);
			break;
		case "boss4fire":
			this.attackedFromMonster(UnityEngine.Random.Range(5,10));
			break;
		case "boss4wave":
			if (this.tapTime > 0.1f && this.tapOn && this.direction == 0) {
				GC.makeNumber(this.transform,"0",new Color(1,1,0));
			} else {
				this.attackedFromMonster(UnityEngine.Random.Range(25,30));
			}
			break;
		default:
			break;
		}
	}
	
	public void poisonAttacked(float t){
		this.poisonView.GetComponent<poisonView> ().showPoison (t);	
	}
	
	public void poisonDamege(int ap){
		this.attackedFromMonster (ap,-98);
	}
	
	public void attackedFromMonster(int ap){
		this.attackedFromMonster (ap, -99);	
	}

	/// <summary>
	/// An arrow from the faced direction is blocked outright while defending with a shield whose
	/// cut rate is not 1; anything else is ordinary damage.
	/// </summary>
	public void attackedFromArrow(int ap,float rot){
		if (!slidemove && nowDeffece && direction == rot && shieldCutRate !=1) {
				GC.playSE (35);
		}else{
			attackedFromMonster (ap, rot);	
		}
	}

	private float tempDF;

	//Damege
	
	public void attackedFromMonster(int ap,float rot){	



		// rot is the attacker's direction, or -99 for undirected monster hits and -98 for poison;
		// iron halves ap first with integer division, so 7 becomes 3. Nothing happens during a
		// warp or pause, outside play, at hp 0 or after clearing, and poison does not cancel the
		// portal stone.
		if (this.GC.magicIron.nowOn) {
			ap = ap / 2;
		}

		if (!this.nowWarp && !this.GC.pause && this.GC.nowPlaying) {

			if (GC.nowPotalStone && rot != -98) {
				GC.potalStoneCancel ();
			}

			// Directed hits are dodged with chance speed in 100. Defending while not sliding and
			// facing rot applies shieldCutRate, and the undirected kinds take ap as given.
			if(UnityEngine.Random.Range(0,100) < this.GC.playerStatus.speed && rot!=-99 && rot!=-98){
				this.GC.playSE(18);
				this.GC.makeNumber(this.transform,"DODGE",new Color(1,1,0));
			}else{
				if (this.GC.playerStatus.hp > 0 && !this.GC.newdungeon.dungeonClear) {
					if (!slidemove && nowDeffece && direction == rot) {
						tempDF = shieldCutRate;
						this.GC.playSE(49);
					}else{
						tempDF = 1;
						this.GC.playSE(19);
					}

					if (!this.GC.nowStartDungeon) {
						if (rot == -99 || rot == -98) {
								ap = ap;
						} else {
							// Directed damage is ap*cut*deffencePoint/100, truncated, minus a
							// random integer from half of equip_deffence up to one below it,
							// floored at 0; ap 20, cut 0.5, deffencePoint 80 and equip_deffence 6
							// give 8 minus 3 to 5. In the start dungeon hp is not reduced.
							ap = ((int)(ap * tempDF * (this.GC.deffencePoint / 100f))) - UnityEngine.Random.Range ((int)(this.GC.equip_deffence * 0.5f), this.GC.equip_deffence);
							if (ap < 0) {
								ap = 0;
							}
						}
						this.GC.playerStatus.hp -= ap;
					}

					changeColor();
					this.BODY.GetComponent<Renderer> ().material.color = new Color (1, 0, 0);		
					LeanTween.color (this.BODY, baseCol, 0.1f);
					iTween.ShakePosition (this.playerGroup, iTween.Hash ("x", 0.15f, "y", 0.15f, "time", 0.2f));
					this.GC.makeNumber (this.transform, ap.ToString (), new Color (1f, 0.25f, 0f));
					// Undirected monster hits spawn no blood effect.
					if (rot != -99) {
						Instantiate (bloodAttackedParticle, new Vector3 (base.transform.position.x, 2, base.transform.position.z), Quaternion.Euler(0,rot+180,0));
					}
					// In state 5, hp at 0 becomes a heal through tutrialCureDone, with the
					// dialogue shown only the first time; elsewhere the hero dies.
					if (this.GC.playerStatus.hp <= 0) {
						if(this.GC.dungeonStates == 5){
							if(!tutrialCure){
								this.GC.viewDialogue(this.GC.newdungeon.eventTableData[6].getEventNum(),0);
								tutrialCure = true;
								StartCoroutine(tutrialCureDone(0.35f));
							}else{

								StartCoroutine(tutrialCureDone(0.01f));
							}
						}else{
						this.GC.playerStatus.hp = 0;
						this.nowMoving = false;
						this.dead ();
						}
					}
				
					this.GC.setStatus ();					
				}
			}
		}
	}

	/// <summary>
	/// hp is zeroed before cure, so the hero ends at 80, or at maxhp if that is lower.
	/// </summary>
	public IEnumerator tutrialCureDone(float tm){
		yield return new WaitForSeconds (tm);
		this.GC.playerStatus.hp = 0;
		this.cure(80);
		this.GC.playSE(11);
		this.GC.setStatus ();
	}

	private float checlTime = 0;
	/// <summary>
	/// Logs the flags that gate input once more than 3 s of calls have built up, when dungeonStates
	/// is above 0.
	/// </summary>
	private void checkMoveFlag(){
		checlTime += Time.deltaTime;
		if(checlTime > 3 && this.GC.dungeonStates > 0){
			Debug.Log ("<< checkMoveFlag >>"+
			"1:"+this.GC.nowPlaying+
			" 2:"+GC.panelActive+
			" 3:"+this.GC.dialogueON+
			" 4:"+this.GC.pause+
			" 5:"+this.attack+
			" 6:"+this.nowMoving+
			" 7:"+this.playPadOn+
			" HP:"+this.GC.playerStatus.hp);
			checlTime = 0;
		}
	}
	
	/// <summary>
	/// These hits drain dungeonTime instead of hp, by ap/10, so ap 50 removes 5; going below 0
	/// clamps it and kills the hero.
	/// </summary>
	public void bloodAttackedFromMonster(int ap,int dir,Transform t){
		if(this.GC.playerStatus.hp > 0){
			this.GC.makeNumber (t, "+"+ap.ToString(), new Color (1f, 0f, 0f));
			GC.dungeonTime -= ap/10f;
			iTween.ShakePosition(this.playerGroup,iTween.Hash("x",0.15f,"y",0.15f,"time",0.2f));
			
			Instantiate (bloodAttackedParticle,new Vector3(base.transform.position.x,2,base.transform.position.z),Quaternion.Euler(0,dir+180,0));
			
			GC.playSE(60);
			if(GC.dungeonTime < 0){
				GC.dungeonTime = 0;
				this.nowMoving = false;
				dead();
				this.GC.setStatus ();					
			}
		}
	}

	/// <summary>
	/// Only the raft being ridden matters; leaving it checks the current tile for a pit.
	/// </summary>
	public void raftFall(GameObject r){
		if (raftObj == r) {
			onRaft = false;
			pitaFallCheck ();
		}
	}

	/// <summary>
	/// Falls only while playing, not already falling, on a pit tile, off any raft and without float
	/// magic; iTween calls pitfallDead by name on this object when the sink ends.
	/// </summary>
	public void pitaFallCheck(){
		if (GC.nowPlaying && !pitfall && this.GC.newdungeon.map.pitfall [x + y * this.GC.newdungeon.map.xsize] && !this.onRaft && !GC.magicFloat.nowOn) {
			iTween.MoveTo (player, iTween.Hash ("y", -2.1f, "easeType", "linear", "time", 0.15f, "islocal", true, "oncomplete", "pitfallDead", "oncompletetarget", this.gameObject));
			pitfall = true;
		}
	}
	
	
	public void magicFloatStart(){
	}
	/// <summary>
	/// When float ends, a ray from 1.4 below the root, reaching 2 units up, looks for a raft to
	/// board; without one the current tile is checked for a pit.
	/// </summary>
	public void magicFloatEnd(){
		Vector3 dir = new Vector3 (0, 1, 0);
		RaycastHit hit=new RaycastHit();
		if (Physics.Raycast (this.transform.position-new Vector3(0,1.4f,0), dir, out hit,2)) {
				Debug.Log(hit.transform.gameObject.name);
				switch (hit.collider.tag) {
				case "raft":
					raftObj = hit.transform.gameObject;
					onRaft = true;
					LeanTween.move(this.gameObject,new Vector3(raftObj.transform.position.x,0,raftObj.transform.position.z),GC.playerStatus.moveSpeed).setEase(LeanTweenType.linear);
					break;
				}
		}
		if (!onRaft) {
			pitaFallCheck();
		}
	}
	
	//KILLED
	
	public void dead(){

		// Acts only while playing and only when no step animation runs, so callers clear nowMoving
		// first. State 2 with time left ends the super-dimension run after 0.8 s, states 3 and 5
		// return at once, and otherwise gameOver gets 1.3, or 0.5 after a pit fall, while the body
		// flattens and blood plays at height 1.5 or 0.1.
		if(this.GC.nowPlaying){
			this.playPad.active = false;	
			if (!this.nowMoving) {
				this.GC.playSE (20);
				this.GC.nowPlaying = false;
				this.GC.playerStatus.hp = 0;
				float bloodY = 1.5f;
				if (this.GC.dungeonStates == 2 && this.GC.dungeonTime > 0) {
					this.StartCoroutine (endSD ());
				} else if (this.GC.dungeonStates == 3 || this.GC.dungeonStates == 5) {
					this.GC.returnSuperDimension ();
				} else {				
					if (!pitfall) {
						bloodY = 1.5f;
						if (!this.GC.newdungeon.dungeonClear) {
							this.GC.gameOver (1.3f);
						}
					} else {
						bloodY = 0.1f;
						if (!this.GC.newdungeon.dungeonClear) {
							this.GC.gameOver (0.5f);
						}
					}
						
					LeanTween.scale (this.player, new Vector3 (1.3f, 0.1f, 1.3f), 0.3f).setEase (LeanTweenType.linear);
					this.blood.transform.position = new Vector3 (this.transform.position.x, bloodY, this.transform.position.z);
					this.blood.SetActive (true);
					this.blood.GetComponent<ParticleSystem> ().Play ();
				}
			}
		}
	}

	/// <summary>
	/// Removes tempSDitem from GC.getItem when set, flags dropMessage, restores lastHPbeforeSD and
	/// returns from the super dimension.
	/// </summary>
	public IEnumerator endSD(){
		yield return new WaitForSeconds (0.8f);
		if (this.GC.newdungeon.tempSDitem != null) {
			this.GC.getItem.Remove (this.GC.newdungeon.tempSDitem);
			this.GC.dropMessage = true;
		}
		this.GC.playerStatus.hp = this.GC.lastHPbeforeSD;
		this.GC.returnSuperDimension ();
	}

	/// <summary>
	/// Warps straight to warpID's x and y with no search for a free tile.
	/// </summary>
	public void warpToID(Vector3 warpID,int method){
		nowWarp = true;
		nowMoving = true;
		this.StartCoroutine (warpDirect((int)warpID.x,(int)warpID.y));
	}


	
	/// <summary>
	/// Tries the nine offsets in checkX and checkY around the target in order and takes the first
	/// tile with no monster and walkable ground, falling back to offset 0. Indices are not
	/// range-checked, so the target and its neighbours must lie inside the map.
	/// </summary>
	public void warpTo(int toX,int toY,int method){
		nowWarp = true;
		nowMoving = true;
		int ab = 0;
		for (ab = 0; ab < 9; ab++) {
			if(this.GC.newdungeon.map.monsterXY [toX + this.GC.newdungeon.checkX [ab] +(toY + this.GC.newdungeon.checkY [ab])* this.GC.newdungeon.map.xsize] == -1
			   && this.GC.newdungeon.map.walkable[toX + this.GC.newdungeon.checkX [ab] + (toY + this.GC.newdungeon.checkY [ab])* this.GC.newdungeon.map.xsize]){
				break;
			}
		}
		if (ab >= this.GC.newdungeon.checkX.Length) {
			ab = 0;
		}
		toX = toX + this.GC.newdungeon.checkX [ab];
		toY = toY + this.GC.newdungeon.checkY [ab];
	
		this.StartCoroutine (warpDirect(toX,toY));
	}

	/// <summary>
	/// After 0.06 s the hero flies a path whose two middle points are the same spot 10 units up,
	/// halfway between the tiles. The flight lasts distance/10 seconds but at least 1.5, so a
	/// 30-tile jump takes 3 s and spins 360*3*5 = 5400 degrees; x and y change at the start, while
	/// lastxy and the flags follow in warpEnd.
	/// </summary>
	private IEnumerator warpDirect(int toX,int toY){
		yield return new WaitForSeconds (0.06f);
		Vector3[] warpPath = new Vector3[4];
		warpPath[0] = this.gameObject.transform.position;
		warpPath[1] = new Vector3 (((toX - x) / 2f + x) * 1.6f, 10f, ((toY - y) / 2f + y) * 1.6f*-1);
		warpPath[2] = warpPath[1];
		warpPath[3] = new Vector3 (toX * 1.6f, 0, toY*1.6f*-1);
		float jtm = Mathf.Sqrt (Mathf.Pow (toX - x, 2) + Mathf.Pow (toY - y, 2)) / 10f;
		if (jtm < 1.5f) {
			jtm = 1.5f;
		}
		LeanTween.move (this.gameObject, warpPath, jtm).setEase (LeanTweenType.easeOutSine);
		LeanTween.rotate (this.gameObject, new Vector3(0,direction+360*Mathf.CeilToInt(jtm)*5,0), jtm).setOnComplete (warpEnd);
		x = toX;
		y = toY;
		warpPath = null;
	}
	
	public void warpEnd(){
		lastxy = x + y * this.GC.newdungeon.map.xsize;
		nowWarp = false;
		nowMoving = false;
	}

	/// <summary>
	/// Lifts the hero 50 units while spinning six turns over 2 s; nowMoving and nowWarp stay set
	/// afterwards.
	/// </summary>
	public void portalStoneAnime(){
		nowWarp = true;
		nowMoving = true;
		LeanTween.move (this.gameObject, new Vector3 (x * 1.6f, 50, y*1.6f*-1), 2f).setEase (LeanTweenType.easeOutSine);
		LeanTween.rotate (this.gameObject, new Vector3(0,2160,0), 2f);
	}

	/// <summary>
	/// If the first checkX/checkY offset does not give a free walkable tile, the hero is moved to
	/// the first one that does, or to offset 0 when none fits, and snapped there without animation.
	/// </summary>
	public void checkPosition(){
		
		int ox = x;
		int oy = y;
		int ab = 0;
		for (ab = 0; ab < 9; ab++) {
			if(this.GC.newdungeon.map.monsterXY [x + this.GC.newdungeon.checkX [ab] +(y + this.GC.newdungeon.checkY [ab])* this.GC.newdungeon.map.xsize] == -1
			   && this.GC.newdungeon.map.walkable[x + this.GC.newdungeon.checkX [ab] + (y + this.GC.newdungeon.checkY [ab])* this.GC.newdungeon.map.xsize]){
				break;
			}
		}

		if (ab != 0) {

			if (ab >= this.GC.newdungeon.checkX.Length) {
				ab = 0;
			}
			x = x + this.GC.newdungeon.checkX [ab];
			y = y + this.GC.newdungeon.checkY [ab];
			lastxy = x + y * this.GC.newdungeon.map.xsize;
			this.transform.position = new Vector3 (x * 1.6f, 0, y * 1.6f * -1);
			this.transform.localScale = new Vector3 (1f, 1f, 1f);

			this.player.transform.localPosition = new Vector3 (0, 0, 0);
		}
		
	}
	/// <summary>
	/// events holds a 1-based row of eventTableData, with 0 meaning no event.
	/// </summary>
	public void checkEvent(int xy){
		if(this.GC.newdungeon.map.events [xy] != 0){
			this.GC.actionEvent (this.GC.newdungeon.eventTableData[this.GC.newdungeon.map.events[xy]-1].getEventNum());
		}
	}
	private GameObject BODY;
	/// <summary>
	/// 0 off ice, 1 just stepped onto ice, 2 sliding, 3 slide ending at the next landing.
	/// </summary>
	private int onIce=0;
	private GameObject bloodplane;
	private GameObject bloodParticle;
	private GameObject bloodAttackedParticle;
	private GameObject magicParticle;
	private GameObject blood;
	private GameObject resurrectPoll;
	private GameObject resurrectwing;
	
	private float touchAreaUnder;
	private float touchAreaExceptBackpack;
	private float touchAreaTop;
	private Vector2 virtualPadPos;
	private Vector2 backPackPosition;

	/// <summary>
	/// Set when a keyboard, pad or slide step starts and cleared 0.05 s after it lands, so a held
	/// key or button gives one step per hop.
	/// </summary>
	private bool virtualPadMove;

	private GameObject fireBall;
	private GameObject fireframe;
	private GameObject icewall;
	private GameObject meteoMagic;

	/// <summary>
	/// HP is capped at maxhp, so hp 90 with maxhp 100 and cure 50 gives 100, while the popup still
	/// shows the amount asked for.
	/// </summary>
	public void cure(int curepoint){
		this.GC.playerStatus.hp = (this.GC.playerStatus.hp + curepoint > this.GC.playerStatus.maxhp) ? this.GC.playerStatus.maxhp : this.GC.playerStatus.hp + curepoint;
		this.GC.makeNumberPos (new Vector3 (-420, 520, 0), "+" + curepoint, new Color (0, 0.45f, 1), true);
	}

	private cameraTarget cameraTargetRef;
	private camera cameraRef;
	private bool presChar;
	public GameObject VirtualPad;
	private float screenRacio;
	private Vector2 plscr;
	/// <summary>
	/// 0 means no shield; animatorShield is only used when this is not 0.
	/// </summary>
	private int shield = 0;
	private main mainRef;
	
	public GameObject playPad;
	public GameObject playPad_left;
	public GameObject playPad_down;
	public GameObject playPad_right;
	public GameObject playPad_up;
	private Vector2 playPadpos;
	private GameObject armObj;
	public Canvas GUIcanvas;
	
	private float virtualPadWidth;
}
