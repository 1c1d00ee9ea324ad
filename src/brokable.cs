/*
 * Breakable stone or barrel that may carry a loot item. When it breaks it plays a collapse effect,
 * frees its map cell and turns its item into a dungeon event. Stones placed in the scene map keep
 * mapCombine true and work out their cell from the parent's position at break time. initialize and
 * initializeBarrel set the cell directly and clear mapCombine. Start rolls random loot only while
 * item is still 0 and the dungeon state is not 5.
 */
using UnityEngine;

public class brokable : MonoBehaviour
{
    public bool mapCombine = true;
    private int xy;
    private int item;
    private int itemnum;
    private gameController GC;
    private GameObject collaps;
    public int CollapsType;
    private eventAction ea;
    private int kind;
    private float py;
    private bool broken;

    void Start()
    {
        GC = GameObject.Find("gameController").GetComponent<gameController>();

        // 4 in 15 chance of loot. Of that, 7 in 10 gives item 7 with a count of 5–24, because the
        // int Range excludes its max. Otherwise it gives one of items 2–6 with a count of 1.
        if (item == 0 && GC.dungeonStates != 5)
        {
            if (UnityEngine.Random.Range(0, 15) < 4)
            {
                if (UnityEngine.Random.Range(0, 10) < 7)
                {
                    item = 7;
                    itemnum = UnityEngine.Random.Range(5, 25);
                }
                else
                {
                    item = UnityEngine.Random.Range(2, 7);
                    itemnum = 1;
                }
            }
        }
        broken = false;
    }

    public void initialize(int xy, int item, int itemnum)
    {
        GC = GameObject.Find("gameController").GetComponent<gameController>();
        broken = false;
        this.xy = xy;
        this.item = item;
        this.itemnum = itemnum;
        this.mapCombine = false;
        // Lower drop chance here (1 in 15), and the coin count's upper bound grows with floor
        // level: floorLevel 9 gives Range(5, 13), so 5–12.
        if (this.item == 0)
        {
            if(UnityEngine.Random.Range(0, 15) < 1)
            {
                if (UnityEngine.Random.Range(0, 10) < 7)
                {
                    this.item = 7;
                    this.itemnum = UnityEngine.Random.Range(5, 10+(GC.floorLevel/3));
                }
                else
                {
                    this.item = UnityEngine.Random.Range(2, 7);
                    this.itemnum = 1;
                }
            }
        }
        kind = 0;
        py = 0f;

    }

    public void initializeBarrel(int xy, int item, int itemnum, eventAction ea)
    {
        // kind 1 picks the barrel-bomb effect in broke, and py raises that effect 1.2 units above
        // the object.
        kind = 1;
        this.ea = ea;
        broken = false;
        this.xy = xy;
        this.item = item;
        this.itemnum = itemnum;
        this.mapCombine = false;
        py = 1.2f;
    }

    public void broke(){
        // The broken flag makes repeated hits, such as several blast triggers in one explosion, do
        // the work only once.
        if (!broken)
        {
            broken = true;
            if (kind == 0) collaps = (GameObject)Resources.Load("effects/stoneCollapse" + CollapsType);
			else collaps = (GameObject)Resources.Load("effects/barrelBomb");
            if (mapCombine)
            {
                Vector3 pos = gameObject.transform.parent.transform.position;
                // Turns world position back into a cell index: column x/1.6 plus row (-z/1.6)
                // times map width. The 0.02 nudges keep exact grid values from truncating down.
                // For example, pos (3.2, 0, -4.8) with xsize 10 gives 2.01 + 30.13, so cell 32.
                xy = (int)((pos.x + 0.02f) / 1.6f + ((pos.z - 0.02f) / 1.6f * -1 * GC.newdungeon.map.xsize));
            }

            GC.addScore(10);
            GC.playSE(14);
            GameObject hako = Instantiate (collaps, transform.position + new Vector3(0, py, 0), Quaternion.identity) as GameObject;
            hako.transform.eulerAngles = new Vector3 (-90, 0, 0);
            Destroy (hako, 2);

            // The cell is made walkable before the loot event is added at the same index.
            GC.newdungeon.map.walkable[xy] = true;

			switch (item) {
			case 1:       //ルーパー
				GC.newdungeon.addEventTable (40, xy, itemnum);
				break;
			case 2:        //ポーション
				GC.newdungeon.addEventTable (38, xy, itemnum);
				break;
			case 3:       //盾
				GC.newdungeon.addEventTable (37, xy, itemnum);
				break;
			case 4:       //斧
				GC.newdungeon.addEventTable (39, xy, itemnum);
				break;
			case 5:       //バッグ
				GC.newdungeon.addEventTable (24, xy, itemnum);
				break;
			case 6:       //指輪
				GC.newdungeon.addEventTable (88, xy, itemnum);
				break;
			case 7:       //コイン
				GC.newdungeon.addEventTable (999, xy, itemnum);
				break;
			case 8:       //スコア
				// Item 8 works through the eventAction passed to initializeBarrel, not the event
				// table, so ea must be set. It spawns the sparkle effect at column*1.6, -row*1.6
				// derived from ea.xy.
				ea.eventObj = (GameObject)Instantiate ((GameObject)Resources.Load ("treasure/kirakira"),
                    new Vector3((float)ea.xy % GC.newdungeon.map.xsize * 1.6f, 0.5f, Mathf.Floor((float)ea.xy / GC.newdungeon.map.xsize)*1.6f*-1.0f),
					Quaternion.Euler(0,0,0));
				ea.option [0] = UnityEngine.Random.Range (3, 6);
				ea.action = 5;
				GC.makeScoreItem (ea);
				ea.active = true;
				break;
			default:
				// With no item, a barrel clears its own slot in the map's events array; stones
				// have ea null and skip this.
				if (ea != null)
					GC.newdungeon.map.events [ea.xy] = 0;
				break;
			}
            // Active events are refreshed after all map changes, and only then does the object
            // destroy itself.
            GC.checkActiveEvents();
            Destroy (gameObject);
        }

    }



}
