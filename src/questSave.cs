/// <summary>
/// クエストの保存クラス
/// </summary>
public class questSave
{
	/// <summary>
	/// ID
	/// </summary>
	public int id;
	/// <summary>
	/// やったよ！の数
	/// </summary>
	public int count;
	/// <summary>
	/// 報酬を受け取ったか
	/// </summary>
	public bool complete;
	/// <summary>
	/// 倒すモンスターの種類
	/// </summary>
	public int monsterID;
	/// <summary>
	/// 目標の数
	/// </summary>
	public int achieveNumber;


	// Use this for initialization
	public questSave(int id, int monsterID, int achieveNumber)
	{
		this.id = id;
		this.monsterID = monsterID;
		this.count = 0;
		this.achieveNumber = achieveNumber;
		this.complete = false;
	}
}
