/*
 * Arrow projectile that flies at a fixed speed along one of four headings and reacts to the first
 * thing it hits. The owner flags decide whom it may harm: player arrows skip the player, monster
 * arrows skip monsters, and trap arrows set through setDamege skip neither. Hits on creatures,
 * bosses, walls, switches and ice boxes end the arrow by sinking it and destroying it one second
 * later.
 */
using UnityEngine;

public class itemArrow : MonoBehaviour {
	private int direction;
	private int reverseDir;
	private int damage;
	private bool active;
	private Vector3 moveDiff;
	private gameController GC;
	private bool isPlayers;
	private bool isMonsters;
	// Use this for initialization
	void Start () {
	
	}

	public void initialize(int direction){
		isPlayers = true;    isMonsters = false;
		active = true;
		damage = 10;
        GC = GameObject.Find("gameController").GetComponent<gameController>();
		// Codes 1000–1003 map onto the four angles. Each case also sets reverseDir, the opposite
		// angle handed to the player when hit. Any other value leaves moveDiff at zero, so the
		// arrow does not move.
		switch(direction){
            case 1000: 
			case 180: 
				// 22 units per second along -z for heading 180.
				moveDiff = new Vector3(0, 0, -22f); direction = 180; reverseDir = 0;
				break;
            case 1001: 
			case 270: 
				moveDiff = new Vector3(-22f, 0, 0); direction = 270; reverseDir = 90;
				break;
            case 1003: 
			case  90: 
				moveDiff = new Vector3( 22f, 0, 0); direction =  90; reverseDir = 270;
				break;
            case 1002: 
			case   0: 
				moveDiff = new Vector3(0, 0, 22f);  direction =   0; reverseDir = 180;
				break;
			default:break;
		}
		this.direction = direction;
		transform.eulerAngles = new Vector3 (0, direction, 0);
	}
	//Playerの矢攻撃力
	public void setPlayerAttackPoint(int damage){
		this.damage = damage;
		isMonsters = false;  isPlayers=true;
	}
	//トラップはガードされない。
	public void setDamege(int damage){
		// Only isPlayers is cleared; isMonsters keeps its earlier value, which is false after
		// initialize.
		this.damage = damage;
		isPlayers=false;
	}
	public void setFromMonster(int damage){
		this.damage = damage;
		isMonsters=true; isPlayers=false;
	}
	// Update is called once per frame
	void Update () {
		if (active && !GC.pause)transform.position += moveDiff*Time.deltaTime;
	}

	void OnTriggerEnter(Collider other) 
	{
		// endArrow clears active, so colliders touched during the sinking animation are ignored.
		if(!active)return;
		if( other.gameObject.CompareTag("monster") && !isMonsters){
			other.SendMessage("attackedFromPlayerArrow",(float)damage);
			endArrow();
		}else if (other.gameObject.CompareTag("boss")) {
            other.transform.root.transform.FindChild("bs").gameObject.GetComponent<bossController>().attackedFromPlayerArrow(damage);
			endArrow();
        }else if (other.gameObject.CompareTag("bossOp"))
        {
            other.gameObject.GetComponent<boss2ball>().Head.GetComponent<bossController>().attackedFromPlayerArrow(damage);
            endArrow();
        }else if(other.gameObject.CompareTag("Player") && !isPlayers){
			other.GetComponent<playerController>().attackedFromArrow(damage,reverseDir);
			endArrow();
		}else if(other.gameObject.CompareTag("mapchips") || other.gameObject.CompareTag("brokable") || other.gameObject.CompareTag("event")){
			// The impact sound plays only within GM.SOUNDDISTANCE of the player; endArrow runs
			// either way.
			if(Vector3.Distance(GC.player.transform.position , transform.position) <= GM.SOUNDDISTANCE)GC.playSE(35);endArrow();
		}else if(other.gameObject.CompareTag("switch")){
			other.SendMessage("hitArrow");endArrow();
		}else if(other.gameObject.CompareTag("icebox")){
			other.SendMessage("broke",-1);endArrow();
		}
	}

	private void endArrow(){
		iTween.MoveTo(gameObject, iTween.Hash("y", -3, "easeType", "easeOutQuad", "time", 0.4));
		Destroy (gameObject, 1);
		active = false;
	}

}
