/*
 * When its button is clicked, sends the stored dungeonGroupList value to main's clickDungeonGroup
 * handler. The listener is attached in Start, so setid only changes which value is sent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class dungeontGroupButton : MonoBehaviour {
	public dungeonGroupList myid;
	GameObject main;
	// Use this for initialization
	void Start () {
		this.main = GameObject.Find ("main");
		Button b=gameObject.GetComponent<Button>();
		b.onClick.AddListener(() =>{ click(); });
	}
	public void click()
	{

		this.main.SendMessage ("clickDungeonGroup",myid);

	}

	public void setid(dungeonGroupList id)
	{
		
		myid=id;
	}

	// Update is called once per frame
	void Update () {
	
	}
}
