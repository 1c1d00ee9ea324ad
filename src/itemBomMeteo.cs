/*
 * Meteor impact blast that harms only the player. initializeMeteo sets the damage and activates
 * the object. initialize then grows the bom_fbx child over 0.1 s and destroys the blast after 0.5
 * s.
 */
using UnityEngine;

public class itemBomMeteo : MonoBehaviour {
	
	private int damage=100;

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
				if( other.gameObject.CompareTag("Player")){
					other.SendMessage("attackedFromMonster",damage);
				}
	
		
	}
}
