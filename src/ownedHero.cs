/*
 * Plain record of an owned character's id, experience and level. The one-argument constructor
 * starts both counters at zero.
 */
using UnityEngine;

/// <summary>
/// 所持キャラクター情報を保存するクラス
/// </summary>
public class ownedHero 
{
	public int id;
	public int exp;
	public int level;
	// Use this for initialization
	public ownedHero(int input_id)
	{
		id = input_id;
		exp = 0;
		level = 0;
	}
	public ownedHero(int input_id, int input_exp, int input_level)
	{
		id = input_id;
		exp = input_exp;
		level = input_level;
	}
}
