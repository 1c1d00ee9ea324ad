/*
 * Tracks poison on the player. showPoison starts or extends it, and Update deals 5 to 10 damage
 * every 3 s while unpaused. Update also shrinks a 400-unit bar to the remaining fraction and ends
 * the poison at zero. Every start, extension and end calls playerController.changeColor.
 */
using UnityEngine;
using UnityEngine.UI;

public class poisonView : MonoBehaviour {
	playerController pl;
	float timeLength;
	float damegeTime;
	float maxtime;
	public bool nowPoison;
	GameObject bar;
	gameController GC;
	// Use this for initialization
	void Start () {
		nowPoison = false;
		this.gameObject.SetActive (false);
		pl = GameObject.Find ("playerController").GetComponent<playerController> ();
		bar = this.transform.FindChild ("poisontime").gameObject;

		GC=GameObject.Find ("gameController").GetComponent<gameController> ();

	}
	public void Init()
	{
		nowPoison = false;
		this.gameObject.SetActive (false);

	}
	public void showPoison(float t)
	{
		if (!nowPoison)
		{
			//開始

			this.maxtime = this.timeLength = t;
			nowPoison = true;
			// A fresh poison starts its damage clock at zero, so the first hit comes 3 s in; an
			// extension keeps the running clock.
			this.damegeTime = 0;
			this.gameObject.SetActive (true);
		}else if(this.timeLength<t ) {
			this.maxtime = this.timeLength = t;//時間を戻す
		}
		
		
		bar.GetComponent<RectTransform>().sizeDelta=new Vector2(400.0f*this.timeLength/this.maxtime,20);
				pl.changeColor();
	}
	public void curePoison()
	{
		if(nowPoison)
		{
		endPoison();
		}
	}

	// Update is called once per frame
	void Update () {
		if (!GC.pause) {
			this.damegeTime += Time.deltaTime;
			this.timeLength -= Time.deltaTime;
			if (this.damegeTime > 3.0f) {
			this.damegeTime=	0;
				// Integer Random.Range excludes the upper bound, so each hit deals 5 to 10.
				pl.poisonDamege(Random.Range(5,11));
			
			}
			if (this.timeLength < 0) {
				endPoison ();
			}
			// 3 s left of 12 gives a width of 400 · 3 / 12 = 100.
			bar.GetComponent<RectTransform>().sizeDelta=new Vector2(400.0f*this.timeLength/this.maxtime,20);
		} 
	}
	public void endPoison()//毒終わり（外部コール含む）
	{
		nowPoison = false;
		this.gameObject.SetActive(false);
		pl.changeColor();
	}
}
