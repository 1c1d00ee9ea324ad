/*
 * Passes inventory row clicks to the object named inventory by SendMessage. Select, equip and sell
 * pass the row's id; remove passes nothing. The initialize methods attach only the select and
 * remove handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class inventoryItems : MonoBehaviour {
	public int myid;

	public void initialize(int id)
	{
		myid=id;
		Button b=gameObject.GetComponent<Button>();
		b.onClick.AddListener(() =>{ clickSelect(); });
	}
	public void initialize_remove()
	{
		Button b=gameObject.GetComponent<Button>();
		b.onClick.AddListener(() =>{ clickRemove(); });
	}


	public void clickSelect()
	{
		// inventory is looked up by name on every click, so it must exist and be active at that
		// moment.
		GameObject inventory=GameObject.Find("inventory");
		inventory.SendMessage("clickItem",myid);
	}
	public void clickEqip()
	{
		GameObject inventory=GameObject.Find("inventory");
		inventory.SendMessage("clickEquip",myid);
	}
	public void clickSell()
	{
		GameObject inventory=GameObject.Find("inventory");
		inventory.SendMessage("clickSell",myid);
	}
	public void clickRemove()
	{
		GameObject inventory=GameObject.Find("inventory");
		inventory.SendMessage("removeEquip");
	}
}
