/*
 * Floor tile that drops into a pit and rises again on timers, keeping the map's walkable, pitfall
 * and ice flags for its cell in step. initialize starts it raised and initialize_down starts it
 * lowered. Both take a Vector3 packing the cell index, the drop delay and the regen delay, the
 * delays in tenths of a second. playerOn or StartUpDown arms it, and Update advances the timer
 * outside pause, calling downFloor and later upFloor. upFloor stays down while a ball sits on the
 * cell.
 */
using UnityEngine;

public class fallFloor : MonoBehaviour
{
    public bool ice;

    /// <summary>
    /// The walkability the tile restores when it rises; setWalkable changes it and the map cell
    /// together.
    /// </summary>
    private bool walkableFlag = true;
    private gameController GC;
    private int xy;
    private float regentime;
    private float interval;
    private float timer;
    private bool active;
    private bool fall;
    private bool upDownFloor;
    // Use this for initialization
    private void start()
    {
        interval = 100;
    }

    public void initialize(Vector3 param)
    {
        GC = GameObject.Find("gameController").GetComponent<gameController>();
        xy = (int)param.x;
        // Tenths to seconds: param.y 25 gives a 2.5 s drop delay.
        interval = param.y / 10f;
        regentime = param.z / 10f;
        GC.newdungeon.map.ice[xy] = ice;
        GC.newdungeon.map.walkable[xy] = walkableFlag;
        GC.newdungeon.map.pitfall[xy] = false;

        upDownFloor = false;
        fall = false;
        active = false;

        // A box whose x + y*xsize equals this cell keeps the cell unwalkable even though the tile
        // is up.
        for (int i = 0; i < GC.newdungeon.boxes.Count; i++)
        {
            if (GC.newdungeon.boxes[i].x+(GC.newdungeon.boxes[i].y*GC.newdungeon.map.xsize) == xy)
            {
                GC.newdungeon.map.walkable[xy] = false;
            }
        }
    }

    public void initialize_down(Vector3 param)
    {
        GC = GameObject.Find("gameController").GetComponent<gameController>();
        xy = (int)param.x;
        interval = param.y / 10f;
        regentime = param.z / 10f;
        GC.newdungeon.map.ice[xy] = ice;
        GC.newdungeon.map.walkable[xy] = false;
        GC.newdungeon.map.pitfall[xy] = true;
        // Placed at once at y -1.6, the same depth downFloor tweens to.
        transform.localPosition = new Vector3(transform.localPosition.x, -1.6f, transform.localPosition.z);

        upDownFloor = false;
        fall = true;
        active = false;
        GC.pitfallCheck(xy);
    }

    public void setWalkable(bool wkbl){
        walkableFlag = wkbl;
        GC.newdungeon.map.walkable [xy] = walkableFlag;
    }


    //playerからのアクション
    public void playerOn()
    {
        // An interval of 0 disables timing. The active check stops a second step onto the tile
        // from restarting a countdown already running.
        if (interval != 0 && !active)
        {
            active = true;
            timer = 0;
        }
    }

    //プレイヤーのアクションで上下ブロックを始動させる
    public void StartUpDown(int ud)
    {
        upDownFloor = true;
        // ud 0 starts the drop countdown from the raised state; any other value starts the rise
        // countdown from the lowered state.
        if (ud == 0)
        {
            active = true;
            fall = false;
            timer = 0;
        }
        else
        {
            active = false;
            timer = 0;
            fall = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (interval != 0)
        {
            if (active)
            {
                if (!GC.pause) timer += Time.deltaTime;

                // The drop comes after interval seconds. downFloor sets interval to 0 when
                // regentime is 0, so from then on Update no longer times this tile and it stays
                // down.
                if (timer > interval)
                {
                    active = false;
                    downFloor();
                    timer = 0;
                    if (regentime != 0) fall = true;
                }
            }
            else if (fall)
            {
                if (!GC.pause) timer += Time.deltaTime;

                // timer is not reset here. If upFloor returns early because the cell is blocked,
                // timer is still above regentime, so it retries every unpaused frame. Up-down
                // floors re-arm their drop right away through playerOn.
                if (timer > regentime)
                {
                    upFloor();
                    if (upDownFloor)
                    {
                        playerOn();
                    }
                }
            }
        }
    }

    private void checkBomb()
    {
        GameObject[] ob = GameObject.FindGameObjectsWithTag("bomb");
        foreach (GameObject obj in ob)
        {
            // Every object tagged bomb receives this cell index; an itemBomball on the same cell
            // sets its fuse to go off on its next unpaused frame.
            obj.SendMessage("bombImediatery", xy);
        }
    }

    public void downFloor()
    {


        if (regentime == 0)
        {
            interval = 0;
        }
        // Only a raised tile drops, so calling this while down does nothing beyond the regentime
        // check above.
        if (!fall)
        {
            //爆弾ball・ロケットに伝える
            checkBomb();
            GameObject remover = (GameObject)Instantiate((GameObject)Resources.Load("event/bloodRemover"),
                new Vector3(transform.localPosition.x, 0, transform.localPosition.z), Quaternion.Euler(0, 0, 0));

            // Tweens local y to -1.6 over 0.4 s. The map flags change immediately rather than in
            // downDone, which is empty.
            iTween.MoveTo(gameObject, iTween.Hash("y", -1.6f, "easeType", "linear", "time", 0.4, "islocal", true,
                "oncomplete", "downDone", "oncompletetarget", gameObject));
            GC.newdungeon.map.walkable[xy] = false;
            GC.newdungeon.map.pitfall[xy] = true;
            fall = true;
            GC.pitfallCheck(xy);
        }
    }

    public void downDone()
    {
    }

    public void upFloor()
    {
        if (fall)
        {
            // A ball on this cell keeps the tile down and leaves fall true, so Update retries.
            for (int i = 0; i < GC.newdungeon.ballXY.Length; i++)
            {
                if (GC.newdungeon.ballXY[i] == xy) return;
            }

            bool moDouble = false;       //monsterが区間に被ってないか
            bool boDouble = false;
            for (int i = 0; i < GC.newdungeon.boxes.Count; i++)
            {
                // For a fallen box (nowFall) on this cell, a monster, the player or a standing box
                // on the same cell sets moDouble. Otherwise the box is lifted with reUP and
                // boDouble keeps this tile from writing the walkable and pitfall flags.
                if (GC.newdungeon.boxes[i].x == (xy % GC.newdungeon.map.xsize) && GC.newdungeon.boxes[i].y == (xy / GC.newdungeon.map.xsize) && GC.newdungeon.boxes[i].nowFall)
                {
                    int box_x = xy % GC.newdungeon.map.xsize;
                    int box_y = xy / GC.newdungeon.map.xsize;

                    if (GC.newdungeon.map.monsterXY[xy] != -1)
                    {
                        moDouble = true;
                    }
                    if (GC.playerScript.x == box_x && GC.playerScript.y == box_y)
                    {
                        moDouble = true;
                    }
                    for (int j = 0; j < GC.newdungeon.boxes.Count; j++)
                    {
                        if (box_x == GC.newdungeon.boxes[j].x && box_y == GC.newdungeon.boxes[j].y && !GC.newdungeon.boxes[j].nowFall)
                        {
                            if (!GC.newdungeon.boxes[j].nowFall)
                            {
                                moDouble = true;
                            }
                            break;
                        }
                    }
                    if (!moDouble)
                    {
                        GC.newdungeon.boxes[i].reUP();
                        boDouble = true;
                    }
                }
            }
            // moDouble is set only inside the fallen-box check, so with no fallen box here the
            // tile rises without looking at other occupants.
            if (!moDouble)
            {
                //爆弾ball・ロケットに伝える
                checkBomb();
                iTween.MoveTo(gameObject, iTween.Hash("y", 0, "easeType", "linear", "time", 0.4, "islocal", true, "oncomplete", "upDone", "oncompletetarget", gameObject));
                if (!boDouble)
                {
                    GC.newdungeon.map.walkable[xy] = walkableFlag;
                    GC.newdungeon.map.pitfall[xy] = false;
                }
                fall = false;
            }
        }
    }

    public void upDone()
    {
    }
}
