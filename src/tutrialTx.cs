/*
 * Shows a coloured tutorial text at an anchored position, bounces it 100 units up and back over
 * 0.2 seconds with LeanTween, then destroys it after the given delay. initialize starts the chain,
 * and down and endAnime run as tween completion callbacks. xy and delay are stored in fields so
 * those later steps can still read them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class tutrialTx : MonoBehaviour {

	Vector2 xy;
	float delay;

	// Use this for initialization
	void Start () {
	}

	public void initialize (Vector2 xy,string mes,float delay,Color col) {
		transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		this.xy = xy;
		this.delay = delay;
		GetComponent<Text>().text = mes;
		GetComponent<Text>().color = col;
		GetComponent<RectTransform>().anchoredPosition = xy;
		LeanTween.move(gameObject.GetComponent<RectTransform>(),xy+new Vector2(0.0f,100.0f),0.1f).setEase(LeanTweenType.linear).setOnComplete(down);
	}

	void down() {
		LeanTween.move(gameObject.GetComponent<RectTransform>(),xy,0.1f).setEase(LeanTweenType.linear).setOnComplete(endAnime);
	}

	void endAnime() {
		StartCoroutine(delTimer());
	}

	IEnumerator delTimer() {
		yield return new WaitForSeconds(delay);
		Destroy(gameObject);
	}

}
