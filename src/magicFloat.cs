/*
 * Runs a 15 s float timer. If the timer is idle, showMagic starts it, shows the panel and sets the
 * player's Isfloat animator flag; if it is running, showMagic resets the remaining time to 15 s.
 * Update counts down only while the game isn't paused and fills the Timer image from 0 toward 1.
 * At zero it calls endMagic, which also notifies playerController.magicFloatEnd.
 */
using UnityEngine;
using UnityEngine.UI;

public class magicFloat : MonoBehaviour {
	playerController pl;
	float timeLength;
	float maxtime;
	public bool nowOn;
	Image bar;
	gameController GC;
	// Use this for initialization
	void Start () {
		nowOn = false;
		// The panel starts hidden; since Update runs only while it is active, the countdown stops
		// whenever it is hidden.
		this.gameObject.SetActive (false);
		pl = GameObject.Find ("playerController").GetComponent<playerController> ();
		bar = this.transform.FindChild ("Timer").GetComponent<Image> ();


		GC=GameObject.Find ("gameController").GetComponent<gameController> ();

	}
	public void Init()
	{
		nowOn = false;
		this.gameObject.SetActive (false);
		this.pl.ParentPlayer.SetBool("Isfloat", false);


	}
	public void showMagic()
	{
		if (!nowOn)
		{
			//開始

			this.maxtime = this.timeLength = 15.0f;
			nowOn = true;
			this.gameObject.SetActive (true);

			this.pl.ParentPlayer.SetBool("Isfloat", true);
		}else{
			this.timeLength = 15.0f;//時間を戻す

		}



	}

	// Update is called once per frame
	void Update () {
		if (!GC.pause) {
			this.timeLength -= Time.deltaTime;
		} 
		if (this.timeLength < 0) {
			endMagic ();

		}
		// The fill is the elapsed fraction: 6 s left of 15 gives 1 − 6/15 = 0.6.
		bar.fillAmount = 1.0f - (this.timeLength / this.maxtime);
	}
	public void endMagic()//魔法終わり（外部コール含む）
	{
		nowOn = false;
		this.gameObject.SetActive(false);
		pl.magicFloatEnd();
		this.pl.ParentPlayer.SetBool("Isfloat", false);

	}
}
