/*
 * Needle trap that cycles on a timer: it stays down for interval seconds, raises through the
 * Animator bool up for 0.85 s, and hurts the player at most once per raise.
 */
using UnityEngine;
using System.Collections;

public class needletrap : MonoBehaviour {

    private gameController GC;
    private int xy;
    private int damege;
    private float interval;
    private float timer;
    private bool nowon;
    Animator needle;
	private bool	hitted;
    // Use this for initialization
    void start()
    {
        interval = 100;
    }

    public void initialize(Vector3 param)
    {
        GC = GameObject.Find("gameController").GetComponent<gameController>();
        xy = (int)param.x;
        interval = param.y / 10f;
        // param packs the cell index, the interval in tenths of a second, and the damage.
        damege = (int)param.z;
        timer = 0;
        needle = transform.GetComponent<Animator>();
        nowon = false;
        hitted = false;
    }

    // Update is called once per frame
    void Update () {
        if (!GC.pause)
        {
            timer += Time.deltaTime;
        }
        if (!nowon )
        {
            if(timer > interval)
            {
                needle.SetBool("up", true);
                timer = 0;
                nowon = true;
            }
        }
        else if( timer > 0.85f)
        {
            needle.SetBool("up", false);
            timer = 0;
            nowon = false;
			// hitted is cleared 0.3 s after lowering, so the player can only be hurt again on a
			// later raise.
			if(hitted){
				StartCoroutine (timerEvent (0.3f));
			}
        }
    }

    void OnTriggerEnter(Collider other) 
	{
		// No damage while GC.magicFloat.nowOn is true.
		if( other.gameObject.CompareTag("Player") && !hitted && !GC.magicFloat.nowOn){
			hitted = true;
			other.SendMessage ("attackedFromMonster", damege);
		}
	}
	
	IEnumerator timerEvent(float time){
		yield return new WaitForSeconds (time); //time秒待つ。
		hitted = false;
	}
}
