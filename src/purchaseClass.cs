using System;

/// <summary>
/// 決済処理結果を保存するクラス
/// </summary>
public class purchaseClass : Object
{
    /// <summary>
    /// 保存用DBのユーザーID
    /// </summary>
	public string identifier;
    /// <summary>
    /// 保存用DBのユーザートークン
    /// </summary>
	public string APITOKEN;
    /// <summary>
    /// レシート情報
    /// </summary>
	public string receipt;
    /// <summary>
    /// レシートのJSON情報
    /// </summary>
	public string json;
    /// <summary>
    /// レシートの署名部分
    /// </summary>
	public string signature;
    /// <summary>
    /// 購入数
    /// </summary>
	public int gold;
    /// <summary>
    /// 処理結果
    /// </summary>
	public bool status;

	public purchaseClass() {
		this.identifier = GM.MyData.identifier;
		this.APITOKEN = GM.MyData.APITOKEN;
	}

	/// <summary>
	/// 処理結果　及actionが正しいかの判定
	/// </summary>
	/// <returns></returns>
	public bool checkPurchase(){
		if ( !status || this.APITOKEN != GM.MyData.APITOKEN){
			return false;
		}
		return true;
	}
}
