/*
 * Sends a dungeon list click to the object named main by SendMessage, carrying the id given at
 * setup. setid wires the button to clickDungeonList and setUnlockid wires it to
 * clickUnlockDungeonFloor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class dungeonListButton : MonoBehaviour {
	public int myid;
	GameObject main;
	// Use this for initialization
	void Start () {
		this.main = GameObject.Find ("main");
	
	}
	public void clickDungeonList()
	{
		
		this.main.SendMessage ("clickDungeonList",myid);
	
	}
	
	public void setid(int id)
	{
		Button b=gameObject.GetComponent<Button>();
		// Each call adds another listener, so calling a setup method twice makes one click send
		// twice.
		b.onClick.AddListener(() =>{ clickDungeonList(); });
		myid=id;
	}
	public void clickUnlockFloor()
	{
		this.main.SendMessage ("clickUnlockDungeonFloor",myid);

	}

	public void setUnlockid(int id)
	{
		Button b=gameObject.GetComponent<Button>();
		b.onClick.AddListener(() =>{ clickUnlockFloor(); });
		myid=id;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
