/*
 * Keeps a label a fixed height above a followed object every frame and, for monsters and players,
 * destroys it 0.8 seconds after setup. One initialize method must be called first to choose the
 * mode. Monster height comes from monsterController, players and NPCs use 2.4, NPC labels never
 * expire, and dungeon labels neither follow nor expire.
 */
using UnityEngine;
using System;

public class worldspaceUI : MonoBehaviour {

	GameObject parentObj;
	float Height=2.4f;
	float timer;
	bool timeDelete;
	bool move;

	// Use this for initialization
	void Start () {
		// Copies the main camera's rotation once; the label is not turned again afterwards.
		transform.rotation = Camera.main.transform.rotation;
		timer = 0;
	}

	public void initialize(GameObject obj) {
		timer = 0;
		timeDelete = true;
		move = true;
		parentObj = obj;
		// For example, a monster Height of 1.5 places the label 1.6 above the monster's position.
		Height = obj.GetComponent<monsterController>().Height+0.1f;
		transform.position = parentObj.transform.position+new Vector3(0,Height,0);
	}

	public void initializePlayer(GameObject obj) {
		timer = 0;
		move = true;
		timeDelete = true;
		parentObj = obj;
		Height = 2.4f;
		transform.position = parentObj.transform.position+new Vector3(0,Height,0);
	}
	public void initializeNPC(GameObject obj) {
		timeDelete = false;
		parentObj = obj;
		move = true;
		Height = 2.4f;
		transform.position = parentObj.transform.position+new Vector3(0,Height,0);
	}
	public void initializeDungeon() {
		timeDelete = false;
		Height = 2.4f;
		move = false;
	}

	void Update() {
		// parentObj is read only while move is true, and initializeDungeon leaves move false, so a
		// dungeon label needs no parent.
		if(move) transform.position = parentObj.transform.position+new Vector3(0,Height,0);
		if(timeDelete) {
			timer += Time.deltaTime;
			if(timer>0.8f) {
				DestroyMe();
			}
		}
	}

	public void DestroyMe() {
		UnityEngine.Object.Destroy(gameObject);
		UnityEngine.Object.Destroy(this);
	}
}
