/*
 * Quest row button: initialize makes it send its id to questboard's clickQuest, and
 * initializeMylist sends it to the library object's clickQuest instead. The target is found by
 * name at click time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class questItem : MonoBehaviour {
		public int myid;

		public void initialize(int id)
		{
			myid=id;
			Button b=gameObject.GetComponent<Button>();
			b.onClick.AddListener(() =>{ click(); });
		}

		public void click()
		{
			GameObject questboard=GameObject.Find("questboard");
			questboard.SendMessage("clickQuest",myid);
		}

	public void initializeMylist(int id)
	{
		myid=id;
		Button b=gameObject.GetComponent<Button>();
		b.onClick.AddListener(() =>{ clickMylist(); });
	}
	
	public void clickMylist()
	{
		GameObject library=GameObject.Find("library");
		library.SendMessage("clickQuest",myid);
	}
}
