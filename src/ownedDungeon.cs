using UnityEngine;

/// <summary>
/// 保有ダンジョン情報
/// </summary>
public class ownedDungeon
{
	// ダンジョンのグループID
	public int groupID;
	// ダンジョンのID
	public int id;
	// ダンジョン進行度
	public int count;
	// ダンジョンの踏破情報(購入ダンジョンのみ)
	public int bigcoin;
	// ハイスコア
	public int highScore;
	// ハイスコア記録キャラ
	public int highScoreHero;
	// キー情報
	public bool cleared;
	// Use this for initialization
	public ownedDungeon (int id, int count, int bigcoin, int highScore, bool clearedd, int groupid)
	{
		this.id = id;
		this.count = count;
		this.bigcoin = bigcoin;
		this.highScore = highScore;
		highScoreHero = 0;
		this.cleared = clearedd;
		groupID = groupid;
	}
}
