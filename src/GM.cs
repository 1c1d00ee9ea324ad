/*
 * Holds the game's global settings as static fields that any script reads without a reference to
 * this component: inspector flags, screen and audio settings, save data, user identity, gameplay
 * limits and request paths. Awake copies the inspector-set debug, version and purchase flags into
 * their static twins. Those statics hold their configured values only after this component's Awake
 * has run in the scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class GM : MonoBehaviour
{

	/// <summary>
	/// Inspector values. The rest of the game reads the static copies below, not these.
	/// </summary>
	public bool DEBUG_MODE;
	public bool GOLD_PURCHASE;
	public bool HERO_PURCHASE;
	public bool DUNGEON_PURCHASE;
	public int VERSION_NUM;

	/// <summary>
	/// Assigned from the inspector fields in Awake, and false or zero until then.
	/// </summary>
	public static bool DEBUG;
	public static int VERSION;
	public static bool PURCHASE;
	public static bool HEROPURCHASE;
	public static bool DUNGEONPURCHASE;
	public static bool DEVELOP_FLG;
	public static string LANGUAGE;
	public static wwwWrapper request;
	public static float ScreenHeight;
	public static float ScreenWidth;
	public static bool viewMode;
	public static savedata MyData;
	public static bool playGameLogin;
	public static Texture ProfilePic;
	public static string[] message;
	public static int screenLong;
	public static int screenShort;
	public static bool shadow;
	public static bool sound;
	public static float touchDistance;
	public static float bgmVolume;
	public static float seVolume;
	public static bool admon;
	public static bool virtualPad;
	public static string AdDate;
	public static int Landscape;
	public static bool viewRotMode;
	public static bool tapMode;
	public static string tempDebug;

	public enum ERR_TYPE { UPDATE, MAINTENANCE }

	public static string SERVER_SELECT = "http://games.example/blockQuestEndless/select/data/";
	public static int MAXLEVEL = 99;
	public static float MAXEXP = 100f;
	public static int MAXITEM = 20;
	public static int MAXQUEST = 10;
	public static float OrthographicSize = 9f;
	public static int[] bossFloor = new int[] { 20, 40, 60, 80, 100 };
	public static int CHARGETIME = 1200;
	public static int CHARGETIMEGO = 3600;
	public static float SOUNDDISTANCE = 9f;
	public static int MAXCONSUMEITEM = 50;
	public static int MAXBLOODTIME = 180;

	/// <summary>
	/// Empty at type initialization, which matters for the paths built below.
	/// </summary>
	public static string DATA_SERVER = string.Empty;
	public static string API_SERVER = string.Empty;
	public static string IMAGE_SERVER = string.Empty;

	/// <summary>
	/// Static initializers run in textual order, so each of these strings is concatenated once,
	/// with the server strings as they are at that moment. Here they are empty, which leaves only
	/// the relative suffix. Assigning DATA_SERVER, API_SERVER or IMAGE_SERVER later does not
	/// rebuild them.
	/// </summary>
	public static string DOWNLOAD_CONFIG_LIST = DATA_SERVER + "downloadConfig";
	public static string MESSAGE_LIST = DATA_SERVER + "message/";
	public static string DUNGEON_GROUP = DATA_SERVER + "mapGroup/";
	public static string DUNGEON_LIST = DATA_SERVER + "mapList/";
	public static string JOB_LIST = DATA_SERVER + "job/";
	public static string EMONSTER_LIST = DATA_SERVER + "enemy/";
	public static string RANKING_LIST = DATA_SERVER + "rankingList/";
	public static string DEATH_COUNT = DATA_SERVER + "deathCount/";
	public static string DROP_ITEM_LIST = DATA_SERVER + "dropItem/";
	public static string QUEST_LIST = DATA_SERVER + "quest/";
	public static string DYINGMESSAGE = "http://app.example/data/bin/death/";
	public static string DYINGMESSAGESEND = "http://app.example/Api/death/save_message";
	public static string MAP_DATA = DATA_SERVER + "map/";
	public static string MAP_DATA_PARTS = DATA_SERVER + "partsTable/";
	public static string MAP_DATA_ACTION = DATA_SERVER + "eventTable/";
	public static string IMAGE_SHARE = IMAGE_SERVER + "shareImage/";
	public static string GET_API_TOKEN = API_SERVER + "Users/getApiToken";
	public static string GET_USER_DATA = API_SERVER + "Users/getData";
	public static string SAVE_USER_DATA = API_SERVER + "Users/saveData";
	public static string CHECK_PURCHASE = API_SERVER + "Users/purchase";
	public static string GET_MIGRATION = API_SERVER + "Users/getMigrationKey";
	public static string SET_MIGRATION = API_SERVER + "Users/setMigrationKey";
	public static string GET_RANKING = API_SERVER + "Ranking/get/";
	public static string SAVE_RESULT_DATA = API_SERVER + "Result/saveData";

	public static string SYSTEM_MAP_GROUP_ID = "9";

	/// <summary>
	/// Static mutable state: one list shared by every reader for the lifetime of the app domain.
	/// </summary>
	public static List<dropItem> questItem = new List<dropItem> ();
	public static identifierData IdentifierData = null;
	public static result resultData = null;
	public static string UserName = string.Empty;
	public static string UserID = string.Empty;

	/// <summary>
	/// Runs before any Start in the scene, so scripts that read the copied statics from Start see
	/// the configured values.
	/// </summary>
	void Awake ()
	{
		DEBUG = DEBUG_MODE;
		VERSION = VERSION_NUM;
		PURCHASE = GOLD_PURCHASE;
		HEROPURCHASE = HERO_PURCHASE;
		DUNGEONPURCHASE = DUNGEON_PURCHASE;
		// Logs the mode and version number, in a different color for each mode.
		if (DEBUG) {
			Debug.Log ("<color=yellow>DegugMode:True 現在デバッグモード Ver." + VERSION + "</color>");
		} else {
			Debug.Log ("<color=#55AAFF>DegugMode:false リリース可能  Ver." + VERSION + "</color>");
		}
	}

}
