/*
 * Unity component that holds a run's in-progress state as public fields. These cover dungeon and
 * generator ids, experience and level, gold and score, time limits, consumable counts, items
 * picked up so far and the boss's HP. It has no behaviour of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class saveTemp: MonoBehaviour {
  public int dungeonID;
  public int genID;
  public int genGoal;
  public float erank;
  public float exp;
  public int level;
  public int floorLevel;

  public int tempGold;
  public int score;
  public int AdRessurectCount;

	public bool nowPotalStone;
  public int newShopItemOK;
  public int newMassege;
  public jobLibrary playerStatus;

	public float dungeonTimeMax;
  public float dungeonTime;
	public int	initTime;
  public int hpOriginal;
  public int key;

  public int itemArrow;
	public int itemBom;
	public int itemPotion;
	public int itemBloodPotion;
	public int itemBox;
	public int potalStone;

  public List<item>  getItem = new List<item>();

  public int wantedPerson;
  public bool floorRecored;

  public int bossHP;

  public saveTemp() {}
}
