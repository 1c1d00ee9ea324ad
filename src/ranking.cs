/*
 * Plain ranking containers. ranking holds one player's total, this-week and last-week entries plus
 * an expired value. rankingList holds whole lists for the same three periods, and rankingData is
 * one row of rank, name, floor and score.
 */
using UnityEngine;
using System.Collections.Generic;

public class ranking  {
  public rankingData totalRank;
  public rankingData thisWeekRank;
  public rankingData lastWeekRank;
  public int expired; 

	public ranking() {
	}
}

public class rankingList {
  public List<rankingData> totalRankingList      = new List<rankingData>();
  public List<rankingData> thisWeeklyRankingList = new List<rankingData>();
  public List<rankingData> lastWeeklyRankingList = new List<rankingData>();

  public rankingList() {
  }
}

public class rankingData {
  public int rank ;
  public string userName ;
  public int floor ;
  public int score ;

  public rankingData() {
  }

  public rankingData( int rank, string name, int floor, int score ) {
    this.rank     = rank;
    this.userName = name;
    this.floor    = floor;
    this.score    = score;
  }

}
