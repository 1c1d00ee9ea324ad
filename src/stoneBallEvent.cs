/*
 * A stone projectile moving 0.2 units per frame. Depending on its owner flags it damages monsters
 * or the player and breaks; map, breakable and event objects also break it. initialize sets a
 * player-owned default of 50 damage, and the set methods, called afterwards, change damage and
 * owner.
 */
using UnityEngine;



public class stoneBallEvent : MonoBehaviour
{
	private int direction;
	private int damage;
	
	private bool	active;
	private Vector3	moveDiff;
	
	private gameController GC;

	private bool	isPlayers;
	private bool	isMonsters;


	void Start()
	{

	}

	public void initialize( int direction  )
	{
		this.isPlayers = true;
		this.isMonsters = false;
		active = true;
		damage = 50;

		GC = GameObject.Find("gameController").GetComponent<gameController>();

		// Codes 1000 to 1003 alias headings 180, 270, 0 and 90. An unknown value leaves moveDiff
		// zero and is used as the raw rotation.
		switch( direction )
		{
		case 1000:
		case 180:
			moveDiff = new Vector3( 0, 0, -0.2f );
			direction = 180;
			break;

		case 1001:
		case 270:
			moveDiff = new Vector3( -0.2f, 0, 0 );
			direction = 270;
			break;

		case 1003:
		case 90:
			moveDiff = new Vector3( 0.2f, 0, 0 );
			direction = 90;
			break;

		case 1002:
		case 0:
			moveDiff = new Vector3( 0, 0, 0.2f );
			direction = 0;
			break;

		default:
			break;
		}

		transform.eulerAngles = new Vector3( 0, direction, 0 );
	}
	

	// 石ころ用
	public void setPlayerAttackPoint( int damage )
	{
		this.damage = damage;
		this.isMonsters = false;
		this.isPlayers = true;
	}

	// 石ころ用
	public void setDamege( int damage )
	{
		this.damage = damage;
		// isMonsters keeps its value, so after initialize the stone can hit both the player and
		// monsters.
		this.isPlayers = false;
	}


	public void setFromMonster( int damage )
	{
		this.damage = damage;

		this.isMonsters = true;
		this.isPlayers = false;
	}


	void Update()
	{
		if( active )
		{
			transform.position = transform.position + moveDiff;
		}
	}
	


	void OnTriggerEnter(Collider other)
	{
		// Several triggers can arrive before Destroy completes at frame end; this keeps one stone
		// from hitting twice.
		if( !active ) return;
		if( other.gameObject.CompareTag("monster") )
		{
			if( isMonsters == false )
			{
				other.SendMessage("attackedFromPlayer", damage );
				endStone();
			}
		}
		else if( other.gameObject.CompareTag("Player") )
		{
			if( isPlayers == false )
			{
				other.SendMessage("attackedFromMonster", damage );
				endStone();
			}
		}
		else if(other.gameObject.CompareTag("mapchips") || other.gameObject.CompareTag("brokable") || other.gameObject.CompareTag("event"))
		{
			endStone();
		}
		
	}
	

	void endStone()
	{
		GC.playSE( 14 );

		GameObject bom = Instantiate((GameObject)Resources.Load("effects/stoneCollapse0"), this.transform.position + new Vector3( 0, 0, 0 ), Quaternion.identity) as GameObject;
		bom.transform.eulerAngles = new Vector3( -90, 0, 0 );
		Destroy( bom, 2f );

		active = false;
		Destroy(this.gameObject);
	}


}
