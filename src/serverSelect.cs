/// <summary>
/// サーバー選択情報を保存するクラス
/// </summary>
public class serverSelect
{
	public int version;
	/// <summary>
	/// Base URLs for data, image and API requests.
	/// </summary>
	public string data_server_url;
	public string image_server_url;
	public string api_server_url;
	/// <summary>
	/// Flags for development and maintenance states.
	/// </summary>
	public bool develop_flg;
	public bool maintenance_flg;
	
	public serverSelect() {
	}
}
