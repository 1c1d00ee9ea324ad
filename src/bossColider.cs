/*
 * Forwards physics events on a boss collider part to the "bs" object under the boss's root:
 * particle hits from "fireframe" count as magic, and Player or brokable trigger contacts go on by
 * message.
 */
using UnityEngine;
public class bossColider : MonoBehaviour {
	public void OnParticleCollision(GameObject other){
		switch(other.name){
		case "fireframe":
			transform.root.transform.FindChild("bs").gameObject.GetComponent<bossController>().attackedFromMagic();
			break;
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if(other.gameObject.CompareTag("Player")){
			// SendMessage reaches boss4Controller.collisionPlayer, which deals damage only during
			// an attack's hit window.
			transform.root.transform.FindChild("bs").gameObject.SendMessage("collisionPlayer");
		}else if(other.gameObject.CompareTag("brokable")){
			transform.root.transform.FindChild("bs").gameObject.SendMessage("collisionBrokable", other);
		}
	}
}
