/*
 * Plain record of one monster type's stats, floor range, score and gold, movement and attack
 * settings and drop arrays, with no logic. Resurrection, turnWhenAttaked, interval, sleep,
 * attackRange and safeDistance default to zero or false, and both int arrays start empty.
 */
using UnityEngine;

public class monsterLibrary  {
  public int    id;
  public int    objectID;

  public string name;
  public int    maxhp;
  public int    minAttack;
  public int    maxAttack;
  public int    minDefence;
  public int    maxDefence;
  public int    blood;
  public int    sortID;
	public int		floorMin;
	public int		floorMax;
  public int    speed;

	public int		score;
	public int		goldRand;
	public int		minGold;
	public int		maxGold;

	public int		moveanime;
	public int		movetype;
  public int    moveMethod;
  public int    attackmethod;

  public int[]  item      = new int[0];
  public int[]  droprand  = new int[0];

	public int    Resurrection = 0;
	public int    searchDistance;
  public bool   turnWhenAttaked = false;

  public float  interval        = 0;
	public float  moveSpeed;
	public float  attackWaitBefore;
	public float  attackWaitAfter;

  public int    sleep = 0;
  public int    attackRange = 0;
  public int    safeDistance = 0;

	public monsterLibrary() {
	}
}
