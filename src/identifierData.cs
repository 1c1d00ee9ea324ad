/*
 * Loads the identifier from PlayerPrefs, where it is stored as Base64 text of bytes from
 * Crypt.AES's local encryption, and records platform, language and OS strings. setIdentifier
 * writes the identifier back the same way. While GM.DEBUG is set, both use a separate key, so the
 * two stored identifiers stay apart.
 */
using UnityEngine;

public class identifierData  {
  public string identifier;
  public string APITOKEN;
	public string pushToken;
  public string deviceType;
  public string language;
  public string os;
  public bool   dataLoadedFlg;

	public identifierData() {
    identifier = string.Empty;
    string identifierStrage = "identifier";
    if( GM.DEBUG ) {
      identifierStrage = "identifierDev";
    }
    // With no stored key, identifier stays empty.
    if( PlayerPrefs.HasKey( identifierStrage ) ) {
      Crypt.AES aes = new Crypt.AES();
      byte[] encrypt = System.Convert.FromBase64String( PlayerPrefs.GetString( identifierStrage ) );
      byte[] decrypt = aes.DecryptAESLocal( encrypt );
      this.identifier = System.Text.Encoding.UTF8.GetString( decrypt );
    }
		this.pushToken  = string.Empty;
    this.deviceType = Application.platform.ToString();
    this.language   = Application.systemLanguage.ToString();
    this.os         = SystemInfo.operatingSystem;
  }

  public void setIdentifier() {
    string identifierStrage = "identifier";
    if( GM.DEBUG ) {
      identifierStrage = "identifierDev";
    }
    Crypt.AES aes 	 = new Crypt.AES();
    byte[] encrypt 	 = aes.EncryptAESLocal( System.Text.Encoding.UTF8.GetBytes( this.identifier ) );
    string encrypt64 = System.Convert.ToBase64String( encrypt );
    PlayerPrefs.SetString( identifierStrage , encrypt64 );
  }

}
