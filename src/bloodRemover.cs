/*
 * Lives 0.5 s. Any blood-tagged collider it touches slides 8 units down locally over 0.3 s and is
 * then destroyed.
 */
using UnityEngine;

public class bloodRemover : MonoBehaviour {

	void Start () {
		Destroy(this.gameObject, 0.5f);
		Destroy(this, 0.5f);
	}
	

	
	void OnTriggerEnter(Collider other) {
		//とりあえず、何かターンが動いたらアニメーション大変そうなので全く同じ動き
		//だけどプレハブあるのに生成してはよくないんかなと
		if (other.gameObject.CompareTag ("blood")) {
			iTween.MoveTo (other.gameObject, iTween.Hash("y", -8f, "easeType","easeOutQuad", "time", 0.3f, "islocal", true));
			Destroy(other.gameObject,0.5f);
		}
	}
}
