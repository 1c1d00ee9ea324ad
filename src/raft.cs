/*
 * Moves a raft back and forth along one grid row or column. initialize sets speed, direction and
 * start position, optionally rising out of the water first. Update then advances the raft each
 * unpaused frame. It reverses when the next tile is off the map or has pitfall false, and also
 * when a short raycast ahead hits another raft. fall sinks and removes it.
 */
using UnityEngine;



public class raft : MonoBehaviour
{
	private gameController GC;

	private int x;
	private int y;
	private float	posX;
	private float	posY;
	private int	lastX;
	private int	lastY;

	public  int	nextX;
	public  int	nextY;


	private float	speedX;
	private float	speedY;

	private int	dir;
	private bool	yoko;
	private bool	active;

	
	/// <summary>
	/// Look-ahead added before converting the world coordinate to a tile index; it depends on the
	/// direction of travel.
	/// </summary>
	private float	p;	// offset
	private int	nxdir;

	
	// Use this for initialization
	void Start ()
	{

		
	}

	public void initialize( int x, int y, int speedA, int speedB, int dir, bool sw  )
	{
		GC = GameObject.Find("gameController").GetComponent<gameController>();

		this.dir = dir;

		speedY = 0;
		speedX = 0;

		// Speeds are tenths of a unit per second: speedA 15 with speedB 0 gives 1.5. A nonzero
		// speedB draws an integer from speedA to speedB inclusive.
		int speed = speedA;
		if( speedB != 0 )
		{
			speed = UnityEngine.Random.Range( speedA, speedB + 1);
		}

		// Directions 0 and 2 move along grid y, 0 toward larger y. Directions 1 and 3 move along
		// x, 1 toward smaller x. Any other value leaves both speeds at zero.
		switch( dir )
		{
		case 0:
			yoko = false;
			speedY = speed / 10f * -1f;
			break;

		case 1:
			yoko = true;
			speedX = speed / 10f * -1f;
			break;

		case 2:
			yoko = false;
			speedY = speed / 10f;
			break;

		case 3:
			yoko = true;
			speedX = speed / 10f;
			break;
		}


		this.x = x;
		this.y = y;

		posX = x * 1.6f;
		posY = y * 1.6f * -1f;

		if( sw )
		{
			// The raft starts 4 units down and rises for 0.4 s; it stays still until iTween calls
			// floatOK.
			gameObject.transform.localPosition = new Vector3(x * 1.6f, -4, y * -1.6f);
			iTween.MoveTo( gameObject, iTween.Hash( "y", 0f, "easeType", "easeOutQuad", "time", 0.4f, "islocal", true, "oncomplete", "floatOK",  "oncompletetarget", gameObject ));
			active = false;
		}
		else
		{
			active = true;
		}
	}

	void floatOK()
	{
		active = true;
	}





	// Update is called once per frame
	void Update ()
	{
		if( active && GC.pause == false && GC.nowPlaying )
		{
			// The position is written before advancing, so the shown raft trails posX/posY by one
			// frame.
			transform.localPosition = new Vector3( posX,  0, posY);

			if( yoko )
			{
				posX += speedX * Time.deltaTime;
				

				p = 0;
				switch( dir )
				{
				case 1:
					p = 3.25f;
					break;

				case 3:
					p = 4.85f;
					break;
				}



				// Example at posX 16: moving right, (16 + 4.85) / 1.6 = 13.03, truncated to 13,
				// minus 2 gives 11; moving left, (16 + 3.25) / 1.6 gives 12, so 10.
				nextX = (int)((posX + p )  / 1.6f) - 2 ;


				// ズレがあったら処理する
				if( lastX != nextX )
				{
					// マップチェック
					if( nextX < 0 || (nextX+1) > GC.newdungeon.map.xsize || GC.newdungeon.map.pitfall[ (nextX) + ( y * GC.newdungeon.map.xsize ) ] == false)
					{
						// The tile check uses the starting row y, so the raft never changes row.
						// Adding 2 and masking with 3 flips 1 to 3 and 3 to 1.
						speedX *= -1f;
						dir = ( dir + 2 ) & 0x03;
					}

					lastX = nextX;
				}


			}
			else
			{

				posY += speedY * Time.deltaTime;
				

				p = 0;
				switch( dir )
				{
				case 2:
					p = 3.25f;
					break;

				case 0:
					p = 4.85f;
					break;
				}


				nextY = (int)( ( (posY * -1f) + p ) / 1.6f) - 2 ;


				// ズレがあったら処理する
				if( lastY != nextY )
				{
					// マップチェック  pitfall
					if( nextY < 0 || (nextY+1) > GC.newdungeon.map.ysize || GC.newdungeon.map.pitfall[ x + ( nextY * GC.newdungeon.map.xsize ) ] == false)
					{
						speedY *= -1f;
						dir = ( dir + 2 ) & 0x03;
					}

					lastY = nextY;
				}
			}


			RaycastHit hit = new RaycastHit();

			Vector3 dray;
			Vector3 sep;
			Vector3 sep2;

			// nxdir is always the direction opposite dir. sep and sep2 shift the ray origins 0.7
			// units to either side across the direction of travel.
			switch( dir )
			{
			case 0:
				dray = new Vector3( 0, 0, -1f );
				nxdir = 2;
				sep = new Vector3( 0.7f,0,0 );
				sep2 = new Vector3( -0.7f,0,0 );
				break;

			case 1:
				dray = new Vector3( -1f, 0, 0);
				nxdir = 3;
				sep = new Vector3( 0,0,-0.7f);
				sep2 = new Vector3( 0,0,0.7f);
				break;

			case 2:
				dray = new Vector3( 0, 0, 1f );
				nxdir = 0;
				sep = new Vector3( 0.7f,0,0 );
				sep2 = new Vector3( -0.7f,0,0 );
				break;

			case 3:
				dray = new Vector3( 1f,0,0 );
				nxdir = 1;
				sep = new Vector3( 0,0,-0.7f);
				sep2 = new Vector3( 0,0,0.7f);
				break;

			default:
				dray = new Vector3(0,0,0);
				sep = new Vector3(0,0,0);
				sep2 = new Vector3(0,0,0);
				break;
			}

			// The second ray is tried only when the first hits nothing; a hit not tagged raft
			// changes nothing.
			if (Physics.Raycast(transform.position + sep2, dray, out hit, 0.55f ))
			{
				if( hit.collider.tag == "raft" )
				{
					speedX *= -1f;
					speedY *= -1f;
					dir = nxdir;
				}
			}
			else if (Physics.Raycast(transform.position + sep, dray, out hit, 0.55f ))
			{
				if( hit.collider.tag == "raft" )
				{
					speedX *= -1f;
					speedY *= -1f;
					dir = nxdir;
				}
			}

			
		}
	}

	void fall()
	{
		active = false;
		// Without the collider, other rafts' raycasts no longer find this one while it sinks.
		Destroy( GetComponent("BoxCollider") );

		// iTween
		iTween.MoveTo( gameObject, iTween.Hash( "y", -4f, "easeType", "easeInQuad", "time", 0.5f, "islocal", true, "oncomplete", "Destroy",  "oncompletetarget", gameObject ));

		GC.playerScript.raftFall( gameObject );
	}

	void Destroy()
	{
		Destroy(gameObject);
		GC = null;
	}
}
