/*
 * Cycles a highlight across three child images named 0, 1 and 2. Every 0.5 s the current image
 * drops to half alpha and the next becomes fully opaque, wrapping from 2 back to 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class loading : MonoBehaviour {
	int now;
	float tm;
	GameObject[] images = new GameObject[3];
	// Use this for initialization
	void Start () {
		now = 0;
		tm = 0.0f;
		images[0] = this.transform.FindChild ("0").gameObject;
		images[1] = this.transform.FindChild ("1").gameObject;
		images[2] = this.transform.FindChild ("2").gameObject;
		for(int i=0;i<3;i++){
			images[i].GetComponent<Image> ().color = new Color (1.0f, 1.0f, 1.0f, 0.5f);
		}
		images [now].GetComponent<Image> ().color = new Color (1.0f, 1.0f, 1.0f, 1.0f);


	}
	
	// Update is called once per frame
	void Update () {
		// tm resets to 0 rather than subtracting 0.5, so any overshoot past the interval is
		// dropped.
		tm+= Time.deltaTime;
		if(tm>0.5f){
			images [now].GetComponent<Image> ().color = new Color (1.0f, 1.0f, 1.0f, 0.5f);
			now = now < 2 ?now + 1:0;
			images [now].GetComponent<Image> ().color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
			tm = 0.0f;
		}
	}
}
