/*
 * Fires projectiles from an event tile on a timer. initialize reads option values from the
 * eventAction and the map's rotation at this tile. Update counts unpaused time and calls shoot
 * once it passes the interval, and setON/setOFF switch firing. option[5] picks an arrow or a
 * shell, and option[3] is the damage passed on.
 */
using UnityEngine;
using System.Collections;

public class shooter : MonoBehaviour
{
	private gameController	GC;
	private eventAction	ea;

	private float	timer;			// 発射タイミング
	private float	interval;		// 発射間隔
	private bool	active;

	private int	dir;


	void start()
	{

	}

	public void initialize( eventAction ea )
	{
		this.ea = ea;

		GC = GameObject.Find("gameController").GetComponent<gameController>();
		
		// option[4] is in tenths of a second, so 25 gives 2.5 s. A value of 0 makes shoot switch
		// the shooter off after one shot.
		interval = ea.option[4] / 10f;


		if( ea.option[0] != 0 )
		{
			// SWはスタート時にOFF
			active = false;
		}
		else
		{
			//通常スタートは即発射
			active = true;
			timer = 0;
		}

		// 回転の状態で発射角度を決める
		switch( GC.newdungeon.map.rotateEv[ea.xy ] )
		{

		// Rotation values outside 0 to 3 leave dir at 0.
		case 0x00:
			dir = 180;
			break;

		case 0x01:
			dir = 270;
			break;

		case 0x02:
			dir = 0;
			break;

		case 0x03:
			dir = 90;
			break;

		}

	}


	// Update is called once per frame
	void Update ()
	{
		if( active )
		{
			if( GC.pause == false )
			{
				//時間を加算する
				timer += Time.deltaTime;

				if( timer > interval )
				{
					timer = 0;

					shoot();
				}
				
			}
		}

		
	}


	// 発射実行
	public void shoot()
	{
		if( ea.option[5] == 0 )
		{
		// 弓発射
		GameObject obj = Instantiate( GC.itemArrow, transform.position, Quaternion.identity ) as GameObject;

		obj.SendMessage( "initialize", dir );

		obj.SendMessage( "setDamege", ea.option[ 3 ]);

		if( Vector3.Distance( GC.player.transform.position, transform.position ) <= GM.SOUNDDISTANCE  )
		{
			GC.playSE( 9 );
		}

		}
		else
		{

		// 左フック発射

		GC.shakeCamera( new Vector3( 0.2f, 0.2f, 0.2f ), this.transform.position, 15 );

		GameObject obj = Instantiate( GC.itemShell, transform.position, Quaternion.identity ) as GameObject;

		// initialize is sent first because the shell's initialize resets its damage to 0.
		obj.SendMessage( "initialize", dir );

		obj.SendMessage( "initializeDamage", ea.option[ 3 ]);



		}



		if( ea.option[4] == 0 )
		{
			active = false;
		}

	}




	// スイッチONの時の処理
	public void setON()
	{
		if( active == false )
		{
			// すぐに発射
			timer = interval + 1;
			// Setting timer past interval makes the next unpaused Update fire at once.
			active = true;
		}
	}
	
	// スイッチOFFの時の処理
	public void setOFF()
	{
		active = false;

	}

	IEnumerator timerEvent(float time)
	{
		yield return new WaitForSeconds(time);

	}

}
