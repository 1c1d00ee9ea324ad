/*
 * Falling meteor: initialize tweens it to cell (x, y) at height 0.2 over 1.5 s with an
 * accelerating ease, and endFall runs when it arrives. endFall spawns the blast matching attackto,
 * shakes the camera, plays a sound near the player and destroys the meteor. attackto 0 also tells
 * its parent object end and spawns the player-harming blast. 1 spawns the enemy-damaging blast,
 * and 2 the player-harming one with no parent.
 */
using UnityEngine;

public class meteo : MonoBehaviour {
    private gameController GC;
    private int xy;
    private int x;
    private int y;
    private int damage;
    private GameObject parentObj;
	private int attackto;
	// Use this for initialization
	public void initialize (int x,int y,int damage,GameObject parentObj) {
        GC = GameObject.Find("gameController").GetComponent<gameController>();

        // The target is local x = column*1.6 and z = -row*1.6, the same grid spacing the map uses.
        iTween.MoveTo(gameObject, iTween.Hash("x", x * 1.6f, "z", y * -1.6, "y" , 0.2f, "easeType", "easeInQuad", "time", 1.5f, "islocal", true,
                      "oncomplete", "endFall", "oncompletetarget", gameObject));
        this.parentObj = parentObj;
        this.damage = damage;
		attackto = 0;
    }
	/// <summary>
	/// This overload stores no parent, so it needs attackto 1 or 2; case 0 sends end to parentObj.
	/// </summary>
	public void initialize (int x,int y,int damage,int atto) {
		GC = GameObject.Find("gameController").GetComponent<gameController>();
		
		iTween.MoveTo(gameObject, iTween.Hash("x", x * 1.6f, "z", y * -1.6, "y" , 0.2f, "easeType", "easeInQuad", "time", 1.5f, "islocal", true,
			                                      "oncomplete", "endFall", "oncompletetarget", gameObject));
		this.damage = damage;
		attackto = atto;
	}
	// Update is called once per frame
	void Update () {
	
	}

    void endFall()
    {
		switch (attackto) {
			case 0:
					parentObj.SendMessage ("end");
					GameObject prefab0 = (GameObject)Resources.Load ("effects/bommeteo");
					GameObject hako0 = Instantiate (prefab0, transform.position, Quaternion.identity) as GameObject;
					hako0.GetComponent<itemBomMeteo> ().initializeMeteo (damage);
					break;
			case 1:
					GameObject prefab = (GameObject)Resources.Load ("effects/bommeteo2");
					GameObject hako = Instantiate (prefab, transform.position, Quaternion.identity) as GameObject;
					hako.GetComponent<itemBomMeteo2> ().initializeMeteo (damage);
					break;
			case 2:
					GameObject prefab2 = (GameObject)Resources.Load("effects/bommeteo");
                    GameObject hako2 = Instantiate(prefab2, transform.position, Quaternion.identity) as GameObject;
                    hako2.GetComponent<itemBomMeteo>().initializeMeteo(damage);
					break;
		    }
        GC.shakeCamera(new Vector3(0.3f, 0.3f, 0.3f),transform.position,10);
		if(Vector3.Distance(GC.player.transform.position , transform.position) <= GM.SOUNDDISTANCE)GC.playSE(8);
        Destroy(gameObject);
        Destroy(this);
    }
}
