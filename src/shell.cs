/*
 * A projectile that moves a fixed step each frame in one of four headings. On touching a monster,
 * the player, map, breakable or event objects, a switch or an icebox, it spawns an explosion
 * effect, shakes the camera and destroys itself. The damage value picks which initialize message
 * the explosion receives.
 */
using UnityEngine;

public class shell : MonoBehaviour
{

	private gameController	GC;

	private int direction;
	private Vector3 moveDiff;

	private GameObject itemBom;

	
	private int damage;


	// Use this for initialization
	void Start ()
	{
		itemBom = (GameObject)Resources.Load("effects/bom");
	}

	public void initializeDamage( int damage )
	{
		this.damage = damage;
	}

	public void initialize( int direction  )
	{
		// Damage is reset here, so initializeDamage only takes effect when called after this.
		damage = 0;

		GC = GameObject.Find("gameController").GetComponent<gameController>();


		transform.eulerAngles = new Vector3( 0, direction, 0 );

		// The step is 0.2 units per frame, not scaled by Time.deltaTime. A heading other than 0,
		// 90, 180 or 270 leaves moveDiff zero, so the shell stays put.
		switch( direction )
		{
		case 180:
			moveDiff = new Vector3( 0, 0, -0.2f );
			break;

		case 270:
			moveDiff = new Vector3( -0.2f, 0, 0 );
			break;

		case 90:
			moveDiff = new Vector3( 0.2f, 0, 0 );
			break;

		case 0:
			moveDiff = new Vector3( 0, 0, 0.2f );
			break;

		default:
			break;
		}
		
	}




	// Update is called once per frame
	void Update ()
	{
		transform.position = transform.position + moveDiff;
	}



	void OnTriggerEnter(Collider other)
	{
		if( other.gameObject.CompareTag("monster") )
		{
			endShell();
		}
		else	if( other.gameObject.CompareTag("Player") )
		{
			endShell();
		}
		else if(other.gameObject.CompareTag("mapchips") || other.gameObject.CompareTag("brokable") || other.gameObject.CompareTag("event"))
		{
			endShell();
		}
		else if(other.gameObject.CompareTag("switch"))
		{
			endShell();
		}
		else if(other.gameObject.CompareTag("icebox"))
		{
			endShell();
		}
		
	}


	void endShell()
	{
		GameObject bom = Instantiate(itemBom, transform.position, Quaternion.identity) as GameObject;

		// Damage 0 sends initialize; any other value is passed to initializeMeteo.
		if( damage == 0 )
		{
			bom.SendMessage("initialize");
		}
		else
		{
			bom.SendMessage("initializeMeteo", damage );
		}

		GC.shakeCamera( new Vector3( 0.3f, 0.3f, 0.3f ), this.transform.position, 15 );

		iTween.MoveTo( this.gameObject, iTween.Hash( "y", -3f, "easeType", "easeOutQuad", "time", 0.4f ));

		// Destroy
		Destroy( this.gameObject );

	}
}
