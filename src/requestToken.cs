/// <summary>
/// The constructor copies the identifier into GM.MyData, stores a hash of the saved token with it,
/// then mirrors both here.
/// </summary>
public class requestToken {

	public string identifier;

	public string APITOKEN;

	public requestToken() {
		GM.MyData.identifier = GM.IdentifierData.identifier;
		GM.MyData.APITOKEN = savedata.getHashApiToken(GM.IdentifierData.APITOKEN, GM.MyData.identifier);
		this.identifier = GM.MyData.identifier;
		this.APITOKEN = GM.MyData.APITOKEN;
	}
}
