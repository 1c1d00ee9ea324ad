/*
 * Drives the first boss's AI on a timer: it measures its distance to the player and picks a sword
 * spin, a rolling charge to the cell checkWallDirection returns, headToPlayer, or, when hurt, a
 * long jump onto the player. Each attack calls attackAction(true) and sets attackKind, which
 * collisionPlayer later reads to choose the damage range. Coroutines and LeanTween callbacks then
 * end the attack, sometimes leaving the boss in a "down" pose for a few seconds. startBoss must
 * run before Update acts, because it assigns the animators every attack uses.
 */
using UnityEngine;
using System.Collections;

public class boss0Controller : bossController
{

	private Animator animatorBody;
	private Animator animatorArm;
	private GameObject effects;

	private int distance;
	private int attackDmg;

	// Update is called once per frame
	void Update()
	{
		// No decision is made while hibernating, while monsters are globally paused, once dead, or
		// while an action is running. The timer advances only when none of these hold.
		if (!Hibernation && !GC.stopMonster && hp > 0 && !nowAction) {
			timer += Time.deltaTime;
			if (timer > nextInterval) {
				distance = checkPlayrDistance (30f, true);
				// At distance 2 the boss does a sword spin. Closer than that, it turns to a random
				// direction value from 0 to 4 and then charges.
				if (distance <= 2) {
					if (distance == 2) {
						attackA ();
					} else {
						changeDirection (Random.Range (0, 5));
						rotateToPlayer ();
					}
				} else if (distance < 5) {
					if (getHpPer () < 0.3f) {
						if (Random.Range (0, 3) == 0) {
							jumpToPlayer ();
						} else {
							headToPlayer ();
						}
					} else {
						headToPlayer ();
					}
				} else {
					// Below 30% HP the three moves get even odds: jump 1/3, rotate half of the
					// remaining 2/3, and headToPlayer the rest.
					if (getHpPer () < 0.3f) {
						if (Random.Range (0, 3) == 0) {
							jumpToPlayer ();
						} else if (Random.Range (0, 2) == 0) {
							rotateToPlayer ();
						} else {
							headToPlayer ();
						}
					} else {
						if (Random.Range (0, 2) == 0) {
							rotateToPlayer ();
						} else {
							headToPlayer ();
						}
					}
				}
				// Reset after every decision, so the next one waits a full nextInterval.
				timer = 0f;
			}
		}
	}

	public void startBoss ()
	{
		transform.localPosition = new Vector3 (0f, 2.15f, 0f);
		colorObject.Add (transform.FindChild ("body").gameObject);
		colorObject.Add (transform.FindChild ("body/head").gameObject);
		colorObject.Add (transform.FindChild ("body/arm/left").gameObject);
		colorObject.Add (transform.FindChild ("body/arm/right").gameObject);

		effects = Resources.Load ("effects/smokeEffectBoss") as GameObject;
		animatorBody = transform.FindChild("body").GetComponent<Animator>();
		animatorArm = transform.FindChild("body/arm").GetComponent<Animator>();

		Instantiate(effects,new Vector3 (-1000,-1000,0), Quaternion.Euler (0,90,0));
	}

	public override void moveFinishAfter()
	{
	}

	private void attackA ()
	{
		if (!nowAttack) {
			attackKind = 0;
			attackAction (true);
			animatorArm.SetBool ("rotAttack", true);
			// The handle is stored in the base class's coroutines array, at the slot
			// coroutinesCounter returns.
			coroutines [coroutinesCounter ()] = StartCoroutine (attackAafter ());
		}
	}

	private IEnumerator attackAafter()
	{
		yield return new WaitForSeconds (1.5f);
		attackAction (false);
		animatorArm.SetBool ("rotAttack", false);
	}

	private void jumpToPlayer ()
	{
		animatorBody.SetBool("jump",true);
		attackKind = 1;
		attackAction (true);

		// attackKind 1 covers the 3.5 s windup, so touching the boss during it deals 20 to 39
		// damage.
		coroutines [coroutinesCounter ()] = StartCoroutine (jumStart ());
	}

	public IEnumerator jumStart ()
	{
		yield return new WaitForSeconds (3.5f);
		noDamgeMode = true;
		setMapXY (false);
		GC.playSE (53);
		attackKind = 2;
		// Targets the player's cell as read after the windup, not where the player stood when the
		// jump began. attackKind 2 during the flight means 15 to 29 damage.
		jumoGo (player.x, player.y,20f, 1.5f);
	}

	/// <summary>
	/// On landing the boss can be damaged again and re-registers on the map. It then stays down for
	/// 0.3 s plus 3 s before waitDown ends the attack.
	/// </summary>
	public override void jumpFinishAfter()
	{
		attackAction (false,true);
		GC.playSE (14);
		GC.shakeCamera (new Vector3 (0.3f,0.3f,0.3f));
		GameObject skillEffectin = Instantiate (effects, transform.position + new Vector3 (0, -2.05f, 0), Quaternion.Euler (0, 0, 0)) as GameObject;
		skillEffectin.SendMessage ("initialize", 5);
		noDamgeMode = false;
		animatorBody.SetBool("jump",false);
		setMapXY (true);

		coroutines [coroutinesCounter ()] = StartCoroutine (waitEndJump (0.3f));
	}

	public IEnumerator waitEndJump (float time)
	{
		yield return new WaitForSeconds (time);
		animatorBody.SetBool ("down", true);
		coroutines [coroutinesCounter ()] = StartCoroutine (waitDown (3.0f));
	}

	private void rotateToPlayer ()
	{
		attackAction (true);
		attackKind = 2;
		animatorBody.SetBool ("rotate", true);
		GC.playSE (52);
		Vector2 nowpxy = checkWallDirection ();
		// The duration scales with the cells travelled: 5 cells gives 5 × 0.13 = 0.65 s.
		float t = (nowpxy - new Vector2(x,y)).magnitude;
		LeanTween.moveLocal (parentObj, new Vector3 (nowpxy.x * 1.6f, 0f, nowpxy.y * 1.6f * -1f), t * 0.13f).setEase (LeanTweenType.linear).setOnComplete (rotateFinish);
	    
		// x and y are set to the destination before the tween ends, so they already name the
		// target cell while the boss is still moving.
		setMapXY (false);
		x = (int)nowpxy.x;
		y = (int)nowpxy.y;
	}

	private void rotateFinish ()
	{
		nowAttack = false;
		animatorBody.SetBool ("down", true);
		setMapXY (true);
		finishAction ();
		coroutines [coroutinesCounter ()] = StartCoroutine (waitDown (2f));
	}

	public IEnumerator waitDown (float time)
	{
		yield return new WaitForSeconds (time);
		animatorBody.SetBool ("rotate", false);
		animatorBody.SetBool ("down", false);
		attackAction (false);
	}

	public override void deathAction ()
	{
		LeanTween.cancel (gameObject);
		animatorBody.SetBool ("rotate", false);
		animatorBody.SetBool ("down", false);
		animatorBody.SetBool ("jump", false);

		animatorArm.SetBool ("rotAttack", false);
	}

	public override void collisionPlayer ()
	{
		if(nowAttack){
			switch(attackKind){
			case 1:
				attackDmg = Random.Range (20, 40);
				break;
			case 2:
				attackDmg = Random.Range (15, 30);
				break;
			case 0:
				// Random.Range with ints excludes the max, so the erank-scaled upper bound is
				// never rolled.
				attackDmg = Random.Range ((int)(monsterLib.minAttack * GC.erank), (int)(monsterLib.maxAttack * GC.erank));
				break;
			}
			player.attackedFromMonster (attackDmg, direction*90);
		}
	}

	public override void collisionBrokable (Collider other)
	{
		other.SendMessage ("broke");
	}

	public virtual void collisionBox(Collider other)
	{
		attackAction (false);
		animatorBody.SetBool ("rotate", false);

		animatorArm.SetBool ("rotAttack", false);
	}

}
