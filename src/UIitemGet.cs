/*
 * The "+n" text shown when an item is picked up: it starts at the given panel position, rises 80
 * units over 1 s, then destroys itself. itemkind is the kind counted up (0 arrow, 1 bomb, 2 potion,
 * 3 key, 4 blood potion, 5 box; gameController.makeGetItem), shown as the icon Items/getItem<kind>.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIitemGet : MonoBehaviour {

	public void setPosition (Vector3 tgt, string tx, int itemkind) {
		transform.localScale = new Vector3(1, 1, 1);
		transform.FindChild("Text").GetComponent<Text>().text = "+" + tx;
		transform.FindChild("icon").GetComponent<Image>().sprite = Resources.Load("Items/getItem" + itemkind, typeof(Sprite)) as Sprite;
		GetComponent<RectTransform>().anchoredPosition = new Vector2(tgt.x, tgt.y);
		LeanTween.move(GetComponent<RectTransform>(), new Vector3(tgt.x, tgt.y + 80f, 0f), 1.0f).setEase(LeanTweenType.easeOutQuad).setOnComplete(()=>{
			Destroy(gameObject);
		});
	}
}
