/*
 * Holds a player's save state (currency, items, quests, heroes, cleared dungeons, config slots)
 * along with the startup sequence that fetches server settings, obtains an identity token, loads
 * the save and downloads game data files. load runs initSaveData first when initFlg is false.
 * initSaveData runs serverSelectAction (which fills the URL fields through setServerSelect), then
 * downloadData, then fetches the identifier. Only after that does load read the save from the
 * local cache or the server. Most methods act on GM.MyData rather than on this, so they assume
 * this object is or works with that shared instance. Cached copies are MessagePack-packed,
 * AES-encrypted and Base64 text in PlayerPrefs, and save only writes after load has set
 * dataLoadedFlg.
 */
using Crypt;
using MsgPack;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Besides plain fields that are serialized as one save record, it carries the startup, persistence
/// and file-download coroutines, which must run on a live component because they use
/// StartCoroutine.
/// </summary>
public class savedata : MonoBehaviour
{
    /// <summary>
    /// Copied from GM.IdentifierData on every load and save, so any value already here is
    /// overwritten before it is sent.
    /// </summary>
    public string identifier;
    /// <summary>
    /// Holds the SHA-256 hex digest from getHashApiToken, never the raw token, because load and
    /// save both overwrite it before posting.
    /// </summary>
    public string APITOKEN;
    public long[] AdTime = new long[10];
    public string userName;
    public int gold;
    public int key;
    public int extendBlood;
    public int itemArrow;
    public int itemBom;
    public int itemPotion;
    public int itemBloodPotion;
    public int itemBox;
    public int potalStone;
    public int EXTENDITEM;
    public int lstFloor;
    public int lostGolds;
    public int lostDungeonID;
    public uint dungeonTimes;
    public uint genDungeonTimes;
    public uint clearTimes;
    public int selectedHero;
    /// <summary>
    /// Looked up by id with linear scans; only the first entry with a given id is ever read or
    /// removed.
    /// </summary>
    public List<questSave> myQuest = new List<questSave>();
    public int[] bossFloorLevel = new int[10];
    public int[] drinkingParam = new int[6];
    public List<item> lostItems = new List<item>();
    /// <summary>
    /// Each entry keeps the best floor and score for one dungeon id; setClearedDungeonID refuses to
    /// lower the floor.
    /// </summary>
    public List<clearedDungeon> clearedDungeonID = new List<clearedDungeon>();
    public int[] maxConsumeItem = new int[6];
    public int[] maxConsumeItemBuy = new int[7];
    public int[] defeatedMonterCount = new int[60];
    /// <summary>
    /// saveSDdungeon adds at most one entry per id, and the cleared flag is set later by
    /// clearSDdungeon.
    /// </summary>
    public List<superDimensionDungeon> mySDdungeon = new List<superDimensionDungeon>();

    /// <summary>
    /// Index-addressed settings in which -1 means unset; configPadding grows the list with -1 so
    /// any index can be read or written.
    /// </summary>
    public List<int> configs = new List<int>();

    public List<ownedHero> myHeros = new List<ownedHero>();
    public List<ownedDungeon> myDungeons = new List<ownedDungeon>();

    /// <summary>
    /// Set at the end of initSaveData on GM.MyData; load waits on it before touching the save.
    /// </summary>
    public bool initFlg = false;
    /// <summary>
    /// False while save runs and true once the local copy has been written.
    /// </summary>
    public bool savedFlg = false;

    /// <summary>
    /// Last server-select record, from the network or from the encrypted PlayerPrefs copy, which
    /// setServerSelect turns into URLs.
    /// </summary>
    private serverSelect serverSelectData;

    /// <summary>
    /// Inventory list; the indexes returned by the search methods shift whenever an earlier entry
    /// is removed, so they must be used before any removal.
    /// </summary>
    public List<item> items = new List<item>();

    public string[] purchasedDungeon;
    /// <summary>
    /// When true, save returns at once, so neither the server nor the local cache is written.
    /// </summary>
    public bool resetFlg = false;

    /// <summary>
    /// downloadCount is the number of files queued and downloadedCount the number finished;
    /// downloadAction and checkDownloadCount use the pair for throttling and completion.
    /// </summary>
    public int downloadCount = 0;
    public int downloadedCount = 0;

    /// <summary>
    /// Returns the first quest whose id matches, or null when none is held.
    /// </summary>
    public questSave getMyQuestById(int id)
    {
        for (int i = 0; i < myQuest.Count; i++)
        {
            if (myQuest[i].id == id)
            {
                return myQuest[i];
            }
        }
        return null;
    }

    public bool checkQuest(int id)
    {
        for (int i = 0; i < myQuest.Count; i++)
        {
            if (myQuest[i].id == id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only the first entry with the id is consulted; both a missing quest and an unfinished one
    /// give false.
    /// </summary>
    public bool checkQuestComplete(int id)
    {
        for (int i = 0; i < myQuest.Count; i++)
        {
            if (myQuest[i].id == id)
            {
                if (myQuest[i].complete)
                {
                    return true;
                }
                return false;
            }
        }
        return false;
    }

    public int countNonComplete()
    {
        int count = 0;
        for (int i = 0; i < myQuest.Count; i++)
        {
            if (!myQuest[i].complete)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Removes only the first match; the break is required because continuing a foreach over a list
    /// just changed would throw on the next step.
    /// </summary>
    public void removeQuest(int id)
    {
        foreach (questSave innerData in myQuest)
        {
            if (innerData.id == id)
            {
                myQuest.Remove(innerData);
                break;
            }
        }
    }

    /// <summary>
    /// Registers the id only when it is absent, so repeated calls leave one entry.
    /// </summary>
    public void saveSDdungeon(int id)
    {
        if (!checkSDdungeon(id))
        {
            mySDdungeon.Add(new superDimensionDungeon(id));
        }
    }

    public bool checkSDdungeon(int id)
    {
        for (int i = 0; i < mySDdungeon.Count; i++)
        {
            if (mySDdungeon[i].id == id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sets cleared on every entry with the id; when the id was never registered through
    /// saveSDdungeon nothing changes.
    /// </summary>
    public void clearSDdungeon(int id)
    {
        for (int i = 0; i < mySDdungeon.Count; i++)
        {
            if (mySDdungeon[i].id == id)
            {
                mySDdungeon[i].cleared = true;
            }
        }
    }

    /// <summary>
    /// Reports the cleared flag of the first entry with the id, and false when the id is absent.
    /// </summary>
    public bool checkSDdungeonClear(int id)
    {
        for (int i = 0; i < mySDdungeon.Count; i++)
        {
            if (mySDdungeon[i].id == id)
            {
                return mySDdungeon[i].cleared;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the stored floor for the dungeon id, or -1 when it has never been recorded.
    /// </summary>
    public int getClearedDungeonID(int id)
    {
        for (int i = 0; i < clearedDungeonID.Count; i++)
        {
            if (clearedDungeonID[i].id == id)
            {
                return clearedDungeonID[i].floor;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the stored best score, or -1 when the id has no record.
    /// </summary>
    public int getClearedDungeonScore(int id)
    {
        for (int i = 0; i < clearedDungeonID.Count; i++)
        {
            if (clearedDungeonID[i].id == id)
            {
                return clearedDungeonID[i].score;
            }
        }
        return -1;
    }

    /// <summary>
    /// A lower floor is rejected with false and nothing changes; otherwise the floor is set and the
    /// score only ever rises. With a record of floor 5 and score 300, a call with (4, 900) returns
    /// false and leaves 5 and 300. A call with (5, 200) returns true and keeps 300, and a call with
    /// (6, 400) stores 6 and 400. An unknown id is appended and gives true.
    /// </summary>
    public bool setClearedDungeonID(int id, int floor, int score)
    {
        for (int i = 0; i < clearedDungeonID.Count; i++)
        {
            if (clearedDungeonID[i].id == id)
            {
                if (clearedDungeonID[i].floor > floor)
                {
                    return false;
                }

                clearedDungeonID[i].floor = floor;
                if (clearedDungeonID[i].score < score)
                {
                    clearedDungeonID[i].score = score;
                }
                return true;
            }
        }
        clearedDungeonID.Add(new clearedDungeon(id, floor, score));
        return true;
    }

    /// <summary>
    /// Overwrites floor and score without the no-lower checks of setClearedDungeonID, or appends
    /// when the id is new.
    /// </summary>
    public void setDebugClearedDungeonID(int id, int floor, int score)
    {
        for (int i = 0; i < clearedDungeonID.Count; i++)
        {
            if (clearedDungeonID[i].id == id)
            {
                clearedDungeonID[i].floor = floor;
                clearedDungeonID[i].score = score;
                return;
            }
        }
        clearedDungeonID.Add(new clearedDungeon(id, floor, score));
    }

    /// <summary>
    /// Turns the server-select record into every data and API URL. A newer server version or the
    /// maintenance flag only opens a message panel, and the URLs are still assigned after it.
    /// </summary>
    private void setServerSelect(serverSelect selectData)
    {
        if (selectData.version > GM.VERSION)
        {
            showUpdateErr((int)GM.ERR_TYPE.UPDATE);
        }

        if (selectData.maintenance_flg == true)
        {
            showUpdateErr((int)GM.ERR_TYPE.MAINTENANCE);
        }

        GM.DEVELOP_FLG = selectData.develop_flg;

        GM.DATA_SERVER = selectData.data_server_url;
        GM.API_SERVER = selectData.api_server_url;
        GM.IMAGE_SERVER = selectData.image_server_url;

        // Outside develop mode data paths gain a version segment: with VERSION 12, DUNGEON_LIST
        // becomes DATA_SERVER + "v12/mapList/".
        string addVersion = string.Empty;
        if (GM.DEVELOP_FLG == false)
        {
            addVersion = "v" + GM.VERSION.ToString() + "/";
        }

        GM.DOWNLOAD_CONFIG_LIST = GM.DATA_SERVER + addVersion + "downloadConfig";
        GM.MESSAGE_LIST = GM.DATA_SERVER + addVersion + "message/";
        GM.DUNGEON_GROUP = GM.DATA_SERVER + addVersion + "mapGroup/";
        GM.DUNGEON_LIST = GM.DATA_SERVER + addVersion + "mapList/";
        GM.JOB_LIST = GM.DATA_SERVER + addVersion + "job/";
        GM.EMONSTER_LIST = GM.DATA_SERVER + addVersion + "enemy/";
        GM.DROP_ITEM_LIST = GM.DATA_SERVER + addVersion + "dropItem/";
        GM.QUEST_LIST = GM.DATA_SERVER + addVersion + "quest/";

        // Ranking and death-count lists never get the version segment, and in develop mode they
        // come from a path relative to the API server instead.
        if (GM.DEVELOP_FLG == false)
        {
            GM.RANKING_LIST = GM.DATA_SERVER + "rankingList/";
            GM.DEATH_COUNT = GM.DATA_SERVER + "deathCount/";
        }
        else
        {
            GM.RANKING_LIST = GM.API_SERVER + "../data/bin/rankingList/";
            GM.DEATH_COUNT = GM.API_SERVER + "../data/bin/deathCount/";
        }

        GM.MAP_DATA = GM.DATA_SERVER + addVersion + "map/";
        GM.MAP_DATA_PARTS = GM.DATA_SERVER + addVersion + "partsTable/";
        GM.MAP_DATA_ACTION = GM.DATA_SERVER + addVersion + "eventTable/";
        GM.IMAGE_SHARE = GM.IMAGE_SERVER + addVersion + "shareImage/";

        // API endpoints are built on API_SERVER with no version segment in either mode.
        GM.GET_API_TOKEN = GM.API_SERVER + "Users/getApiToken";
        GM.GET_USER_DATA = GM.API_SERVER + "Users/getData";
        GM.SAVE_USER_DATA = GM.API_SERVER + "Users/saveData";
        GM.CHECK_PURCHASE = GM.API_SERVER + "Users/purchase";
        GM.GET_MIGRATION = GM.API_SERVER + "Users/getMigrationKey";
        GM.SET_MIGRATION = GM.API_SERVER + "Users/setMigrationKey";
        GM.GET_RANKING = GM.API_SERVER + "Ranking/get/";
        GM.SAVE_RESULT_DATA = GM.API_SERVER + "Result/saveData";
    }

    /// <summary>
    /// Writes the localized text into waku/comment under frontCanvas/update and shows that panel.
    /// Only the exact string "Japanese" selects Japanese, other languages get English, and an
    /// unknown errType leaves the text empty.
    /// </summary>
    private void showUpdateErr(int errType)
    {
        GameObject frontCanvas = GameObject.Find("frontCanvas");
        string comment = string.Empty;
        switch (errType)
        {
            case (int)GM.ERR_TYPE.UPDATE:
                switch (GM.LANGUAGE)
                {
                    case "Japanese":
                        comment = "最新版のアプリが公開されています。 ストアで最新のアプリに更新してください。";
                        break;
                    default:
                        comment = "The latest version of the application is available. Please update through Store " ;
                        break;
                }
                break;
            case (int)GM.ERR_TYPE.MAINTENANCE:
                switch (GM.LANGUAGE)
                {
                    case "Japanese":
                        comment = "メンテナンス中です。しばらく立ってから再度起動してください。";
                        break;
                    default:
                        comment = "Application under maintenance. Please check back soon.";
                        break;
                }
                break;
        }

        frontCanvas.transform.FindChild("update").gameObject.transform.FindChild("waku/comment")
            .GetComponent<UnityEngine.UI.Text>().text = comment;
        frontCanvas.transform.FindChild("update").gameObject.SetActive(true);     
    }

    /// <summary>
    /// The order matters. serverSelectAction fills GET_API_TOKEN and DOWNLOAD_CONFIG_LIST, which
    /// the download and the token request below use. In debug a token is always requested.
    /// Otherwise the first run requests with retry, and later runs try once without retry and fall
    /// back to the cached identity. The result is then cached again.
    /// </summary>
    private IEnumerator initSaveData()
    {        
        yield return StartCoroutine("serverSelectAction");
        yield return StartCoroutine("downloadData");

        ObjectPacker packer = new ObjectPacker();
        AES aes = new AES();
        if (GM.DEBUG == true)
        {
            GM.IdentifierData = new identifierData();
            // The push token is gathered before the POST because IdentifierData itself is the
            // posted body.
            yield return StartCoroutine("setPushToken");
            IEnumerator post = GM.request.POST(GM.GET_API_TOKEN, GM.IdentifierData);
            yield return StartCoroutine(post);
            // Current on a finished coroutine holds its last yielded value, which here is the
            // response body.
            var packedData = (byte[])post.Current;
            GM.IdentifierData = packer.Unpack<identifierData>(packedData);
        }
        else
        {
            GM.IdentifierData = new identifierData();
            yield return StartCoroutine("setPushToken");
            if (!PlayerPrefs.HasKey("IdentifierData"))
            {
                IEnumerator post = GM.request.POST(GM.GET_API_TOKEN, GM.IdentifierData);
                yield return StartCoroutine(post);
                var packedData = (byte[])post.Current;
                GM.IdentifierData = packer.Unpack<identifierData>(packedData);
            }
            else
            {
                // A single synchronous attempt; null makes the cached identity from PlayerPrefs
                // stand in.
                var packedData = GM.request.POSTnoRetry(GM.GET_API_TOKEN, GM.IdentifierData);
                if (packedData == null)
                {                    
                    byte[] encryptedIdentifierData = Convert.FromBase64String(PlayerPrefs.GetString("IdentifierData"));
                    byte[] decryptedIdentifierData = aes.DecryptAESLocal(encryptedIdentifierData);
                    GM.IdentifierData = packer.Unpack<identifierData>(decryptedIdentifierData);
                }
                else
                {
                    GM.IdentifierData = packer.Unpack<identifierData>(packedData);
                }
            }

            // Re-caches whichever copy was used, so a fresh server answer replaces the stored one.
            var packedLocalData = packer.Pack(GM.IdentifierData);
            byte[] encryptedLocalIdentifierData = aes.EncryptAESLocal(packedLocalData);
            string encodedLocalText = Convert.ToBase64String(encryptedLocalIdentifierData);
            PlayerPrefs.SetString("IdentifierData", encodedLocalText);
        }

        GM.IdentifierData.setIdentifier();
        // Keeps save disabled until load has fetched the save data and set the flag back to true.
        GM.IdentifierData.dataLoadedFlg = false;
        // Set on GM.MyData, which is the object that load polls.
        GM.MyData.initFlg = true;
        yield return GM.IdentifierData;
    }

    /// <summary>
    /// Uses the same pattern as the identity: debug always fetches from a fixed select URL, a first
    /// run fetches with retry, and later runs try once and fall back to the encrypted PlayerPrefs
    /// copy. The record is cached and then applied.
    /// </summary>
    private IEnumerator serverSelectAction()
    {
        if (GM.DEBUG == true)
        {
            GM.SERVER_SELECT = "http://games.example/blockQuestEndless/select/YOUR_DEVELOP_SELECT_KEY/";
        }

        ObjectPacker packer = new ObjectPacker();
        AES aes = new AES();
        if (GM.DEBUG == true)
        {
            IEnumerator request = GM.request.GET(GM.SERVER_SELECT);
            yield return StartCoroutine(request);
            var packedServerSelectData = (byte[])request.Current;
            serverSelectData = packer.Unpack<serverSelect>(packedServerSelectData);
        }
        else
        {
            if (!PlayerPrefs.HasKey("serverSelect"))
            {
                IEnumerator request = GM.request.GET(GM.SERVER_SELECT);
                yield return StartCoroutine(request);
                var packedServerSelectData = (byte[])request.Current;
                serverSelectData = packer.Unpack<serverSelect>(packedServerSelectData);
            }
            else
            {
                var packedData = GM.request.GETnoRetry(GM.SERVER_SELECT);
                if (packedData == null)
                {
                    byte[] encryptedServerSelect = Convert.FromBase64String(PlayerPrefs.GetString("serverSelect"));
                    byte[] decryptedServerSelect = aes.DecryptAESLocal(encryptedServerSelect);
                    serverSelectData = packer.Unpack<serverSelect>(decryptedServerSelect);
                }
                else {
                    serverSelectData = packer.Unpack<serverSelect>(packedData);
                }
            }
            
            // Runs for network and cached sources alike, so the stored copy tracks the last value
            // that was used.
            var packedLocalData = packer.Pack(serverSelectData);
            byte[] encryptedServerSelect2 = aes.EncryptAESLocal(packedLocalData);
            string encodedText = Convert.ToBase64String(encryptedServerSelect2);
            PlayerPrefs.SetString("serverSelect", encodedText);
        }

        // Applied last, so the URL fields are only set once a record has been obtained.
        setServerSelect(serverSelectData);
        yield return null;
    }

    private void ResetAppBadgeIcon() { }

    private void Start() { }

    /// <summary>
    /// On going to the background the save is stored, and the run in progress is stored too under
    /// the conditions below.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // save itself returns early until load has finished, so pausing during startup writes
            // nothing.
            save();
            gameController gc = GameObject.Find("gameController").GetComponent<gameController>();
            // a run is kept only while it is under way: not on its clear panel or its finds' screen
            if (!gc.clearPanel.activeSelf && GameObject.Find("frontCanvas/backpackTreasure") == null)
            {
                gc.saveTempData();
            }
        }
    }

    /// <summary>
    /// Reads an existing registration id or registers with a callback that fills pushToken later.
    /// getPushToken then waits briefly for a value, and its result overwrites pushToken, possibly
    /// with an empty string.
    /// </summary>
    private IEnumerator setPushToken()
    {
        GCM.Initialize();
        if (GCM.IsRegistered())
        {
            GM.IdentifierData.pushToken = GCM.GetRegistrationId();
        }
        else
        {
            GCM.SetRegisteredCallback((string registrationId) => GM.IdentifierData.pushToken = registrationId);
            GCM.Register(SENDER_IDS);
        }
        IEnumerator reuqest = getPushToken();
        yield return StartCoroutine(reuqest);
        // An empty result replaces pushToken with the empty string.
        GM.IdentifierData.pushToken = (string)reuqest.Current;
        yield return null;
    }

    /// <summary>
    /// Polls pushToken up to ten times, with no wait before the first check and 0.2 s after each
    /// later one, which is about 1.8 s at most. It yields the token, or an empty string when none
    /// arrived.
    /// </summary>
    private IEnumerator getPushToken()
    {
        int check_count = 0;
        string use_push_token = string.Empty;
        do
        {
            if (!string.IsNullOrEmpty(GM.IdentifierData.pushToken))
            {
                use_push_token = GM.IdentifierData.pushToken;
            }

            if (!string.IsNullOrEmpty(use_push_token)) { break; }
            if (check_count != 0) { yield return new WaitForSeconds(0.2f); }
            check_count++;
        } while (check_count < 10);

        yield return use_push_token;
    }

    private string[] SENDER_IDS = { "YOUR_GCM_SENDER_ID" };

    /// <summary>
    /// A second way for the registration id to reach pushToken, alongside the callback in
    /// setPushToken.
    /// </summary>
    public void OnRegister(string registerId)
    {
        GM.IdentifierData.pushToken = registerId;
    }

    /// <summary>
    /// The trigger is in milliseconds since the Unix epoch. The 1970 date has unspecified kind, so
    /// ToLocalTime treats it as UTC and subtracting it from local time gives epoch seconds. For
    /// afterSeconds 3600 that is one hour from now times 1000. The notification id is random, from
    /// 1 to 99998, since Range excludes its upper int bound.
    /// </summary>
    public void setLocalNotification(int afterSeconds, string message, string ticker)
    {
        AndroidJavaObject LocalNotificationPlugin = new AndroidJavaObject("com.wlkzinc.notification.LocalNotification");
        if (LocalNotificationPlugin != null)
        {
            DateTime UTC1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            long triggerTime = (long)(System.DateTime.Now.AddSeconds(afterSeconds) - UTC1970.ToLocalTime()).TotalSeconds;
            LocalNotificationPlugin.Call("sendNotification", triggerTime * 1000, UnityEngine.Random.Range(1, 99999), ticker, message);
        }

        Debug.Log("setTime: " + System.DateTime.Now.AddSeconds(afterSeconds));
        Debug.Log("setMessage: " + message);
        Debug.Log("setTicker: " + ticker);
    }

    /// <summary>
    /// Uses the message as the ticker as well and sends the call through GM.MyData.
    /// </summary>
    public void setLocalNotification(int afterSeconds, string message)
    {
        GM.MyData.setLocalNotification(afterSeconds, message, message);
    }

    /// <summary>
    /// Ensures initialization, then loads the save from the encrypted local copy when it decodes,
    /// or from the server otherwise. Either result replaces GM.MyData. dataLoadedFlg is set at the
    /// end, which is what permits save.
    /// </summary>
    public IEnumerator load()
    {
        if (GM.MyData.initFlg == false)
        {
            IEnumerator initSaveData = GM.MyData.initSaveData();
            yield return StartCoroutine(initSaveData);
        }

        // Waits in 0.2 s steps until initFlg on GM.MyData is true.
        while (GM.MyData.initFlg == false)
        {
            yield return new WaitForSeconds(0.2f);
        }

        ObjectPacker packer = new ObjectPacker();
        bool localLoadFlg = false;
        // Debug builds keep their save under a separate key, so they never read or overwrite the
        // release save.
        string useMyDataKey = "myData";
        if (GM.DEBUG == true)
        {
            useMyDataKey = "myDataDev";
        }
        if (PlayerPrefs.HasKey(useMyDataKey))
        {
            AES aes = new AES();
            try
            {
                byte[] encryptedMyData = Convert.FromBase64String(PlayerPrefs.GetString(useMyDataKey));
                byte[] decryptedMyData = aes.DecryptAESLocal(encryptedMyData);
                // GM.MyData now refers to the newly unpacked object, not to the component running
                // this coroutine.
                GM.MyData = packer.Unpack<savedata>(decryptedMyData);
                localLoadFlg = true;
            }
            catch (System.FormatException fex)
            {
                Debug.Log(fex.ToString());
                PlayerPrefs.DeleteKey(useMyDataKey);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.ToString());
                PlayerPrefs.DeleteKey(useMyDataKey);
            }
        }

        // The identifier and hashed token are set on the current GM.MyData because it is the body
        // of the data request.
        GM.MyData.identifier = GM.IdentifierData.identifier;
        GM.MyData.APITOKEN = getHashApiToken(GM.IdentifierData.APITOKEN, GM.MyData.identifier);
        if (localLoadFlg)
        {
            GM.IdentifierData.dataLoadedFlg = true;
            GM.IdentifierData.dataLoadedFlg = false;
            if (!PlayerPrefs.HasKey(useMyDataKey))
            {
                IEnumerator request = GM.request.POST(GM.GET_USER_DATA, GM.MyData);
                yield return StartCoroutine(request);
                var packedData = (byte[])request.Current;
                GM.MyData = packer.Unpack<savedata>(packedData);
            }
        }
        else {
            // Without a usable local copy the save comes from the server, and its answer replaces
            // GM.MyData.
            IEnumerator request = GM.request.POST(GM.GET_USER_DATA, GM.MyData);
            yield return StartCoroutine(request);
            var packedData = (byte[])request.Current;
            GM.MyData = packer.Unpack<savedata>(packedData);
        }

        // From here on save is allowed to write.
        GM.IdentifierData.dataLoadedFlg = true;

        yield return null;
    }

    /// <summary>
    /// Does nothing before load completes, without an identity, or while resetFlg is set. Otherwise
    /// it posts the save once without retry and always writes the encrypted local copy afterwards.
    /// savedFlg is false for the duration.
    /// </summary>
    public void save()
    {
        if (GM.IdentifierData == null) { return; }
        if (!GM.IdentifierData.dataLoadedFlg) { return; }
        if (GM.MyData.resetFlg) { return; }
        GM.MyData.savedFlg = false;

        // The token is derived from the identifier, so both are refreshed before the POST.
        GM.MyData.identifier = GM.IdentifierData.identifier;
        GM.MyData.APITOKEN = getHashApiToken(GM.IdentifierData.APITOKEN, GM.MyData.identifier);

        var packedData = GM.request.POSTnoRetry(GM.SAVE_USER_DATA, GM.MyData);

        ObjectPacker packer = new ObjectPacker();
        AES aes = new AES();
        string useMyDataKey = "myData";
        if (GM.DEBUG == true)
        {
            useMyDataKey = "myDataDev";
        }
        // The local cache is written whatever the server returned.
        var packedLocalData = packer.Pack(GM.MyData);
        byte[] encryptedMyData = aes.EncryptAESLocal(packedLocalData);
        string encodedText = Convert.ToBase64String(encryptedMyData);
        PlayerPrefs.SetString(useMyDataKey, encodedText);
        GM.MyData.savedFlg = true;
    }

    /// <summary>
    /// Wraps the token and identifier in fixed text before hashing. For token "abc" and identifier
    /// "u1" the hashed string is the prefix followed by "abc-block-u1-quest", and the result is 64
    /// hex characters.
    /// </summary>
    public static string getHashApiToken(string input_token, string input_identifier)
    {
        return sha256("YOUR_SALT_" + input_token + "-block-" + input_identifier + "-quest");
    }

    /// <summary>
    /// Hashes the UTF-8 bytes and writes each of the 32 digest bytes as two lowercase hex digits,
    /// giving a 64-character string.
    /// </summary>
    private static string sha256(string strData)
    {
        var crypt = new SHA256Managed();
        var sbHash = new StringBuilder();
        byte[] bs = crypt.ComputeHash(Encoding.UTF8.GetBytes(strData), 0, Encoding.UTF8.GetByteCount(strData));
        foreach (byte b in bs)
        {
            sbHash.Append(b.ToString("x2"));
        }
        return sbHash.ToString();
    }

    /// <summary>
    /// Returns the index of the first equipped item whose inventory kind matches, or -1.
    /// </summary>
    public int searchEquip(int equipKind)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].equip > 0 && items[i].getInventoryKind() == equipKind)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Each removal shifts later items down one place, so i is stepped back to recheck the same
    /// index. With [A equipped, B equipped, C], removing A leaves B at index 0, which is checked
    /// next instead of being skipped.
    /// </summary>
    public void removeAllEquip()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].equip > 0)
            {
                items.Remove(items[i]);
                i--;
            }
        }
    }

    /// <summary>
    /// Works like removeAllEquip but first adds a copy of each equipped item to
    /// GM.MyData.lostItems.
    /// </summary>
    public void lostAllEquip()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].equip > 0)
            {
                GM.MyData.lostItems.Add(new item(items[i]));
                items.Remove(items[i]);
                i--;
            }
        }
    }

    public bool checkItemKind(int kind)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].kind == kind)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the index of the first item of that kind, whatever its level, or -1.
    /// </summary>
    public int getIDfromItemKind(int kind)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].kind == kind)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Matches items whose kind is kind plus 20 at the given level: kind 3 at level 2 finds an item
    /// with kind 23 and level 2. Returns the index or -1.
    /// </summary>
    public int checkJem(int kind, int level)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if ((items[i].kind == (kind + 20) && items[i].level == level))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the stack count of that item, or 0 when it is absent.
    /// </summary>
    public int checkJemNum(int kind, int level)
    {
        int id = checkJem(kind, level);
        if (id != -1)
        {
            return items[id].num;
        }
        return 0;
    }

    /// <summary>
    /// Returns the count of the first entry of the kind and ignores level, so other levels of the
    /// same kind are not added in.
    /// </summary>
    public int checkItemNum(int kind)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].kind == kind)
            {
                return items[i].num;
            }
        }
        return 0;
    }

    /// <summary>
    /// Matches on both kind and level and returns the count of the first match, or 0.
    /// </summary>
    public int checkItemNum(item itm)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if ((items[i].kind == itm.kind) && (items[i].level == itm.level))
            {
                return items[i].num;
            }
        }
        return 0;
    }

    /// <summary>
    /// Acts on GM.MyData.items by index. A counted item whose num equals c is removed and gives
    /// true; otherwise c is subtracted and false is returned. A num of 5 with c of 2 leaves 3 and
    /// gives false. Uncounted items are removed whatever c is, and true tells the caller that later
    /// indexes have shifted.
    /// </summary>
    public bool reduceItem(int id, int c)
    {
        if (GM.MyData.items[id].numItem == true)
        {
            if (GM.MyData.items[id].num == c)
            {
                GM.MyData.items.Remove(GM.MyData.items[id]);
                return true;
            }
            GM.MyData.items[id].num -= c;
        }
        else
        {
            GM.MyData.items.Remove(GM.MyData.items[id]);
            return true;
        }
        return false;
    }

    /// <summary>
    /// A counted item joins an existing stack of the same kind and level by exactly one, not by
    /// itm.num, up to 9999999. That gives true even at the cap. Any other case appends a copy and
    /// gives false.
    /// </summary>
    public bool getItem(item itm)
    {
        if (itm.numItem == true)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if ((items[i].kind == itm.kind) && (items[i].level == itm.level))
                {
                    if (items[i].num < 9999999)
                    {
                        items[i].num++;
                    }
                    return true;
                }
            }
        }
        items.Add(new item(itm));
        return false;
    }

    /// <summary>
    /// Capacity minus items held: MAXITEM 50, EXTENDITEM 10 and 55 items give 5, and the result is
    /// negative when the list holds more than the capacity.
    /// </summary>
    public int getInventorySpace()
    {
        return (GM.MAXITEM + EXTENDITEM) - items.Count;
    }

    /// <summary>
    /// Searches GM.MyData.myHeros rather than this object's list and returns the first hero with
    /// the id, or null.
    /// </summary>
    public ownedHero getHero(int input_id)
    {
        foreach (ownedHero innerData in GM.MyData.myHeros)
        {
            if (innerData.id == input_id)
            {
                return innerData;
            }
        }
        return null;
    }

    public ownedHero getCurrentHero()
    {
        return getHero(GM.MyData.selectedHero);
    }

    /// <summary>
    /// Stores the id even when the hero is not owned, in which case null is returned.
    /// </summary>
    public ownedHero setCurrentHero(int input_id)
    {
        GM.MyData.selectedHero = input_id;
        return getHero(GM.MyData.selectedHero);
    }

    public bool isOwnedHero(int input_id)
    {
        foreach (ownedHero innerData in GM.MyData.myHeros)
        {
            if (innerData.id == input_id)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Refuses duplicates with false; otherwise appends a new hero with the id and returns true.
    /// </summary>
    public bool addHero(int input_id)
    {
        foreach (ownedHero innerData in GM.MyData.myHeros)
        {
            if (innerData.id == input_id)
            {
                return false;
            }
        }
        GM.MyData.myHeros.Add(new ownedHero(input_id));
        return true;
    }

    /// <summary>
    /// Adds experience only to the selected hero; when that hero is not in the list nothing
    /// changes.
    /// </summary>
    public void addExp(int add)
    {

        foreach (ownedHero innerData in GM.MyData.myHeros)
        {
            if (innerData.id == GM.MyData.selectedHero)
            {
                innerData.exp += add;
                break;
            }
        }
    }

    public ownedDungeon getOwnedDungeon(int input_id)
    {
        return null;
    }

    public bool IsClearedDungeonFloor(int id)
    {
        return false;
    }

    /// <summary>
    /// Padding first makes any index valid, and the list grows with -1 up to indexNo.
    /// </summary>
    public void setConfig(int indexNo, int setValue)
    {
        GM.MyData.configPadding(indexNo);
        GM.MyData.configs[indexNo] = setValue;
    }

    /// <summary>
    /// An unset slot reads as 0, and that 0 is written back. Since -1 means unset, a stored -1 is
    /// also read as 0. With 2 slots, getConfig(4) pads slots 2 to 4 with -1, then sets slot 4 to 0
    /// and returns it.
    /// </summary>
    public int getConfig(int indexNo)
    {
        GM.MyData.configPadding(indexNo);
        if (GM.MyData.configs[indexNo] == -1)
        {
            GM.MyData.configs[indexNo] = 0;
        }

        return GM.MyData.configs[indexNo];
    }

    /// <summary>
    /// The default is written into the slot on the first read, so later reads return it even if a
    /// different default is passed.
    /// </summary>
    public int getConfig(int indexNo, int defaultValue)
    {
        GM.MyData.configPadding(indexNo);
        if (GM.MyData.configs[indexNo] == -1)
        {
            GM.MyData.configs[indexNo] = defaultValue;
        }

        return GM.MyData.configs[indexNo];
    }

    /// <summary>
    /// Appends -1 until the list has indexNo + 1 entries; when it is already long enough nothing is
    /// added.
    /// </summary>
    public void configPadding(int indexNo)
    {
        for (int i = GM.MyData.configs.Count; i <= indexNo; i++)
        {
            GM.MyData.configs.Add(-1);
        }
    }

    /// <summary>
    /// A full download happens on a version change, a missing stored language, a language that maps
    /// to a different supported one, missing folders or a missing stored config. Otherwise only
    /// types whose lastModified changed are fetched. Files download concurrently, and version,
    /// language and config are stored only after all finish. Debug builds return right after
    /// creating the folders.
    /// </summary>
    public IEnumerator downloadData()
    {
        makeDownloadDirectory();
        if (GM.DEBUG)
        {
            yield return null;
            yield break;
        }
        downloadCount = 0;
        downloadedCount = 0;

        ObjectPacker packer = new ObjectPacker();
        AES aes = new AES();
        bool downloaded = true;        
        downloadConfig beforeDownloadedConfig = null;
        downloadConfig nowDownloadedConfig = null;
        if (PlayerPrefs.HasKey("downloadedConfig"))
        {            
            byte[] encryptedDownloadConfig = Convert.FromBase64String(PlayerPrefs.GetString("downloadedConfig"));
            byte[] decryptedDownloadConfig = aes.DecryptAESLocal(encryptedDownloadConfig);
            beforeDownloadedConfig = packer.Unpack<downloadConfig>(decryptedDownloadConfig);
        }
        
        // A missing stored version reads as 0, which forces a full download.
        if (GM.VERSION != PlayerPrefs.GetInt("downloadedVersion", 0))
        {
            downloaded = false;
        }

        if (!PlayerPrefs.HasKey("downloadedLang"))
        {
            downloaded = false;
        }
        else if (GM.LANGUAGE != PlayerPrefs.GetString("downloadedLang"))
        {
            // Unsupported languages map to English. A stored "English" with a current unsupported
            // language keeps the files, while a different supported language triggers a full
            // download.
            if (beforeDownloadedConfig != null) {
                string checkLang = "English";
                foreach(string supportLangValue in beforeDownloadedConfig.supportLang)
                {
                    if(GM.LANGUAGE == supportLangValue) {
                        checkLang = supportLangValue;
                        break;
                    }
                }

                if(checkLang != PlayerPrefs.GetString("downloadedLang")) {
                    downloaded = false;
                }
            }
            else
            {
                downloaded = false;
            }
        }

        if(!Directory.Exists(getDownloadDir())
            || !Directory.Exists(getDownloadDir() + "bin")
            || !Directory.Exists(getDownloadDir() + "img")
        )
        {
            downloaded = false;
        }

        if (!downloaded)
        {
            IEnumerator requestDownloadConfig = GM.request.GET(GM.DOWNLOAD_CONFIG_LIST);
            yield return StartCoroutine(requestDownloadConfig);
            var downloadConfigByte = (byte[])requestDownloadConfig.Current;
            nowDownloadedConfig = packer.Unpack<downloadConfig>(downloadConfigByte);
        }
        else
        {
            // When the files are current, one config fetch without retry is tried; on failure the
            // existing files are kept. This exit comes before the loading indicator and sleep
            // setting are changed, so nothing needs restoring.
            var downloadConfigByte = GM.request.GETnoRetry(GM.DOWNLOAD_CONFIG_LIST);
            if(downloadConfigByte == null)
            {
                yield break;
            }
            nowDownloadedConfig = packer.Unpack<downloadConfig>(downloadConfigByte);
        }

        // The language used for every per-language URL, falling back to English when the config
        // does not list GM.LANGUAGE.
        string useLang = "English";
        foreach (string supportLangValue in nowDownloadedConfig.supportLang)
        {
            if (GM.LANGUAGE == supportLangValue)
            {
                useLang = supportLangValue;
                break;
            }
        }

        // Only the image URLs take the version segment here, since IMAGE_SERVER is stored without
        // one.
        string data_url_add_version = string.Empty;
        if (GM.DEBUG == false)
        {
            data_url_add_version = "v" + GM.VERSION.ToString() + "/";
        }

        // The loading display and screen-awake setting are restored at the end of the method.
        GM.request.connectingSetLoadingActive(true);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Parallel lists: entry i of the URL list is saved to entry i of the path list.
        List<string> downloadFileList = new List<string>();
        List<string> downloadPathList = new List<string>();

        if (!downloaded)
        {
            foreach (changeData innerData in nowDownloadedConfig.lastChangeList)
            {
                switch (innerData.typeName)
                {
                    // Single-file types take one URL per language and save to bin/<type>.bytes.
                    // "quest" in English fetches QUEST_LIST + "English" into bin/quest.bytes.
                    case "enemy":
                        downloadCount++;
                        downloadFileList.Add(GM.EMONSTER_LIST + useLang);
                        downloadPathList.Add("bin/" + innerData.typeName + ".bytes");
                        break;
                    case "job":
                        downloadCount++;
                        downloadFileList.Add(GM.JOB_LIST + useLang);
                        downloadPathList.Add("bin/" + innerData.typeName + ".bytes");
                        break;
                    case "mapGroup":
                        downloadCount++;
                        downloadFileList.Add(GM.DUNGEON_GROUP + useLang);
                        downloadPathList.Add("bin/" + innerData.typeName + ".bytes");
                        break;
                    case "message":
                        downloadCount++;
                        downloadFileList.Add(GM.MESSAGE_LIST + useLang);
                        downloadPathList.Add("bin/" + innerData.typeName + ".bytes");
                        break;
                    case "dropItem":
                        downloadCount++;
                        downloadFileList.Add(GM.DROP_ITEM_LIST + useLang);
                        downloadPathList.Add("bin/" + innerData.typeName + ".bytes");
                        break;
                    case "quest":
                        downloadCount++;
                        downloadFileList.Add(GM.QUEST_LIST + useLang);
                        downloadPathList.Add("bin/" + innerData.typeName + ".bytes");
                        break;
                    // Multi-file types fetch base + name + "/" + language into
                    // bin/<type>/<name>.bytes. They give up a frame every 100 queued files so
                    // large lists do not freeze the display.
                    case "eventTable":
                        foreach(string fileName in innerData.files)
                        {
                            downloadCount++;
                            downloadFileList.Add(GM.MAP_DATA_ACTION + fileName + "/" + useLang);
                            downloadPathList.Add("bin/" + innerData.typeName + "/" + fileName + ".bytes");
                            if (downloadCount % 100 == 0)
                            {
                                GM.request.connectingBlink();
                                yield return null;
                            }
                        }
                        break;
                    case "partsTable":
                        foreach (string fileName in innerData.files)
                        {
                            downloadCount++;
                            downloadFileList.Add(GM.MAP_DATA_PARTS + fileName + "/" + useLang);
                            downloadPathList.Add("bin/" + innerData.typeName + "/" + fileName + ".bytes");
                            if (downloadCount % 100 == 0)
                            {
                                GM.request.connectingBlink();
                                yield return null;
                            }
                        }
                        break;
                    case "mapList":
                        foreach (string fileName in innerData.files)
                        {
                            downloadCount++;
                            downloadFileList.Add(GM.DUNGEON_LIST + fileName + "/" + useLang);
                            downloadPathList.Add("bin/" + innerData.typeName + "/" + fileName + ".bytes");
                            if (downloadCount % 100 == 0)
                            {
                                GM.request.connectingBlink();
                                yield return null;
                            }
                        }
                        break;
                    case "map":
                        foreach (string fileName in innerData.files)
                        {
                            downloadCount++;
                            downloadFileList.Add(GM.MAP_DATA + fileName + "/" + useLang);
                            downloadPathList.Add("bin/" + innerData.typeName + "/" + fileName + ".bytes");
                            if (downloadCount % 100 == 0)
                            {
                                GM.request.connectingBlink();
                                yield return null;
                            }
                        }
                        break;
                    // Images have no language; each name is fetched from the versioned image path
                    // and saved under img/ with the same name.
                    case "images":
                        foreach (string fileName in innerData.files)
                        {
                            downloadCount++;
                            downloadFileList.Add(GM.IMAGE_SERVER + data_url_add_version + fileName);
                            downloadPathList.Add("img/" + fileName);
                            if (downloadCount % 100 == 0)
                            {
                                GM.request.connectingBlink();
                                yield return null;
                            }
                        }
                        break;
                    // Share images are fetched per language but saved as one img/<name>.png, so a
                    // language change replaces them.
                    case "shareImage":
                        foreach (string fileName in innerData.files)
                        {
                            downloadCount++;
                            downloadFileList.Add(GM.IMAGE_SERVER + data_url_add_version + fileName + "/" + useLang + ".png");
                            downloadPathList.Add("img/" + fileName + ".png");
                            if (downloadCount % 100 == 0)
                            {
                                GM.request.connectingBlink();
                                yield return null;
                            }
                        }
                        break;
                }
                GM.request.connectingBlink();
                yield return null;
            }
        }
        else
        {
            // A type is queued only when the stored config has an entry with the same typeName and
            // a different lastModified.
            foreach (changeData innerData in nowDownloadedConfig.lastChangeList)
            {
                foreach (changeData innerBeforeData in beforeDownloadedConfig.lastChangeList)
                {
                    if (innerData.typeName != innerBeforeData.typeName) { continue; }

                    if (innerData.lastModified != innerBeforeData.lastModified)
                    {
                        switch (innerData.typeName)
                        {
                            case "enemy":
                                downloadCount++;
                                downloadFileList.Add(GM.EMONSTER_LIST + useLang);
                                downloadPathList.Add("bin/" + innerData.typeName + ".bytes");
                                break;
                            case "job":
                                downloadCount++;
                                downloadFileList.Add(GM.JOB_LIST + useLang);
                                downloadPathList.Add("bin/" + innerData.typeName + ".bytes");
                                break;
                            case "mapGroup":
                                downloadCount++;
                                downloadFileList.Add(GM.DUNGEON_GROUP + useLang);
                                downloadPathList.Add("bin/" + innerData.typeName + ".bytes");
                                break;
                            case "message":
                                downloadCount++;
                                downloadFileList.Add(GM.MESSAGE_LIST + useLang);
                                downloadPathList.Add("bin/" + innerData.typeName + ".bytes");
                                break;
                            case "dropItem":
                                downloadCount++;
                                downloadFileList.Add(GM.DROP_ITEM_LIST + useLang);
                                downloadPathList.Add("bin/" + innerData.typeName + ".bytes");
                                break;
                            case "quest":
                                downloadCount++;
                                downloadFileList.Add(GM.QUEST_LIST + useLang);
                                downloadPathList.Add("bin/" + innerData.typeName + ".bytes");
                                break;
                            case "eventTable":
                                foreach (string fileName in innerData.files)
                                {
                                    downloadCount++;
                                    downloadFileList.Add(GM.MAP_DATA_ACTION + fileName + "/" + useLang);
                                    downloadPathList.Add("bin/" + innerData.typeName + "/" + fileName + ".bytes");
                                    if (downloadCount % 100 == 0)
                                    {
                                        yield return null;
                                    }
                                }
                                break;
                            case "partsTable":
                                foreach (string fileName in innerData.files)
                                {
                                    downloadCount++;
                                    downloadFileList.Add(GM.MAP_DATA_PARTS + fileName + "/" + useLang);
                                    downloadPathList.Add("bin/" + innerData.typeName + "/" + fileName + ".bytes");
                                    if (downloadCount % 100 == 0)
                                    {
                                        GM.request.connectingBlink();
                                        yield return null;
                                    }
                                }
                                break;
                            case "mapList":
                                foreach (string fileName in innerData.files)
                                {
                                    downloadCount++;
                                    downloadFileList.Add(GM.DUNGEON_LIST + fileName + "/" + useLang);
                                    downloadPathList.Add("bin/" + innerData.typeName + "/" + fileName + ".bytes");
                                    if (downloadCount % 100 == 0)
                                    {
                                        GM.request.connectingBlink();
                                        yield return null;
                                    }
                                }
                                break;
                            case "map":
                                foreach (string fileName in innerData.files)
                                {
                                    downloadCount++;
                                    downloadFileList.Add(GM.MAP_DATA + fileName + "/" + useLang);
                                    downloadPathList.Add("bin/" + innerData.typeName + "/" + fileName + ".bytes");
                                    if (downloadCount % 100 == 0)
                                    {
                                        GM.request.connectingBlink();
                                        yield return null;
                                    }
                                }
                                break;
                            case "images":
                                foreach (string fileName in innerData.files)
                                {
                                    downloadCount++;
                                    downloadFileList.Add(GM.IMAGE_SERVER + data_url_add_version + fileName);
                                    downloadPathList.Add("img/" + fileName);
                                    if (downloadCount % 100 == 0)
                                    {
                                        GM.request.connectingBlink();
                                        yield return null;
                                    }
                                }
                                break;
                            case "shareImage":
                                foreach (string fileName in innerData.files)
                                {
                                    downloadCount++;
                                    downloadFileList.Add(GM.IMAGE_SERVER + data_url_add_version + fileName + "/" + useLang + ".png");
                                    downloadPathList.Add("img/" + fileName + ".png");
                                    if (downloadCount % 100 == 0)
                                    {
                                        GM.request.connectingBlink();
                                        yield return null;
                                    }
                                }
                                break;
                        }
                    }
                }
                GM.request.connectingBlink();
                yield return null;
            }
        }

        // When nothing was queued, the stored version, language and config are left as they were.
        if (downloadCount > 0)
        {
            Debug.Log("downloadTotalCount: " + downloadCount.ToString());
            GM.request.connectingBlink();
            GM.request.showLoadingProgress();
            // Downloads start without being awaited. A frame is yielded on every 12th start and a
            // 0.07 s wait on every 8th. downloadAction adds its own throttle by index.
            for (int i = 0; i < downloadCount; i++)
            {
                if ((i + 1) % 12 == 0)
                {
                    GM.request.connectingBlink();
                    yield return null;
                }

                if ((i + 1) % 8 == 0)
                {
                    yield return new WaitForSeconds(0.07f);
                }
                StartCoroutine(downloadAction(downloadFileList[i], downloadPathList[i], i));
            }

            GM.request.connectingBlink();
            yield return null;
            // Blocks until every queued file has been counted as finished.
            IEnumerator checkDownloadCountRequest = checkDownloadCount();
            yield return StartCoroutine(checkDownloadCountRequest);
            bool checkDownloaded = (bool)checkDownloadCountRequest.Current;
            // Stored only after all downloads complete, so an interrupted run leaves the old
            // markers and fetches again next time.
            PlayerPrefs.SetInt("downloadedVersion", GM.VERSION);
            PlayerPrefs.SetString("downloadedLang", useLang);
            byte[] encryptedNowDownloadedConfig = aes.EncryptAESLocal(packer.Pack(nowDownloadedConfig));
            string encodedNowDownloadConfig = Convert.ToBase64String(encryptedNowDownloadedConfig);
            PlayerPrefs.SetString("downloadedConfig", encodedNowDownloadConfig);
        }
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        GM.request.connectingSetLoadingActive(false);
        yield return null;
    }

    /// <summary>
    /// persistentDataPath plus "/app/", the root for every downloaded file.
    /// </summary>
    public string getDownloadDir()
    {
        return getDownloadDir(true);
    }

    public string getDownloadDir(bool addApp)
    {
        string returnDir = Application.persistentDataPath + "/";
        if (addApp)
        {
            returnDir += "app/";
        }

        return returnDir;
    }

    /// <summary>
    /// Creates each folder under persistentDataPath, with parents listed before children, and skips
    /// those that already exist.
    /// </summary>
    public void makeDownloadDirectory()
    {
        string[] directoryList = new string[]
        {
            "app",
            "app/bin",
            "app/img",
            "app/bin/eventTable",
            "app/bin/map",
            "app/bin/mapList",
            "app/bin/partsTable",
            "app/img/dropItem",
            "app/img/shareImage",
        };

        foreach (string innerDirectory in directoryList)
        {
            makeDirectory(innerDirectory);
        }
    }

    public void makeDirectory(string dirName)
    {
        string writePath = getDownloadDir(false);
        if (Directory.Exists(writePath + dirName))
        {
            return;
        }
        Directory.CreateDirectory(writePath + dirName);
    }

    /// <summary>
    /// Rejects paths that resolve outside the download root. The old file is deleted first because
    /// File.Move fails when the target exists. Data is written to a .temp file and moved into
    /// place, so the real name never holds a partial write.
    /// </summary>
    public void saveFile(string fileName, byte[] data)
    {
        string writePath = getDownloadDir();
        if (!isInsideDirectory(writePath, fileName))
        {
            Debug.Log("skipFile: " + fileName);
            return;
        }
        File.Delete(writePath + fileName);
        File.WriteAllBytes(writePath + fileName + ".temp", data);
        File.Move(writePath + fileName + ".temp", writePath + fileName);
    }

    /// <summary>
    /// Both paths are made absolute and the root gets a trailing separator, so a sibling like app2
    /// does not pass as inside app. "bin/map/a.bytes" passes, while "../x" resolves outside and
    /// fails.
    /// </summary>
    private static bool isInsideDirectory(string baseDir, string fileName)
    {
        if (string.IsNullOrEmpty(fileName)) { return false; }
        string fullBase = Path.GetFullPath(baseDir);
        if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            fullBase += Path.DirectorySeparatorChar;
        }
        string fullPath = Path.GetFullPath(baseDir + fileName);
        return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
    }

    /// <summary>
    /// Waits while more than 20 files are ahead of the finished count: index 30 starts once
    /// downloadedCount reaches 10. It then fetches, saves, counts and updates the progress text.
    /// </summary>
    public IEnumerator downloadAction(string url, string save_path, int indexNo)
    {
        while (downloadedCount + 20 < indexNo)
        {
            yield return new WaitForSeconds(0.05f);
        }
        IEnumerator requestDownload = GM.request.GETPlainNoConnecting(url);
        yield return StartCoroutine(requestDownload);
        var useByte = (byte[])requestDownload.Current;
        saveFile(save_path, useByte);
        downloadedCount++;
        GM.request.connectingProgressText(downloadedCount, downloadCount);
        GM.request.connectingBlink();
        yield return null;
    }

    /// <summary>
    /// Waits at least one 0.1 s step, then polls until finished equals queued, and yields true as
    /// its final value.
    /// </summary>
    public IEnumerator checkDownloadCount()
    {
        do
        {
            yield return new WaitForSeconds(0.1f);
        } while (downloadCount > downloadedCount);
        yield return true;
    }

    public bool hasDownloadedData(string fileName)
    {
        string readPath = getDownloadDir();
        return File.Exists(readPath + fileName);
    }

    /// <summary>
    /// Reads the whole file and decrypts it with DecryptAES, not the Local variant used for the
    /// PlayerPrefs copies. Opening a missing file throws.
    /// </summary>
    public byte[] getDownloadedData(string fileName)
    {
        AES aes = new AES();
        string readPath = getDownloadDir();
        FileStream fs = new FileStream(readPath + fileName, FileMode.Open, FileAccess.Read);
        BinaryReader bRed = new BinaryReader(fs);
        byte[] encrypted_bytes = bRed.ReadBytes((int)bRed.BaseStream.Length);
        bRed.Close();
        return aes.DecryptAES(encrypted_bytes);
    }
}
