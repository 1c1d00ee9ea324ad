/*
 * Picks tile IDs for a dungeon level. The constructor fixes a theme row and the water IDs. Each
 * getFloorSet call draws one floor/wall pair from that theme's row of the static table and bundles
 * it with warterID in a floorSet.
 */
using System;
using UnityEngine;

public class dungeonTheme
{

	public int themeID;
	public ushort warterID;

	// 筏を置いたときの水DATAを決める。
	public ushort ikadaWater;

	/// <summary>
	/// An out-of-range themeID, including a negative one, is replaced by a random row index, so the
	/// stored themeID always indexes floorWallSet.
	/// </summary>
	public dungeonTheme( int themeID, int waterID )
	{
		if( themeID < 0 || themeID >= floorWallSet.GetLength( 0 ) )
		{
			themeID = UnityEngine.Random.Range( 0, floorWallSet.GetLength( 0 ) );
		}

		this.themeID = themeID;

		switch( waterID )
		{
		case 1:
			this.warterID = 10;
			this.ikadaWater = 10;
			break;

		case 2:
			this.warterID = 26;
			this.ikadaWater = 26;
			break;

		// Any waterID other than 1 or 2 gives warterID 0 but still sets ikadaWater to 10.
		default:
			this.warterID = 0;
			this.ikadaWater = 10;
			break;

		}

	}

	// ユニット配置は一つずつテーブルから選ぶ
	private static ushort[,] floorWallSet = {
	
	// 城
	{
		1, 6,
		1, 6,
		1, 6,
		1, 6,
		1, 6,
		1, 6,
		2, 6,
		21, 6,
		5, 6,
		5, 6,
	},

	// 炭鉱
	{
		1, 9,
		1, 9,
		1, 9,
		1, 9,
		1, 14,
		1, 14,
		2, 14,
		5, 14,
		12, 14,
		12, 14,
	},

	// 神殿
	{
		1, 9,
		1, 9,
		1, 9,
		1, 9,
		1, 6,
		1, 6,
		13, 14,
		5, 14,
		21, 14,
		21, 14,
	},

	// 遺跡
	{
		1, 6,
		1, 6,
		8, 6,
		12, 6,
		12, 6,
		1, 6,
		5, 14,
		12, 14,
		21, 33,
		21, 33,
	},

	// 鉱山
	{
		11, 9,
		11, 9,
		11, 9,
		11, 9,
		12, 9,
		1, 6,
		5, 14,
		11, 14,
		21, 9,
		21, 9,
	},

	// 洞窟
	{
		21, 33,
		21, 33,
		21, 33,
		21, 33,
		21, 33,
		1, 33,
		1, 33,
		12, 33,
		5, 33,
		8, 33,
	},

	// 墓場
	{
		21, 20,
		21, 20,
		21, 20,
		21, 20,
		21, 9,
		1, 6,
		1, 14,
		25, 20,
		11, 9,
		5, 14,
	},

	// ダンジョン
	{
		2, 3,
		2, 3,
		2, 3,
		2, 3,
		18, 3,
		2, 3,
		2, 3,
		5, 6,
		1, 9,
		25, 20,
	},

	// 洋館
	{
		27, 29,
		27, 30,
		27, 30,
		27, 30,
		18, 30,
		27, 30,
		2, 30,
		27, 29,
		27, 32,
		2, 14,
	},

	};

	
	public floorSet  getFloorSet()
		{
			
			// Each row holds 20 values, so s is a pair index in [0, 10). Repeated pairs weight the
			// draw: in the first row, pair (1, 6) fills 6 of the 10 slots, a 60% chance.
			int s = UnityEngine.Random.Range( 0, floorWallSet.GetLength( 1 ) / 2 );
			
			return new floorSet( floorWallSet[ themeID, s * 2 ], floorWallSet[ themeID, (s * 2)+ 1 ], this.warterID ) ;
		}
}



public class floorSet
{

	public ushort floor;
	public ushort wall;
	public ushort water;

	public floorSet(ushort floor, ushort wall, ushort water )
	{
		this.floor = floor;
		this.wall = wall;
		this.water = water;
	}

}
