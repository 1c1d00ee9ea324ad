/*
 * Plain data record for a single dungeon: table and map indices, display text and image,
 * difficulty and an unlock flag.
 */
using UnityEngine;

public class dungeonList {
	public int id;
	
	public string name;

	public int mapTable;

	public int eventTable;

	public int mapData;
	
	public string image;
	
	public int difficulty;
	
	public int finishTime;

	public bool unlockFlg;
	
	public string description;

	public Texture imageTexture;

	public dungeonList (){
	}
}
