/*
 * Keeps the light at the player's local x+3 and z-2, at fixed height 8.
 */
using UnityEngine;

public class playerLight : MonoBehaviour
{
	
	
	public GameObject Player;
	void  Start (){

	}
	void  Update (){
		transform.localPosition = new Vector3(Player.transform.localPosition.x + 3, 8,Player.transform.localPosition.z-2);

	}
}
