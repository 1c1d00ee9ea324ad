/*
 * Makes the attached Button send the id given to initialize to the itemShop object's clickBuy
 * handler by message on every click.
 */
using UnityEngine;
using UnityEngine.UI;

public class shopItem : MonoBehaviour {

	public int myid;

	public void initialize (int id) {
		myid = id;
		Button btn = this.gameObject.GetComponent<Button>();
		btn.onClick.AddListener(()=>clickSelect());
	}

	public void clickSelect() {
		GameObject.Find("itemShop").SendMessage("clickBuy",myid);
	}
}
