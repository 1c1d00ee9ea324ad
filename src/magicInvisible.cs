/*
 * Runs a 20 s timer panel that counts down only while the game isn't paused. showMagic starts it
 * or resets it to 20 s, and calls playerController.changeColor on every call. At zero, endMagic
 * hides the panel and calls changeColor again.
 */
using UnityEngine;
using UnityEngine.UI;

public class magicInvisible : MonoBehaviour {
	playerController pl;
	float timeLength;
	float maxtime;
	public bool nowOn;
	Image bar;
	gameController GC;
	// Use this for initialization
	void Start () {
		nowOn = false;
		this.gameObject.SetActive (false);
		pl = GameObject.Find ("playerController").GetComponent<playerController> ();
		bar = this.transform.FindChild ("Timer").GetComponent<Image> ();


		GC=GameObject.Find ("gameController").GetComponent<gameController> ();

	}
	public void Init()
	{
		nowOn = false;
		this.gameObject.SetActive (false);

	}
	public void showMagic()
	{
		if (!nowOn)
		{
			//開始

			this.maxtime = this.timeLength = 20.0f;
			nowOn = true;
			this.gameObject.SetActive (true);
		}else{
			this.timeLength = 20.0f;//時間を戻す

		}
		pl.changeColor();


	}

	// Update is called once per frame
	void Update () {
		// Pausing freezes the countdown, but the bar is still redrawn every frame.
		if (!GC.pause) {
			this.timeLength -= Time.deltaTime;
		} 
		if (this.timeLength < 0) {
			endMagic ();

		}
		bar.fillAmount = 1.0f - (this.timeLength / this.maxtime);
	}
	public void endMagic()//魔法終わり（外部コール含む）
	{
		nowOn = false;
		this.gameObject.SetActive(false);
		pl.changeColor();
	}
}
