/*
 * Stores an item number and, when the button is clicked, sends it to capaBuy on the object named
 * itemShop.
 */
using UnityEngine;
using UnityEngine.UI;

public class capaItem : MonoBehaviour {

	public int myid;
	// Use this for initialization

	public void initialize (int id) {
		myid = id;
		Button tempButton = gameObject.GetComponent<Button>();
 
		tempButton.onClick.AddListener( ()=>{click ();});
	}
	public void click()
	{
		GameObject.Find("itemShop").SendMessage("capaBuy",myid);
	}
}
