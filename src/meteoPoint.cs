/*
 * Meteor spawn point fixed on one cell. While onoff is set, it waits a random time between interA
 * and interB seconds, grows a warning marker over 0.5 s, then drops a meteor on its own cell. The
 * meteor calls end when it lands, which hides the marker and rolls a new wait.
 */
using UnityEngine;

public class meteoPoint : MonoBehaviour {
    private gameController GC;
    private int xy;
    private int x;
    private int y;
    private int damage;
    private float interA,interB,interval;
    private float timer;
    private GameObject Obj;
    private bool active;
    public bool onoff;
    // Use this for initialization
    public void initialize (int xy,int interA,int interB,int damage,bool onoff) {
        this.onoff = onoff;
        // Tenths to seconds: an interA of 15 becomes 1.5 s.
        this.interA = interA / 10f;
        this.interB = interB / 10f;
        this.damage = damage;
        Obj = transform.FindChild("Obj").gameObject;
        GC = GameObject.Find("gameController").GetComponent<gameController>();
        this.xy = xy;
        x = xy % GC.newdungeon.map.xsize;
        y = xy / GC.newdungeon.map.xsize;
        Obj.active = false;
        interval = Random.Range(this.interA,this.interB);
        timer = 0;
        active = false;
    }
	
    public void setOnOff(bool of){
        onoff = of;
    }
	// Update is called once per frame
	void Update () {
        if(onoff){
            timer += Time.deltaTime;
            // active blocks a new warning until end resets it, while timer keeps counting in the
            // meantime.
            if(!active && timer>interval){
                Obj.transform.localScale = new Vector3(0.1f,0.1f,0.1f);
    		    Obj.active = true;
    		    active = true;
    		    transform.FindChild("pl").gameObject.active = true;
    		    iTween.ScaleTo(Obj,iTween.Hash("x",1,"z",1,"y",1, "easeType", "linear", "time", 0.5,"islocal",true,
    		    "oncomplete", "scaleEnd", "oncompletetarget", gameObject));
            }
        }
	}
    
    void scaleEnd(){
		GameObject prefab = (GameObject)Resources.Load("event/meteo");
		GameObject hako = Instantiate (prefab, new Vector3 ((x+6)*1.6f, 30 , y*1.6f*-1 ), Quaternion.identity) as GameObject;
		// Passing this object as parent selects meteo's attackto 0 path, which sends end back here
		// when the meteor lands.
		hako.GetComponent<meteo> ().initialize (x, y, damage, gameObject);
    }
    
    public void end(){
        interval = Random.Range(interA,interB);
        active = false;
        Obj.active = false;
        transform.FindChild("pl").gameObject.active = false;
        timer = 0;
    }
}
