/*
 * Backs one treasure list row: its getitem and sell child buttons send the id stored by initialize
 * to backpackTreasure's clickGet or clickSell by message.
 */
using UnityEngine;
using UnityEngine.UI;

public class treasureItemObj : MonoBehaviour {

	public int myid;

	public void initialize (int id) {
		myid = id;
		Button btn = transform.FindChild("getitem").gameObject.GetComponent<Button>();
		btn.onClick.AddListener(()=>clickGet());

		Button btn2 = transform.FindChild("sell").gameObject.GetComponent<Button>();
		btn2.onClick.AddListener(()=>clickSell());
	}

	/// <summary>
	/// GameObject.Find matches only active objects, so backpackTreasure must be active whenever a
	/// button here is clicked.
	/// </summary>
	public void clickGet() {
		GameObject.Find("backpackTreasure").SendMessage("clickGet",myid);
	}
	public void clickSell() {
		GameObject.Find("backpackTreasure").SendMessage("clickSell",myid);
	}

}
