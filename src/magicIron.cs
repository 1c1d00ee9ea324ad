/*
 * Runs a 30 s timer panel that restarts at 30 s if triggered again. It calls
 * playerController.changeColor on start, on restart and on end, and fills the Timer image as time
 * passes.
 */
using UnityEngine;
using UnityEngine.UI;

public class magicIron : MonoBehaviour {
	playerController pl;
	float timeLength;
	float maxtime;
	public bool nowOn;
	Image bar;
	// Use this for initialization
	void Start () {
		nowOn = false;
		this.gameObject.SetActive (false);
		pl = GameObject.Find ("playerController").GetComponent<playerController> ();
		bar = this.transform.FindChild ("Timer").GetComponent<Image> ();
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
			
			this.maxtime = this.timeLength = 30.0f;
			nowOn = true;
			this.gameObject.SetActive (true);
		}else{
			this.timeLength = 30.0f;//時間を戻す

		}
		pl.changeColor();




	}
	
	// Update is called once per frame
	void Update () {
		
		// There is no pause check here, so this countdown keeps running while the game is paused.
		this.timeLength -= Time.deltaTime;
		if (this.timeLength < 0) {
			endMagic ();

		}
		// 15 s left of 30 gives a fill of 1 − 15/30 = 0.5.
		bar.fillAmount = 1.0f - (this.timeLength / this.maxtime);
	}
	public void endMagic()//魔法終わり（外部コール含む）
	{
		Debug.Log("off");
		nowOn = false;
		this.gameObject.SetActive(false);
		pl.changeColor();
	}
}
