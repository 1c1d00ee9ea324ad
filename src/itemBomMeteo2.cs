/*
 * Meteor impact blast aimed at enemies: it has the same 0.1 s growth and 0.5 s lifetime as the
 * player-harming blast. It damages monsters and bosses and breaks brokable objects, but never
 * touches the player.
 */
using UnityEngine;

public class itemBomMeteo2 : MonoBehaviour {

	private int bomID;
	private int damage=500;

	// Use this for initialization
	void Start () {
	
	}
	public void initializeMeteo(int damage){
		this.damage = damage;
		gameObject.SetActive(true);
		initialize ();
	}
	
	public void initialize(){
		
		GameObject child = gameObject.transform.FindChild ("bom_fbx").gameObject;
		iTween.ScaleTo(child,iTween.Hash("x",2.8f,"z",2.8f,"y",2,"easeType", "easeOutQuad", "time",0.1,"islocal",true));
		Destroy (gameObject,0.5f);
		Destroy (this,0.5f);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnTriggerEnter(Collider other) 
	{
		// One random id per blast, drawn on first contact, is passed with every boss hit.
		if(bomID == 0) bomID = Random.Range(1,99999);
		if( other.gameObject.CompareTag("monster")){
			other.SendMessage("attackedFromPlayer",damage);
		}else if( other.gameObject.CompareTag("boss") ){
			other.transform.root.transform.FindChild("bs").gameObject.GetComponent<bossController>().attackedFromBom(damage,bomID);
		}else if( other.gameObject.CompareTag("brokable")){
			other.SendMessage("broke");
		}
		
	}
}
