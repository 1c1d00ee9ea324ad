/*
 * Holds a map as flat per-cell arrays sized xsize*ysize, plus drop items and a goal cell.
 * initializeGenerate sizes every array and then calls initialize, which sizes only the movement
 * and hazard arrays and monsterXY. xsize and ysize must be set before either call.
 */
using UnityEngine;
using System.Collections.Generic;

public class mapData  {
  public ushort xsize;
  public ushort ysize;
  public ushort[] mapchip  = new ushort[0];
  public ushort[] events   = new ushort[0];
  public byte[]   rotate   = new byte[0];
  public byte[]   rotateEv = new byte[0];
  public bool[]   walkable = new bool[0];
  public bool[]   pitfall  = new bool[0];
  public bool[]   ice      = new bool[0];
  public bool[]   monserWalkable = new bool[0];
  public List<item> dropItem = new List<item>();
  public int[]    monsterXY = new int[0];
  public int goalXY;

	public mapData() {
	}
  
  /// <summary>
  /// Array.Resize keeps existing values up to the new length and fills added cells with false or 0,
  /// so a same-sized map keeps its old cell values.
  /// </summary>
  public void initialize() {
    System.Array.Resize( ref this.walkable , xsize*ysize );
    System.Array.Resize( ref this.pitfall  , xsize*ysize );
    System.Array.Resize( ref this.ice      , xsize*ysize );
    System.Array.Resize( ref this.monserWalkable      , xsize*ysize );
    System.Array.Resize( ref this.monsterXY           , xsize*ysize );
  }

  /// <summary>
  /// Also replaces dropItem with an empty list.
  /// </summary>
  public void initializeGenerate(){
    System.Array.Resize( ref this.mapchip   , xsize*ysize );
    System.Array.Resize( ref this.events    , xsize*ysize );
    System.Array.Resize( ref this.rotate    , xsize*ysize );
    System.Array.Resize( ref this.rotateEv  , xsize*ysize );
    this.dropItem = new List<item>();
    this.initialize();
  }

}
