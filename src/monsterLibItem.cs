/*
 * When its button is clicked, sends its id to the library object's clickMonsterLibItem handler;
 * initialize wires the button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class monsterLibItem : MonoBehaviour {
	public int myid;
	
	public void initialize(int id)
	{
		myid=id;
		Button b=gameObject.GetComponent<Button>();
		b.onClick.AddListener(() =>{ click(); });
	}
	
	
	public void click()
	{
		GameObject libraly=GameObject.Find("library");
		libraly.SendMessage("clickMonsterLibItem",myid);
	}
}
