/*
 * Shows the player's gold as a 7-digit string from gameController.zeroText. It refreshes every
 * frame, so any change to GM.MyData.gold appears without an explicit call.
 */
using UnityEngine;
using UnityEngine.UI;

public class goldcounter : MonoBehaviour {
	gameController GC;
	// Use this for initialization
	void Start () {
		GC=GameObject.Find ("gameController").GetComponent<gameController> ();
		changeView ();
		gameObject.SetActive (true);
	}

	// Update is called once per frame
	void Update () {
		changeView ();
	}
	public void changeView()
	{
		transform.FindChild ("goldnum").GetComponent<Text> ().text = GC.zeroText (GM.MyData.gold, 7);
	}
}
