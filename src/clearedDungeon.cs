/*
 * Stores the id of a cleared dungeon together with a floor and a score.
 */
using UnityEngine;

public class clearedDungeon  {
  public int  id;
  public int  floor;
  public int  score;

  public clearedDungeon( int id, int floor, int score ) {
    this.id    = id;
    this.floor = floor;
    this.score = score;
  }
}
