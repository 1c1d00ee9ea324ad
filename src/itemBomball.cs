/*
 * Placed bomb with a 2 s fuse. initialize blocks its cell and starts the countdown, and Update
 * advances it outside pause. When the fuse ends it frees the cell, spawns the effects/bom blast
 * and shakes the camera. bombImediatery, sent by moving floor tiles, skips the rest of the fuse
 * when the cell matches.
 */
using UnityEngine;

public class itemBomball : MonoBehaviour {
    private gameController GC;
    public int xy;
    float timer;
    private GameObject itemBom;
    /// <summary>
    /// Until initialize clears this, Update does nothing, so the bomb never counts down.
    /// </summary>
    public bool item = true;
    // Use this for initialization
    public void initialize(int xy)
    {
        itemBom = (GameObject)Resources.Load("effects/bom");
        GC = GameObject.Find("gameController").GetComponent<gameController>();
        this.xy = xy;
        timer = 0;
        item = false;
        GC.newdungeon.map.walkable[xy] = false;
    }
    public void itemInitialize()
    {
    }
    // Update is called once per frame
    void Update () {
	    if(!item)
        {
            if(!GC.pause) timer += Time.deltaTime;
            if( timer>2f)
            {
                
                GC.playSE(8);
                GC.newdungeon.map.walkable[xy] = true;
                // The cell is blocked again if an inactive event with action 9 sits on it, so
                // freeing it does not override that event.
                for (int i = 0; i < GC.newdungeon.activeEvents.Count; i++)
                {
                    int action = GC.newdungeon.activeEvents[i].action;
                    if(action== 9)
                    {
                        if (GC.newdungeon.activeEvents[i].xy == xy && !GC.newdungeon.activeEvents[i].active)
                        {
                            GC.newdungeon.map.walkable[xy] = false;
                        }
                    }

                }
            
                GC.bomXYclear(xy);
                // Destroy takes effect at the end of the frame, so the blast below still spawns at
                // this object's position.
                Destroy(gameObject);
                GameObject hako = Instantiate(itemBom, transform.position, Quaternion.identity) as GameObject;
                hako.GetComponent<itemBom>().initialize();
                GC.shakeCamera(new Vector3(0.3f, 0.3f, 0.3f));
                Destroy(this);
            }
        }
	}
    public void bombImediatery(int xy)
    {
        // Setting timer to 2 makes the next unpaused Update pass the > 2 check, since deltaTime is
        // added before the test.
        if(this.xy == xy) timer = 2f;
    }
}
