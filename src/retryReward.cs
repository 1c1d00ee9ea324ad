/*
 * Drives a retry button gated by a cooldown. Every frame it compares the current Unix time with
 * GM.MyData.AdTime[2]. While fewer than GM.CHARGETIMEGO seconds have passed, it dims and disables
 * the button and shows the remaining time as mm:ss. After that it enables the button. A click then
 * shows a rewarded video tagged GAME_OVER2 if one is available, or a message otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class retryReward : MonoBehaviour {
	gameController GC;
	bool AdActive;
	long tmdiff;
	// Use this for initialization
	void Start () {
	AdActive = true;
		GC = GameObject.Find ("gameController").GetComponent<gameController> ();
	}
	/// <summary>
	/// Awake sets the display too, so the button shows the right state before its first frame.
	/// </summary>
	void Awake(){
		Debug.Log ("広告復活ボタン");
		GC = GameObject.Find ("gameController").GetComponent<gameController> ();
		this.setAdTime ();
	}
	
	// Update is called once per frame
	void Update () {
		this.setAdTime ();
	}
	void setAdTime(){
		tmdiff = (timeUtil.getUnixTime(System.DateTime.Now) -GM.MyData.AdTime[2] );
		if (tmdiff >= GM.CHARGETIMEGO) {
			// AdActive makes the enable and disable switch run once per change instead of every
			// frame.
			if (!AdActive) {
				AdActive = true;
				transform.FindChild ("fade").GetComponent<Image> ().color = new Color (0.0f, 0.0f, 0.0f, 0f);
				transform.FindChild ("time").gameObject.SetActive (false);
				GetComponent<Button> ().interactable = true;
			}
		} else {
			if (AdActive) {
				transform.FindChild ("fade").GetComponent<Image> ().color = new Color (0.0f, 0.0f, 0.0f, .7f);
				GetComponent<Button> ().interactable = false;
				AdActive = false;
			};
			transform.FindChild ("time").gameObject.SetActive (true);
			// For example, 125 s remaining gives 02:05.
			transform.FindChild ("time").GetComponent<Text> ().text = GC.zeroText( (int)((GM.CHARGETIMEGO - tmdiff) / 60) , 2) + ":" + GC.zeroText( (int)((GM.CHARGETIMEGO- tmdiff) % 60), 2);
		} 


		
	}

	public void clickRetryReward()
	{
		GC.playSE (1);
		if (AdActive) {


			if (Supersonic.Agent.isRewardedVideoAvailable ()) {
				GC.mainConttoller.showReward ("GAME_OVER2");

			} else {
				GC.mainConttoller.mainMessage.view (GM.message[30]);
			}


		
			setAdTime ();

		}
		
	}


}
