/*
 * Weighted table of map chips. insert appends to parallel arrays, and getChip rolls 0 to 9999
 * against running weight sums to pick an entry.
 */
using UnityEngine;

public class mapTable  {
  public int id;
  public int[]  chip     = new int[0];
  public int[]  rand     = new int[0];
  public bool[] walkable = new bool[0];
  public bool[] pitfall  = new bool[0];

	public mapTable() {
	}

	/// <summary>
	/// pitfall grows with the other arrays but is never set here, so new entries are false.
	/// </summary>
	public void insert( int inchip, int inrand, bool inwalkable ) {
	    int n = chip.Length;
	    System.Array.Resize( ref this.chip     , n+1 );
	    System.Array.Resize( ref this.rand     , n+1 );
	    System.Array.Resize( ref this.walkable , n+1 );
	    System.Array.Resize( ref this.pitfall  , n+1 );
	    this.chip[n]       = inchip;
	    this.rand[n]       = inrand;
	    this.walkable[n]   = inwalkable;
	    n++;
	}

  /// <summary>
  /// Needs at least one entry and uses index 0 if the sums never reach the roll. Returns chip,
  /// walkable and pitfall as x, y and z, with the flags as 1 or 0.
  /// </summary>
  public Vector3 getChip() {
    int rand = Random.Range( 0, 10000 );
    int acc = 0;
    int n;
    int ndef = 0;
    for( n=0; n < this.rand.Length; n++ ) {
      acc += this.rand[n];
      if ( rand <= acc ) {
        ndef = n;
        break;
      }
    }

    int walkable = (this.walkable[ndef])?1:0;
    int pitfall  = (this.pitfall[ndef] )?1:0;

    return new Vector3( chip[ndef], walkable, pitfall );
  }
}
