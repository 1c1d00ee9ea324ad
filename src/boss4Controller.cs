/*
 * Runs a boss fight's state machine. Update picks an attack at fixed intervals from the player's
 * grid position, and each attack sets nowAction to block further choices until its coroutine chain
 * clears it. attackedFrom adds up damage until a random threshold triggers a timed down state.
 * makeMonster spawns minions in bursts, and collisionPlayer turns attackKind into damage while
 * nowAttack is set. startBoss must run first, because every attack uses the animators and prefabs
 * it loads.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class boss4Controller : bossController {
	Animator animatorBody;
	Animator animatorNeck;
	Animator animatorRArm1;
	Animator animatorLArm1;

	Animator animatorJaw;

	GameObject fire;
	GameObject bossSmokeEffect;
	GameObject wave;
	GameObject head;
	
	int distance;

	int startDefeatCount;
	int nowMonsterCount;
	
	int nagiharai;
	
	int dmgTotal;
	bool downstart;
	bool nowdown;
	int nextDown;
	int countWave;
	
	int mxy;
	int mpx;
	int mpy;
	
	int attackDmg;	
	
	void Update () {
		// Nothing is chosen while an attack or down sequence is running: nowAction stays true
		// until that sequence's last coroutine clears it.
		if( !Hibernation && !GC.stopMonster && hp > 0  && !nowAction){
			timer += Time.deltaTime;
			if( timer > nextInterval ){
				// A down queued by attackedFrom takes priority over every attack and also skips
				// this tick's spawn attempt.
				if(downstart){
					down();
				}else{
					countWave++;
					distance = checkPlayrDistance(20f,false);
					if(distance < 14){
						
						// countWave counts every non-down interval, so after the boss drops below
						// 30% HP a wave needs more than 15 intervals since the last one.
						if(getHpPer() < 0.3f && countWave > 15){
							countWave = 0;
							attackWave();
						}else
						if(player.x >= 8 && player.y >= 6 && player.x <= 14 && player.y <= 10  ){
							if( UnityEngine.Random.Range(0,3) == 0 ){
								leftNagiharai();
							}
						}else
						if(player.x >= 5 && player.y >= 6 && player.x <= 12 && player.y <= 10  ){
							if( UnityEngine.Random.Range(0,3) == 0 ){
								rightNagiharai();
							}
						}else
						if(player.x >= 15 && player.y >= 9 && player.x <= 20 && player.y <= 14  ){
							if( UnityEngine.Random.Range(0,3) == 0 ){
								leftAttack();
							}
						}else
						if(player.x >= 1 && player.y >= 10 && player.x <= 5 && player.y <= 14   ){
							if( UnityEngine.Random.Range(0,3) == 0 ){
								rightAttack();
							}
						}else
						if(player.y > 10 && player.x > 5 && player.x < 15 ){
							if( UnityEngine.Random.Range(0,4) == 0 ){
								startFire();
							}else{
								makeMonster();
							}
						}
					}
					//出現gimic.out
					makeMonster();
				}
				timer = 0;
			}
			
		}
		
	}
	public void startBoss(){
		dmgTotal = 0;
		countWave = 0;
		downstart = false;
		nowdown = false;
		// Saves the dungeon's defeat count so makeMonster can count only the minions killed since
		// the fight began.
		startDefeatCount = GC.newdungeon.defeated;
		nowMonsterCount = 0;
		// The integer Random.Range excludes its upper bound, so the down threshold is 800 to 1199
		// damage.
		nextDown = UnityEngine.Random.Range(800,1200);
		attackKind = 0;
		nowAttack = false;
		ImFlying = false;
		// Clears the boss's own tile in the monster occupancy grid.
		GC.newdungeon.map.monsterXY[x + (y * GC.newdungeon.map.xsize) ] = -1;
		transform.localPosition= new Vector3(0.0f,-0.04f,0.0f);
		transform.localRotation = Quaternion.Euler(0, 180, 0);
		animatorNeck = transform.FindChild("body/neck1").GetComponent<Animator>();
		animatorRArm1 = transform.FindChild("body/Rarm1").GetComponent<Animator>();
		animatorLArm1 = transform.FindChild("body/Larm1").GetComponent<Animator>();
		animatorJaw = transform.FindChild("body/neck1/neck2/neck3/head/jaw").GetComponent<Animator>();
		animatorBody = transform.FindChild("body").GetComponent<Animator>();
		fire = Resources.Load("boss/boss4Fire") as GameObject;
		bossSmokeEffect = Resources.Load("effects/bossSmokeEffect") as GameObject;
		wave = Resources.Load("boss/wave") as GameObject;
		head = transform.FindChild("body/neck1/neck2/neck3/head").gameObject;
	}

	public override void attackedFrom(int ap){
		// Damage taken while down is ignored, and dmgTotal is only reset when downEnd finishes.
		// This only queues the down, which Update starts at its next interval.
		if(!nowdown){
			dmgTotal+=ap;
			if( dmgTotal > nextDown ){
				nextDown = UnityEngine.Random.Range(800,1200);
				downstart = true;
			}
		}
	}
	////wave start
	public void attackWave(){
		nowAction = true;
		animatorBody.SetBool("wave",true);
		coroutines[coroutinesCounter()] = StartCoroutine(wavePre());
	}
	/// <summary>
	/// Holds the windup pose for 3.5 s, then releases it and chains the wave spawn 0.2 s later, at
	/// the point where control returns to Update.
	/// </summary>
	public IEnumerator wavePre (){
		yield return new WaitForSeconds (3.5f);
		animatorBody.SetBool("wave",false);
		coroutines[coroutinesCounter()] = StartCoroutine(waveStart());
	}	
	public IEnumerator waveStart (){
		yield return new WaitForSeconds (0.2f);
		nowAction = false;
		GC.playSE(59);
		GameObject waveObj = Instantiate (wave, new Vector3 (10.72f, 1.2f, -7), Quaternion.Euler (90, 180, 0)) as GameObject;
		waveObj.name = "boss4wave";
	}	
	//down start	
	public void down(){
		// attackKind is set to 1 but nowAttack is false, so touching the player during a down
		// deals no damage.
		nowdown = true;
		
		nowAttack = false;
		downstart = false;
		nowAction = true;
		attackKind = 1;
		GC.playSE(52);
		animatorBody.SetBool("down",true);
		animatorLArm1.SetBool("down",true);
		animatorRArm1.SetBool("down",true);
		// The boss stays down for a random 6 to 8 seconds before downEnd restores normal
		// behaviour.
		coroutines[coroutinesCounter()] = StartCoroutine(downEnd(UnityEngine.Random.Range(6f,8f)));
	}
	public IEnumerator downEnd (float tm){
		yield return new WaitForSeconds (tm);
		animatorBody.SetBool("down",false);
		animatorLArm1.SetBool("down",false);
		animatorRArm1.SetBool("down",false);
		nowAction = false;
		nowdown = false;
		nowAttack = false;
		attackKind = 0;
		dmgTotal = 0;
	}
	
	
	//attack nagiharai start	000000000000
	public void leftNagiharai(){
		GC.playSE(55);
		nowAction = true;
		nowAttack = true;
		attackKind = 2;
		// Resetting the counter lets collisionPlayer deal damage at most twice during this
		// 2-second sweep.
		nagiharai = 0;
		animatorLArm1.SetBool("attack2",true);
		coroutines[coroutinesCounter()] = StartCoroutine(leftNagiharaiEnd(2f));
	}
	public IEnumerator leftNagiharaiEnd (float tm){
		yield return new WaitForSeconds (tm);
		attackKind = 0;
		nowAttack = false;
		nowAction = false;
		animatorLArm1.SetBool("attack2",false);
	}
	//attack nagiharai start
	public void rightNagiharai(){
		GC.playSE(55);
		nowAction = true;
		nowAttack = true;
		attackKind = 2;
		nagiharai = 0;
		animatorRArm1.SetBool("attack2",true);
		coroutines[coroutinesCounter()] = StartCoroutine(rightNagiharaiEnd(2f));
	}
	public IEnumerator rightNagiharaiEnd (float tm){
		yield return new WaitForSeconds (tm);
		attackKind = 0;
		nowAttack = false;
		nowAction = false;
		animatorRArm1.SetBool("attack2",false);
	}
	
	
	//attack start000000000000
	public void leftAttack(){
		nowAction = true;
		animatorLArm1.SetBool("attack1",true);
		// A 1.1 to 2.1 s windup. Then leftAttack1 opens a 0.14 s hit window (kind 1, double
		// damage) before leftAttack2 spawns smoke at a fixed world position and closes it.
		coroutines[coroutinesCounter()] = StartCoroutine(leftAttack1(UnityEngine.Random.Range(1.1f,2.1f)));
	}
	public IEnumerator leftAttack1 (float tm){
		yield return new WaitForSeconds (tm);
		attackKind = 1;
		nowAttack = true;
		GC.playSE(55);
		animatorLArm1.SetBool("attack1",false);
		coroutines[coroutinesCounter()] = StartCoroutine(leftAttack2());
	}	
	public IEnumerator leftAttack2 (){
		yield return new WaitForSeconds (0.14f);
		GameObject smoke = Instantiate (bossSmokeEffect, new Vector3 (27.2f, 0f, -17.600f), Quaternion.Euler (0,0, 0)) as GameObject;
		smoke.GetComponent<smokeAttack> ().initialize(UnityEngine.Random.Range(10,20));
		GC.playSE(8);
		nowAction = false;
		GC.shakeCamera(new Vector3(0.3f,0.3f,0.3f));
		attackKind = 0;
		nowAttack = false;
	}

	//attack start
	public void rightAttack(){
		nowAction = true;
		animatorRArm1.SetBool("attack1",true);
		// Same sequence as leftAttack, with a shorter 1.4 to 1.8 s windup and the smoke placed on
		// the other side.
		coroutines[coroutinesCounter()] = StartCoroutine(rightAttack1(UnityEngine.Random.Range(1.4f,1.8f)));
	}
	public IEnumerator rightAttack1 (float tm){
		yield return new WaitForSeconds (tm);
		attackKind = 1;
		GC.playSE(55);
		nowAttack = true;
		animatorRArm1.SetBool("attack1",false);
		coroutines[coroutinesCounter()] = StartCoroutine(rightAttack2());
	}	
	public IEnumerator rightAttack2 (){
		yield return new WaitForSeconds (0.14f);
		GameObject smoke = Instantiate (bossSmokeEffect, new Vector3 (4.8f, 0f, -19.2f ), Quaternion.Euler (0,0, 0)) as GameObject;
		smoke.GetComponent<smokeAttack> ().initialize(UnityEngine.Random.Range(10,20));
		GC.playSE(8);
		nowAction = false;
		nowAttack = false;
		GC.shakeCamera(new Vector3(0.3f,0.3f,0.3f));
		attackKind = 0;
	}	
	public void makeMonster(){
		// The number of live minions is those spawned minus those defeated since startBoss. A new
		// one needs fewer than 6 alive, and then passes a one-in-six roll.
		if( nowMonsterCount - (GC.newdungeon.defeated - startDefeatCount) < 6 ){
			if( UnityEngine.Random.Range(0,6) == 0 ){
				// Picks a tile within 5 of the player on each axis, because the integer range
				// excludes player.x + 6, and clamps it to the map. For example, player x = 2 gives
				// -3 to 7, and anything below 0 becomes 0.
				mpx = UnityEngine.Random.Range(player.x - 5, player.x + 6);
				mpy = UnityEngine.Random.Range(player.y - 5, player.y + 6);
				if(mpx < 0)mpx = 0;
				if(mpx >= GC.newdungeon.map.xsize)mpx = GC.newdungeon.map.xsize - 1;
				if(mpy < 0)mpy = 0;
				if(mpy >= GC.newdungeon.map.ysize)mpy = GC.newdungeon.map.ysize - 1;
				mxy = mpx + (mpy * GC.newdungeon.map.xsize);
				// Only spawns on a walkable tile with no event. Otherwise the attempt is dropped,
				// and the minion count is not increased.
				if(GC.newdungeon.map.walkable[mxy] && GC.newdungeon.map.events[mxy] == 0){
					GC.newdungeon.map.events[mxy] = 19;	
					// Splits the flat index back into x by remainder and y by division for
					// checkEvent.
					GC.newdungeon.checkEvent(19, (mxy)%GC.newdungeon.map.xsize, (mxy)/GC.newdungeon.map.xsize, 0);
					nowMonsterCount ++;
				}
			}
		}
	}	
	//start fire
	public void startFire(){
		nowAction = true;
		GameObject obj;
		obj = Instantiate (fire, new Vector3 (0f, 0f, 0f), Quaternion.Euler (12.419f, -90f, 0) ) as GameObject;
		// The fire is parented to the head, so it follows the neck animation. Its local transform
		// is set again after parenting.
		obj.transform.parent = head.transform;
		obj.name = "boss4fire";
		obj.transform.localPosition = new Vector3 (-1.74f, -0.2f, 0f);
		obj.transform.localRotation = Quaternion.Euler (12.419f, -90f, 0);
		animatorNeck.SetBool("isFire",true);
		animatorJaw.SetBool("jawopen",true);
		coroutines[coroutinesCounter()] = StartCoroutine(fireEnd());
		coroutines[coroutinesCounter()] = StartCoroutine(fireSound());
	}
	
	public IEnumerator fireSound (){
		yield return new WaitForSeconds (1.100f);
		GC.playSE(56);
	}
	public IEnumerator fireEnd (){
		// The breath blocks new actions for 10.5 s. Its sound plays separately, 1.1 s after the
		// start.
		yield return new WaitForSeconds (10.5f);
		animatorJaw.SetBool("jawopen",false);
		nowAction = false;
		animatorNeck.SetBool("isFire",false);
	}	
	
	
	public override void attackedFromBomEvent(){
	}
	public override void moveFinishAfter(){
	}
	public override void deathAction() {
		LeanTween.cancel(this.gameObject);
		animatorNeck.Stop();
		animatorBody.Stop();
		animatorNeck.Stop();
		animatorRArm1.Stop();
		animatorLArm1.Stop();
		animatorJaw.Stop();
	}

	/// <summary>
	/// Damage is dealt only while an attack has opened its hit window with nowAttack.
	/// </summary>
	public override void collisionPlayer(){
		if(nowAttack){
			switch( attackKind ){
			case 0:
				// Kind 0 scales the monster's attack range by GC.erank.
				attackDmg = UnityEngine.Random.Range((int)(monsterLib.minAttack * GC.erank),(int)(monsterLib.maxAttack * GC.erank));
				break;
			case 1:
				attackDmg = UnityEngine.Random.Range(monsterLib.minAttack * 2,monsterLib.maxAttack * 2);
				break;
			case 2:
				// A sweep can hit up to twice, and later contacts are ignored until the next sweep
				// resets nagiharai.
				if(nagiharai  < 2){
					nagiharai++;
					attackDmg = UnityEngine.Random.Range(monsterLib.minAttack,monsterLib.maxAttack);
				}else{
					return;
				}
				break;
			}
			// direction * 90 turns the boss's facing index into degrees for the hit.
			player.attackedFromMonster(attackDmg, direction * 90);
		}
	}
	public override void collisionBrokable(Collider other){
		other.SendMessage("broke");
	}	
	public virtual void collisionBox(Collider other){
		attackAction(false);
	}	
}
