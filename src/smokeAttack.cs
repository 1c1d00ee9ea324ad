/*
 * Short smoke hit area that hurts the player less with distance and breaks iceboxes.
 */
using UnityEngine;

public class smokeAttack : MonoBehaviour
{

	private int damage;

	// Use this for initialization
	void Start ()
	{
		Destroy( gameObject, 1f );
		// Removing the component at 0.4 s limits hits to that window; the object lasts 1 s.
		Destroy( this, 0.4f );
	}

	public void initialize(int damage)
	{
		this.damage = damage;
	}


	// Update is called once per frame
	void Update ()
	{
		
	}



	void OnTriggerEnter(Collider other)
	{
		if( other.gameObject.CompareTag("Player") )
		{
			// 距離減算
			int d = ( int )( damage * ( 1f - Vector3.Distance( other.gameObject.transform.position, transform.position ) * 0.15f ) );
			d = (d<0)?0:d;
			Debug.Log( "KYORI: " + d );

			other.SendMessage("attackedFromMonster", d );
		}
		else if(other.gameObject.CompareTag("icebox"))
		{
			other.SendMessage("broke", -1);
		}
		
	}
}
