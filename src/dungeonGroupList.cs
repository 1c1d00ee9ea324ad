/*
 * Plain data record describing a group of dungeons, with display text, an image, per-platform
 * store product IDs and score counters.
 */
using UnityEngine;

public class dungeonGroupList {
	public int id;

	public string name;

	public string image;

	public int count;

	public string leaderboardID;

	public string description;

	public Texture imageTexture;

	public string goodsID_iOS;

	public string goodsID_Android;

	public int highScore;

	public int clearedDungeon;

	public int totalBigcoins;

	public dungeonGroupList(){
	}
}
