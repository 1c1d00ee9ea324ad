/*
 * Tracks a dungeon by id. Every new instance starts as not cleared.
 */
using UnityEngine;

public class superDimensionDungeon  {
  public int  id;
  public bool cleared;

  public superDimensionDungeon( int id ) {
    this.id      = id;
    this.cleared = false; 
  }
}
