/*
 * Runs the settings screen: `initialize` loads saved options from PlayerPrefs into the shared `GM`
 * state, `setSceneFromConfig` applies them to quality, audio and the game controller, and the
 * click handlers toggle `GM` values and refresh the on/off indicators. Opening the screen pauses
 * play and hides the banner; closing restores both, writes the options back to PlayerPrefs and
 * re-applies them. It also handles account transfer. Issuing a code saves the user data to the
 * server, then requests a key and clears the local save; redeeming a code sends the key and clears
 * the local save only when the server reports success.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class config : MonoBehaviour
{
  main mainConttoller;
  public Light DL;
  public GameObject touchBar;
  public GameObject seBar;
  public GameObject bgmBar;
  public GameObject migratecodeview;
  /// <summary>
  /// Set only inside `setSceneFromConfig`, so `initialize` must run before `clickConfig` or any
  /// other handler that uses it.
  /// </summary>
  gameController GC;
  /// <summary>
  /// Play state captured when the screen opens and restored on close, so closing does not resume a
  /// game that was already paused.
  /// </summary>
  bool tempPlaying;
  bool bannerTemp;
  /// <summary>
  /// Last key returned by the server; it is shown in the code view, shared, and appended to the
  /// quit prompt.
  /// </summary>
  public string migrationKey;
  bool migrationSuccessFlg;
  /// <summary>
  /// True after a successful redeem, which makes `clickQuit` exit without a confirmation dialog.
  /// </summary>
  bool quitbutton;

  void Start()
  {
    setRatio();
  }

  public void setRatio()
  {
    // Width stays at 960 and height shrinks with the screen, e.g. ScreenHeight 1920 gives 1920 -
    // 340 = 1580.
    RectTransform tempRect = transform.FindChild("configGroup").GetComponent<RectTransform>();
    tempRect.sizeDelta = new Vector2(960, GM.ScreenHeight - 340);
  }

  public void clickConfig()
  {
    // Ignores the click while another button action holds `nowButtonPressed`; the flag is set here
    // and cleared in `clickCloseConfig`.
    if (!this.mainConttoller.nowButtonPressed)
    {
      this.GC.playSE(1);
      tempPlaying = GC.nowPlaying;
      GC.nowPlaying = false;
      bannerTemp = mainConttoller.BottomBanner;
      mainConttoller.BottomBannerShow(false);
      // Indicators are refreshed before the panel is activated, so it never shows stale toggle
      // states.
      setOnOff();
      this.gameObject.SetActive(true);
      this.mainConttoller.nowButtonPressed = true;
      transform.FindChild("title").GetComponent<Text>().text = GM.message[23];
      transform.FindChild("configGroup/pnl/shadow").GetComponent<Text>().text = GM.message[215];
      transform.FindChild("configGroup/pnl/sound").GetComponent<Text>().text = GM.message[216];
      transform.FindChild("configGroup/pnl/BGM").GetComponent<Text>().text = GM.message[217];
      transform.FindChild("configGroup/pnl/SE").GetComponent<Text>().text = GM.message[218];
      transform.FindChild("configGroup/pnl/flick").GetComponent<Text>().text = GM.message[219];
      transform.FindChild("configGroup/pnl/flick/desc").GetComponent<Text>().text = GM.message[249];
      transform.FindChild("configGroup/pnl/vp").GetComponent<Text>().text = GM.message[230];
      transform.FindChild("configGroup/pnl/vp/desc").GetComponent<Text>().text = GM.message[26];
      transform.FindChild("configGroup/pnl/base4/desc").GetComponent<Text>().text = GM.message[50];
      transform.FindChild("configGroup/pnl/base4/desc2").GetComponent<Text>().text = GM.message[53];
      transform.FindChild("configGroup/pnl/base4/transfer/text").GetComponent<Text>().text = GM.message[51];
      transform.FindChild("configGroup/pnl/base4/retrive/text").GetComponent<Text>().text = GM.message[52];
      transform.FindChild("configGroup/pnl/tapmode").GetComponent<Text>().text = GM.message[235];
      transform.FindChild("configGroup/pnl/tapmode/on/desc").GetComponent<Text>().text = GM.message[236];
      transform.FindChild("configGroup/pnl/tapmode/off/desc").GetComponent<Text>().text = GM.message[237];
      transform.FindChild("configGroup/pnl/landscape").GetComponent<Text>().text = GM.message[242];
    }
  }

  public IEnumerator getMigration()
  {
    // The inner coroutine's last yield is its result; after the nested run finishes, `Current` is
    // read to get that value.
    IEnumerator migrationRequest = getMigrationKey();
    yield return StartCoroutine(migrationRequest);
    this.migrationKey = (string)migrationRequest.Current;
    yield return null;
  }

  public IEnumerator setMigration(string migration_key)
  {
    IEnumerator migrationRequest = setMigrationKey(migration_key);
    yield return StartCoroutine(migrationRequest);
    this.migrationSuccessFlg = (bool)migrationRequest.Current;
    yield return null;
  }

  public IEnumerator getMigrationKey()
  {
    var migration = new migrationData();
    var packer = new MsgPack.ObjectPacker();
    // The current data is pushed to the server before a key is issued; the returned flag is read
    // but does not stop the request.
    IEnumerator saveRequest = saveMustServer();
    yield return StartCoroutine(saveRequest);
    var saveRequestFlg = (bool)saveRequest.Current;

    IEnumerator migrationRequest = GM.request.POST(GM.GET_MIGRATION, migration);
    yield return StartCoroutine(migrationRequest);
    var packedData = (byte[])migrationRequest.Current;
    migration = packer.Unpack<migrationData>(packedData);
    // The local save and identifier are deleted below, and the data is flagged for reset, once the
    // server has returned the key.
    GM.MyData.resetFlg = true;

    string useMyDataKey = "myData";
    string identifierName = "identifier";
    // Debug builds use separate PlayerPrefs keys, so development and release saves stay apart.
    if (GM.DEBUG)
    {
      useMyDataKey = "myDataDev";
      identifierName = "identifierDev";
    }

    if (PlayerPrefs.HasKey(useMyDataKey)) PlayerPrefs.DeleteKey(useMyDataKey);
    if (PlayerPrefs.HasKey(identifierName)) PlayerPrefs.DeleteKey(identifierName);

    yield return migration.migrationKey;
  }

  public IEnumerator setMigrationKey(string migration_key)
  {
    var migration = new migrationData();
    migration.migrationKey = migration_key;
    var packer = new MsgPack.ObjectPacker();
    IEnumerator migrationRequest = GM.request.POST(GM.SET_MIGRATION, migration);
    yield return StartCoroutine(migrationRequest);
    var packedData = (byte[])migrationRequest.Current;
    migration = packer.Unpack<migrationData>(packedData);

    // A failed redeem leaves the local save in place.
    if (migration.successFlg)
    {
      GM.MyData.resetFlg = true;
      string useMyDataKey = "myData";
      if (GM.DEBUG)
      {
        useMyDataKey = "myDataDev";
      }
      if (PlayerPrefs.HasKey(useMyDataKey)) PlayerPrefs.DeleteKey(useMyDataKey);
    }

    yield return migration.successFlg;
  }

  public void clickCloseConfig()
  {
    GC.playSE(1);
    // Applies the virtual pad option, which `clickController` only changes in `GM`.
    GC.playerScript.VirtualPad.SetActive(GM.virtualPad);
    GC.nowPlaying = tempPlaying;
    this.mainConttoller.nowButtonPressed = false;
    this.gameObject.SetActive(false);
    this.mainConttoller.setStatus();
    // Options are persisted before being applied, so the stored and live settings match after
    // close.
    this.setPref();
    this.setSceneFromConfig();
    mainConttoller.BottomBannerShow(bannerTemp);
  }

  void setOnOff()
  {
    // Each option has paired on/off objects, and exactly one of each pair is shown.
    transform.FindChild("configGroup/pnl/shadow/on").gameObject.SetActive(GM.shadow);
    transform.FindChild("configGroup/pnl/shadow/off").gameObject.SetActive(!GM.shadow);
    transform.FindChild("configGroup/pnl/sound/on").gameObject.SetActive(GM.sound);
    transform.FindChild("configGroup/pnl/sound/off").gameObject.SetActive(!GM.sound);
    transform.FindChild("configGroup/pnl/vp/on").gameObject.SetActive(GM.virtualPad);
    transform.FindChild("configGroup/pnl/vp/off").gameObject.SetActive(!GM.virtualPad);
    touchBar.gameObject.GetComponent<config_bar>().setPositionFromTouchDistance();
    seBar.gameObject.GetComponent<config_bar>().setPositionFromData(GM.seVolume);
    bgmBar.gameObject.GetComponent<config_bar>().setPositionFromData(GM.bgmVolume);
    transform.FindChild("configGroup/pnl/tapmode/on").gameObject.SetActive(GM.tapMode);
    transform.FindChild("configGroup/pnl/tapmode/off").gameObject.SetActive(!GM.tapMode);
    // The on object shows only for 1 and the off object only for 0, so any other value hides both.
    transform.FindChild("configGroup/pnl/landscape/on").gameObject.SetActive(GM.Landscape == 1 ? true : false);
    transform.FindChild("configGroup/pnl/landscape/off").gameObject.SetActive(GM.Landscape == 0 ? true : false);
  }

  public void initialize()
  {
    this.mainConttoller = GameObject.Find("main").GetComponent<main>();
    // Booleans are stored as 1/0 ints; the second argument is the default used when no value has
    // been saved yet.
    GM.shadow = PlayerPrefs.GetInt("shadow", 1) == 1 ? true : false;
    GM.sound = PlayerPrefs.GetInt("sound", 1) == 1 ? true : false;
    GM.touchDistance = PlayerPrefs.GetFloat("touchDistance", 28f);
    GM.virtualPad = PlayerPrefs.GetInt("virtualPad", 0) == 1 ? true : false;
    GM.admon = PlayerPrefs.GetInt("admon", 0) == 1 ? true : false;
    GM.AdDate = PlayerPrefs.GetString("addate", string.Empty);
    GM.bgmVolume = PlayerPrefs.GetFloat("bgmVolume", 0.5f);
    GM.seVolume = PlayerPrefs.GetFloat("seVolume", 0.5f);
    GM.viewRotMode = PlayerPrefs.GetInt("viewRotMode", 1) == 1 ? true : false;
    GM.tapMode = PlayerPrefs.GetInt("tapMode", 1) == 1 ? true : false;
    // Applies the loaded values and also looks up `GC`, which the other handlers depend on.
    setSceneFromConfig();
  }

  public void setPref()
  {
    PlayerPrefs.SetInt("shadow", GM.shadow ? 1 : 0);
    PlayerPrefs.SetInt("sound", GM.sound ? 1 : 0);
    PlayerPrefs.SetFloat("touchDistance", GM.touchDistance);
    PlayerPrefs.SetFloat("bgmVolume", GM.bgmVolume);
    PlayerPrefs.SetFloat("seVolume", GM.seVolume);
    PlayerPrefs.SetInt("virtualPad", GM.virtualPad ? 1 : 0);
    PlayerPrefs.SetInt("Landscape", GM.Landscape);
    PlayerPrefs.SetInt("tapMode", GM.tapMode ? 1 : 0);
  }

  void setSceneFromConfig()
  {
    if (GM.shadow)
    {
      // Quality level 7 is used with shadows on and level 8 with them off; the second argument
      // also applies costly changes immediately.
      QualitySettings.SetQualityLevel(7, true);
    }
    else
    {
      QualitySettings.SetQualityLevel(8, true);
    }

    if (GM.sound)
    {
      // Mutes or unmutes all audio globally, while the two source volumes below set BGM and
      // sound-effect levels separately.
      AudioListener.volume = 1.0f;
    }
    else
    {
      AudioListener.volume = 0;
    }

    // Looked up again on every call, so `GC` refers to the current game controller.
    GC = GameObject.Find("gameController").GetComponent<gameController>();
    GC.audioSourceBGM.volume = GM.bgmVolume;
    GC.audioSource.volume = GM.seVolume;
  }

  public void clickShadow()
  {
    GM.shadow = !GM.shadow;
    // Quality is applied only when the screen closes, while `clickSound` below applies its change
    // at once.
    setOnOff();
  }

  public void clickSound()
  {
    GM.sound = !GM.sound;
    setOnOff();
    setSceneFromConfig();
  }

  public void clickLandscape()
  {
    // 0 switches to 1, and any other value switches to 0.
    if (GM.Landscape == 0)
    {
      GM.Landscape = 1;
    }
    else
    {
      GM.Landscape = 0;
    }
    // The orientation is changed first, then the player view is recalculated if a player exists.
    mainConttoller.setOrien(false);
    if (GC.playerScript != null)
    {
      GC.playerScript.viewModeChange();
      GC.playerScript.setRatio();
    }
    setOnOff();
    setSceneFromConfig();
  }

  public void clickController()
  {
    GM.virtualPad = !GM.virtualPad;
    setOnOff();
  }

  public void clickReset()
  {
    // Resets the value and moves the slider to match; it is saved on close through `setPref`.
    GM.touchDistance = 27f;
    touchBar.gameObject.GetComponent<config_bar>().setPositionFromTouchDistance();
  }

  public void clickTapmode()
  {
    GM.tapMode = !GM.tapMode;
    setOnOff();
  }

  public IEnumerator saveMustServer()
  {
    // The flag stays false while the upload and local write are in progress, and becomes true only
    // after both finish.
    GM.MyData.savedFlg = false;

    GM.MyData.identifier = GM.IdentifierData.identifier;
    // The token sent to the server is a hash of the stored token combined with the identifier.
    GM.MyData.APITOKEN = savedata.getHashApiToken(GM.IdentifierData.APITOKEN, GM.MyData.identifier);
    IEnumerator tempRequest = GM.request.POST(GM.SAVE_USER_DATA, GM.MyData);
    yield return StartCoroutine(tempRequest);
    var packedData = (byte[])tempRequest.Current;
    string useMyDataKey = "myData";
    if (GM.DEBUG)
    {
      useMyDataKey = "myDataDev";
    }
    var packer = new MsgPack.ObjectPacker();
    Crypt.AES aes = new Crypt.AES();
    // Data is packed with MessagePack, encrypted with AES, then Base64-encoded so it can be stored
    // as a PlayerPrefs string.
    byte[] encryptedMyData = aes.EncryptAESLocal(packer.Pack(GM.MyData));
    var encodedText = Convert.ToBase64String(encryptedMyData);
    PlayerPrefs.SetString(useMyDataKey, encodedText);
    GM.MyData.savedFlg = true;
    // Always yields true, whatever the server answered.
    yield return true;
  }

  public void clickTransfer()
  {
    mainConttoller.mainDialog.view((bool success) => {
      if (success)
      {
        // Runs only after the player confirms, and the coroutine is started by its method name.
        StartCoroutine("viewGetMigration");
      }
    }, GM.message[54]);
  }

  public void clickRetrive()
  {
    StartCoroutine("viewSetMigration");
  }

  public void clickSendemail()
  {
    SocialConnector.Share("BlockQuest Transfer CODE :" + migrationKey, "http://game.example/");
  }

  public void clickQuit()
  {
    if (quitbutton)
    {
      // After a redeem the local save is already cleared, so the app exits directly.
      Application.Quit();
    }
    else
    {
      // Otherwise the player must confirm, and the prompt shows the current key in yellow rich
      // text.
      mainConttoller.mainDialog.view((bool success) => {
        if (success)
        {
          Application.Quit();
        }
      },
             GM.message[59] + "\n<color=yellow>CODE [" + migrationKey + "]</color>");
    }
  }

  public IEnumerator viewGetMigration()
  {
    // Waits for the server key before filling the code view.
    yield return StartCoroutine("getMigration");
    // Switches the code text to the built-in Arial font before showing the key.
    var ArialFont = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
    migratecodeview.transform.FindChild("waku/codeText").GetComponent<Text>().font = ArialFont;
    migratecodeview.transform.FindChild("waku/codeText").GetComponent<Text>().text = this.migrationKey;
    // A freshly issued code means quitting must ask first, so the key is shown again.
    quitbutton = false;
    migratecodeview.transform.FindChild("waku/comment").GetComponent<Text>().text = GM.message[55];
    migratecodeview.SetActive(true);
  }

  public IEnumerator viewSetMigration()
  {
    // Reads the InputField's display text child, not the InputField component itself.
    string tempKey = transform.FindChild("configGroup/pnl/base4/InputField/Text").GetComponent<Text>().text;
    // Empty input shows the same message as a failed redeem and makes no request.
    if (tempKey == string.Empty)
    {
      mainConttoller.mainMessage.view(GM.message[56]);
      yield break;
    }
    IEnumerator migrationRequest = setMigration(tempKey);
    yield return StartCoroutine(migrationRequest);
    if (this.migrationSuccessFlg)
    {
      quitbutton = true;
      migratecodeview.transform.FindChild("waku/codeText").GetComponent<Text>().text = GM.message[58];
      migratecodeview.transform.FindChild("waku/comment").GetComponent<Text>().text = GM.message[57];
      // The share button is hidden because no key exists to share after redeeming.
      migratecodeview.transform.FindChild("waku/mail").gameObject.SetActive(false);
      migratecodeview.SetActive(true);
    }
    else
    {
      mainConttoller.mainMessage.view(GM.message[56]);
    }
  }
}

/// <summary>
/// Request and response body for both migration calls; the server response fills `migrationKey` or
/// `successFlg`.
/// </summary>
public class migrationData
{
  public string identifier;
  public string APITOKEN;
  public string migrationKey;
  public bool successFlg;

  /// <summary>
  /// Every instance carries the current identifier and the hashed token.
  /// </summary>
  public migrationData()
  {
    identifier = GM.IdentifierData.identifier;
    APITOKEN = savedata.getHashApiToken(GM.IdentifierData.APITOKEN, identifier);
  }
}
