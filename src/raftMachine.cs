/*
 * Spawns rafts on its own tile at timed intervals. initialize stores the speed and interval ranges
 * and draws the first values through nextset. Update counts unpaused time; once that passes the
 * interval, it spawns a raft and draws new values. setON and setOFF switch spawning.
 */
using UnityEngine;



public class raftMachine : MonoBehaviour
{

	private gameController GC;

	private int x;
	private int y;

	private float intervalA;
	private float intervalB;
	
	private int num3dObj;

	private int speedA;
	private int speedB;
	
	private int speed;
	private float interval;

	private int rotate;

	private float timer;

	public bool active;
	
	// Use this for initialization
	void Start ()
	{

		
	}


	public void initialize(int x, int y, int intervalA, int speedA, int num3d, int intervalB, int speedB, int rotate, bool sw )
	{
		GC = GameObject.Find("gameController").GetComponent<gameController>();

		this.x = x;
		this.y = y;

		this.rotate = rotate;

		this.speedA = speedA;
		this.speedB = speedB;

		this.intervalA = intervalA;
		this.intervalB = intervalB;

		nextset();

		num3dObj = num3d;	// モデルNO

		timer = 0;	// タイマー

		gameObject.transform.localPosition = new Vector3(x * 1.6f, 0, y * -1.6f);

		if( sw == false )
		{
			active = true;
			makeRaft();
		}
	}



	// Update is called once per frame
	void Update ()
	{

		if( active )
		{
			if( GC.pause == false )
			{
				// タイマー加算
				timer += Time.deltaTime;
			}

			if( timer > interval )
			{
				
				// makeRaft runs before nextset, so each raft gets the speed drawn at the previous
				// spawn.
				makeRaft();
				nextset();
				timer = 0;
			}
		}

	}



	public void nextset()
	{
		if( speedB != 0 )
		{
			speed = UnityEngine.Random.Range( speedA, speedB + 1 );
		}
		else
		{
			speed = speedA;
		}


		if( intervalB != 0 )
		{
			// Intervals are tenths of a second: intervalA 30 with intervalB 50 gives 3.0 to 5.0 s.
			interval = UnityEngine.Random.Range( (int)intervalA, (int)intervalB + 1) / 10f;
		}
		else
		{
			interval = intervalA / 10f;
		}
	}



	public void makeRaft()
	{

		GameObject raft = ( GameObject )Instantiate( (GameObject)Resources.Load("event/raft" + num3dObj.ToString()),  new Vector3( x * 1.6f, 0, y * 1.6f * -1f ) , Quaternion.Euler( 0f, rotate * 90, 0f ) );
		raft raftS = raft.GetComponent<raft>();
		// rotate becomes the raft's direction, and speedB 0 fixes its speed.
		raftS.initialize( x, y, speed, 0, rotate, true );
	}

	public void setON()
	{
		active = true;

		// timer is 0 only before any unpaused time has counted since initialize or the last spawn,
		// so switching on mid-wait spawns nothing extra.
		if( timer == 0 )
		{
			makeRaft();
		}
	}

	public void setOFF()
	{
		active = false;
	}
}
