/*
 * A floating number (damage, score, "FULL") on the damage panel: set at the target's place, it rises
 * 60 units over 0.8 s, fades out, then destroys itself. setPosition(Transform) places it over a
 * world object, setPosition(Vector3) and setPositionITEM at a panel position; ITEM texts rise higher.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UInumber : MonoBehaviour {

	public void setPosition (Transform tgt, string tx, Color c) {
		Vector3 sp = Camera.main.WorldToScreenPoint(tgt.position);
		view(new Vector2(sp.x - GM.ScreenWidth / 2f, sp.y - GM.ScreenHeight / 2f), tx, c, 60f);
	}

	public void setPosition (Vector3 tgt, string tx, Color c) {
		view(new Vector2(tgt.x, tgt.y), tx, c, 60f);
	}

	public void setPositionITEM (Vector3 tgt, string tx, Color c) {
		view(new Vector2(tgt.x, tgt.y), tx, c, 120f);
	}

	void view (Vector2 pos, string tx, Color c, float upto) {
		transform.localScale = new Vector3(1, 1, 1);
		GetComponent<Text>().text = tx;
		GetComponent<Text>().color = c;
		GetComponent<RectTransform>().anchoredPosition = pos;
		LeanTween.move(GetComponent<RectTransform>(), new Vector3(pos.x, pos.y + upto, 0f), 0.8f).setEase(LeanTweenType.easeOutQuad);
		LeanTween.value(gameObject, 1f, 0f, 0.3f).setDelay(0.5f).setOnUpdate((float val)=>{
			GetComponent<Text>().color = new Color(c.r, c.g, c.b, val);
		}).setOnComplete(()=>{
			Destroy(gameObject);
		});
	}
}
