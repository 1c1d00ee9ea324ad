/*
 * Holds a job's base stats, starting item counts, timing values and reward corrections. The
 * constructor fills defaults with maxhp equal to hp.
 */
using UnityEngine;

public class jobLibrary  {
  public int    objectID;

  public string name;
  public string description;
  public string image;
  public Texture imageTexture;

  public int    hp;
  public int    attack;
  public int    speed;
  public int    defence;
  public int    skill;
  public string skillDescription;
  public int    itemArrow;
  public int    itemBom;
  public int    itemPotion;
  public int    itemBloodPotion;
  public float  moveSpeed;
  public float  attackWaitBefore;
  public float  attackWaitAfter;

  public int    correctionCoin;
  public int    correctionScore;
  public int    correctionBlood;
  public int    maxhp;

  public jobLibrary() {
    this.objectID = 0;
    this.maxhp=this.hp     = 100;
    this.attack            = 10;
    this.speed             = 5;
    this.defence           = 100;
    this.moveSpeed         = 0.15f;
    this.attackWaitBefore  = 0.1f;
    this.attackWaitAfter   = 0.1f;
    this.correctionCoin    = 100;
    this.correctionScore   = 100;
    this.correctionBlood   = 100;
  }

  /// <summary>
  /// Sets maxhp to the current hp on this instance before the shallow copy, so both the original
  /// and the clone end with maxhp equal to hp.
  /// </summary>
  public jobLibrary Clone() {
  	this.maxhp = this.hp;
    return (jobLibrary) MemberwiseClone();
  }

}
