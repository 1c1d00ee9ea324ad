/*
 * Drives the second boss's AI on a timer. Close in, it swings its sword or, when hurt, rings
 * itself with ice walls. At middle range it sometimes casts fire or meteors, and further out it
 * dashes to the cell getPlayrInRange returns. Melee and dash set attackKind so collisionPlayer can
 * double the dash's damage. Spells end the attack at once through attackAction(false,true) and
 * then pause through waitAction. startBoss must run first to load the animators and spell prefabs.
 */
using UnityEngine;
using System.Collections;

public class boss1Controller : bossController
{

	private Animator animatorBody;
	private Animator animatorArm;
	private GameObject rangeObj;
	private GameObject icewall;
	private GameObject meteoMagic;
	private GameObject magicParticle;


	private int distance;
	private Vector2 plxy;
	private int attackDmg;

	// Update is called once per frame
	void Update()
	{
		if (!Hibernation && !GC.stopMonster && hp > 0 && !nowAction) {
			timer += Time.deltaTime;
			if (timer > nextInterval) {
				distance = checkPlayrDistance (30f, true);
				if (distance <= 1) {
					if (getHpPer () < 0.3f && Random.Range (0, 4) == 0) {
						iceWall ();
					} else {
						attackA ();
					}
				} else if (distance <= 4) {
					// One decision in five casts a spell. Below 20% HP that cast is meteo instead
					// of fire.
					if (Random.Range (0, 5) == 0) {
						if (getHpPer () < 0.2f) {
							meteo ();
						} else {
							fire ();
						}
					} else {
						headToPlayer ();
					}
				} else if (distance > 4 && distance <= 10) {
					plxy = getPlayrInRange (10);
					// An x of -1 means getPlayrInRange found no target cell.
					if (plxy.x != -1) {
						tukiAttack (plxy);
					} else {
						headToPlayer ();
					}
				} else {
					headToPlayer ();
				}
				timer = 0f;

				// Once HP is below 40%, decisions come five times as often: an interval of 2 s
				// becomes 0.4 s. Nothing here restores it.
				if (getHpPer () < 0.4f) {
					nextInterval = monsterLib.interval * 0.2f;
				}
			}
		}
	}

	public void startBoss ()
	{
		transform.localPosition = new Vector3 (0f, 0f, 0f);
		colorObject.Add (transform.FindChild ("body").gameObject);
		colorObject.Add (transform.FindChild ("body/shield").gameObject);
		colorObject.Add (transform.FindChild ("body/arm").gameObject);
		colorObject.Add (transform.FindChild ("body/left_arm").gameObject);

		animatorBody = transform.FindChild("body").GetComponent<Animator>();
		animatorArm = transform.FindChild("body/arm").GetComponent<Animator>();
		rangeObj = Resources.Load ("magic/firemagic") as GameObject;
		this.icewall = Resources.Load ("magic/icewallenemy") as GameObject;
		meteoMagic = Resources.Load ("magic/meteoMagic") as GameObject;
		magicParticle = Resources.Load ("effects/magicParticle") as GameObject;

		Instantiate (magicParticle, new Vector3 (-200.6f, 0f, 2001.6f), Quaternion.Euler (-90, 0, 0));
	}

	public override void moveFinishAfter()
	{
	}

	private void attackA ()
	{
		if (!nowAttack) {
			GC.playSE (16);
			attackKind = 0;
			attackAction (true);

			animatorBody.SetBool ("jumpAttack", true);
			animatorArm.SetBool ("swingSword", true);
			coroutines [coroutinesCounter ()] = StartCoroutine (attackAafter ());
		}
	}

	private IEnumerator attackAafter()
	{
		yield return new WaitForSeconds (0.8f);
		attackAction (false);
		animatorBody.SetBool("jumpAttack",false);
		animatorArm.SetBool("swingSword",false);
	}

	private void tukiAttack (Vector2 pxy)
	{
		if (!nowAttack) {
			GC.playSE (16);
			attackKind = 1;
			attackAction (true);
			// The dash takes 0.15 s. Cell (x, y) maps to world position (x × 1.6, 0, -y × 1.6).
			LeanTween.moveLocal (parentObj, new Vector3 (pxy.x * 1.6f, 0f, pxy.y * 1.6f * -1f), 0.15f).setEase (LeanTweenType.linear).setOnComplete (tukiFinish);
			// The monsterXY grid is row-major: with xsize 20, cell (3, 2) is index 43. The old
			// cell is cleared to -1 before the new cell gets this boss's id.
			GC.newdungeon.map.monsterXY [x + y * GC.newdungeon.map.xsize] = -1;
			x = (int)pxy.x;
			y = (int)pxy.y;
			GC.newdungeon.map.monsterXY [x + y * GC.newdungeon.map.xsize] = MyArryaID;
		}
	}

	private void tukiFinish ()
	{
		attackAction (false);
		// Chains straight into the sword swing, which runs only if nowAttack is no longer set.
		attackA ();
	}	

	private void fire ()
	{
		attackAction (false,true);
		GameObject fire = Instantiate(rangeObj, transform.position + new Vector3 (0,0.85f,0),Quaternion.Euler (0,direction*90+180,0)) as GameObject;
		fire.name = "firemagic";
		GC.playSE (11);

		StartCoroutine (waitAction (2f));
	}

	private void iceWall ()
	{
		attackAction (false, true);
		// Fills the eight cells around the boss, skipping its own, with jittered and tilted walls
		// that each deal 30 on contact.
		for (int a = y - 1; a <= y + 1; a++) {
			for (int i = x - 1; i <= x + 1; i++) {
				if (x != i || y != a) {
					GameObject wall = Instantiate (icewall, new Vector3 (i * 1.6f + Random.Range (-0.2f, 0.2f), 0, a * -1.6f + Random.Range (-0.2f, 0.2f)), Quaternion.identity) as GameObject;
					wall.GetComponent<icewallEnemy> ().initialize (30);
					wall.transform.localRotation = Quaternion.Euler (Random.Range (-15f, 15f), Random.Range (-15f, 15f), 0);
				}
			}
		}
		GC.playSE (11);
		StartCoroutine (waitAction (3f));
	}

	private void meteo ()
	{
		setMagicParticle ();
		attackAction (false,true);
		GC.playSE (11);
		GameObject rainmeteo = Instantiate(meteoMagic, new Vector3(0,0,0),Quaternion.identity) as GameObject;
		rainmeteo.GetComponent<meteoMagic> ().initializeFromBoss (x, y);
		StartCoroutine (waitAction (3f));
	}

	public override void deathAction ()
	{
		LeanTween.cancel (gameObject);
		animatorBody.SetBool("jumpAttack",false);
		animatorArm.SetBool("swingSword",false);
	}

	private void setMagicParticle ()
	{
		Instantiate (magicParticle, new Vector3 (x * 1.6f, 0f, y * 1.6f * -1f), Quaternion.Euler (-90, 0, 0));
	}

	public override void collisionPlayer ()
	{
		Debug.Log ("PLAY");
		if(nowAttack){
			switch(attackKind){
			case 0:
				attackDmg = Random.Range ((int)(monsterLib.minAttack * GC.erank), (int)(monsterLib.maxAttack * GC.erank));
				break;
			case 1:
				// The doubling is applied after truncation: a minAttack of 10 with erank 1.5 gives
				// 15 × 2 = 30.
				attackDmg = Random.Range ((int)(monsterLib.minAttack * GC.erank)*2, (int)(monsterLib.maxAttack * GC.erank)*2);
				break;
			}
			player.attackedFromMonster (attackDmg, direction*90);
		}
	}

	/// <summary>
	/// Empty: this boss leaves breakables and boxes untouched.
	/// </summary>
	public override void collisionBrokable (Collider other)
	{
		
	}

	public virtual void collisionBox(Collider other)
	{
		
	}

}
