/*
 * Blast volume of a bomb: initialize grows it by tweening its local scale over 0.1 s, and each
 * collider that enters is damaged or triggered according to its tag.
 */
using UnityEngine;

public class itemBomCollision : MonoBehaviour {

	private int bomID;
	private int damage=150;
	// Use this for initialization
	void Start () {
	
	}

	public void initializeMeteo(int damage){
		this.damage = damage;
		initialize ();

	}
	public void initialize( int damage){
		this.damage = damage;
		initialize ();
	}
	
	public void initialize(){
		iTween.ScaleTo(gameObject,iTween.Hash("x",2.8f,"z",2.8f,"y",2,"easeType", "easeOutQuad", "time",0.1,"islocal",true));
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider other) 
	{
		// A random id is drawn on first contact (0 means not yet drawn) and is then passed with
		// every boss hit from this same blast.
		if(bomID == 0) bomID = Random.Range(1,99999);
		if( other.gameObject.CompareTag("monster")){
			// Monsters take double damage, while the player takes the plain value through
			// attackedFromMonster.
			other.SendMessage("attackedFromPlayer",damage*2);
		}else if( other.gameObject.CompareTag("boss") ){
			other.transform.root.transform.FindChild("bs").gameObject.GetComponent<bossController>().attackedFromBom(damage,bomID);
        }else if (other.gameObject.CompareTag("bossOp"))
        {
            other.gameObject.GetComponent<boss2ball>().Head.GetComponent<bossController>().attackedFromBom(damage, bomID);
        }else if( other.gameObject.CompareTag("Player")){
			other.SendMessage("attackedFromMonster",damage);
		}else if( other.gameObject.CompareTag("brokable")){
			other.SendMessage("broke");
		}else if( other.gameObject.CompareTag("icebox")){
			other.SendMessage("broke",-1);
		}else if( other.gameObject.CompareTag("box")){
			// Boxes are sent this blast's transform together with the push message.
			other.SendMessage("push",transform);
		}
	}
}
