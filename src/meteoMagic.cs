/*
 * Meteor shower: for 3 s of unpaused time it drops a meteor every 0.15–0.3 s on a random cell near
 * (x, y), then destroys itself. initialize uses attackTo 1 with 100 damage, and initializeFromBoss
 * uses attackTo 2 with 20 damage.
 */
using UnityEngine;

public class meteoMagic : MonoBehaviour {
    private gameController GC;
    private int xy;
    private int x;
    private int y;
    private float timer;
    private float endtimer;
	private float nexttime;
	private int attackTo;
    private int dmg;
    // Use this for initialization
    public void initialize (int x,int y) {
        GC = GameObject.Find("gameController").GetComponent<gameController>();
        this.x = x;
        this.y = y;
		nexttime = Random.Range (0.15f, 0.3f);
        timer = 0;
        endtimer = 0;
		attackTo = 1;
        dmg = 100;
    }


    public void initializeFromBoss(int x,int y)
    {
        GC = GameObject.Find("gameController").GetComponent<gameController>();
        this.x = x;
        this.y = y;
        nexttime = Random.Range(0.15f, 0.3f);
        timer = 0;
        endtimer = 0;
        attackTo = 2;
        dmg = 20;
    }
    // Update is called once per frame
    void Update () {
        if (!GC.pause)
        {
            timer += Time.deltaTime;
            endtimer += Time.deltaTime;
            if (timer > nexttime)
            {
                // Offsets run from -4 to 3 because Range(0, 8) excludes 8; x 10 gives columns
                // 6–13.
                int ax = x+(Random.Range(0, 8) - 4);
                int ay = y+(Random.Range(0, 8) - 4);
                GameObject prefab = (GameObject)Resources.Load("event/meteo");
                // Spawned 30 units up and 6 columns (9.6 units) further along x than its target,
                // so the meteor falls on a slant.
                GameObject hako = Instantiate(prefab, new Vector3((ax + 6) * 1.6f, 30, ay * 1.6f * -1), Quaternion.identity) as GameObject;
                hako.GetComponent<meteo>().initialize(ax, ay, dmg,attackTo);
                timer = 0;
                nexttime = Random.Range(0.15f, 0.3f);
            }
            if (endtimer > 3)
            {
                end();
            }
        }
	}

    public void end()
    {
        Destroy(gameObject);
        Destroy(this);
    }
}
