/*
 * The town and menu controller on the scene object "main". Start boots the game: it sets the GM
 * statics, loads the settings (config.initialize) and the player's data (savedata.load: server select,
 * downloads, API token, user data), then the master data (messages, monsters, drop items, jobs, map
 * groups and the system maps of group GM.SYSTEM_MAP_GROUP_ID), and resumes an interrupted run or
 * enters the town. It takes the player to the other maps (dungeon lists, generated dungeon dialog,
 * boss floors, the side dungeon, the tutorial) and back to the town, and plays the rewarded videos.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MsgPack;

public class main : MonoBehaviour {

	public GameObject frontCanvas;
	public GameObject menuPanel;
	public dialog mainDialog;
	public messageView mainMessage;
	public dialog_review reviewDialog;
	public ownedHero nowHero;
	public bool BottomBanner;
	public bool nowButtonPressed;
	public bool interstitialOK;
	public string dungeonName;
	private bool nowPlayingTmp;

	// ids of the system maps (map list of group GM.SYSTEM_MAP_GROUP_ID); side dungeons are TOWN_ID+3 and up
	private const int TOWN_ID = 900;
	private const int BOSS_ID = 901;
	private const int TUTRIAL_ID = 902;
	private const int SD_ID = 903;

	private gameController GC;
	private List<jobLibrary> jobs = new List<jobLibrary>();
	private List<dungeonGroupList> dungeonGroup = new List<dungeonGroupList>();
	private Dictionary<int, List<dungeonList>> dungeonLists = new Dictionary<int, List<dungeonList>>();
	private List<dungeonList> systemMaps;

	IEnumerator Start () {
		GC = GameObject.Find("gameController").GetComponent<gameController>();
		GM.request = GetComponent<wwwWrapper>();
		GM.MyData = GetComponent<savedata>();
		GM.LANGUAGE = Application.systemLanguage.ToString();
		setOrien(true);
		// every Start of the scene runs before the settings reach them
		yield return null;
		frontCanvas.transform.FindChild("config").GetComponent<config>().initialize();

		GM.request.connectingSetLoadingActive(true);
		yield return StartCoroutine(GM.MyData.load());

		ObjectPacker packer = new ObjectPacker();
		IEnumerator request = GM.request.getData(GM.MESSAGE_LIST + GM.LANGUAGE, "bin/message.bytes");
		yield return StartCoroutine(request);
		GM.message = packer.Unpack<string[]>((byte[])request.Current);
		request = GM.request.getData(GM.EMONSTER_LIST + GM.LANGUAGE, "bin/enemy.bytes");
		yield return StartCoroutine(request);
		GC.monsterLibraryData = packer.Unpack<List<monsterLibrary>>((byte[])request.Current);
		request = GM.request.getData(GM.DROP_ITEM_LIST + GM.LANGUAGE, "bin/dropItem.bytes");
		yield return StartCoroutine(request);
		GM.questItem = packer.Unpack<List<dropItem>>((byte[])request.Current);
		request = GM.request.getData(GM.JOB_LIST + GM.LANGUAGE, "bin/job.bytes");
		yield return StartCoroutine(request);
		jobs = packer.Unpack<List<jobLibrary>>((byte[])request.Current);
		request = GM.request.getData(GM.DUNGEON_GROUP + GM.LANGUAGE, "bin/mapGroup.bytes");
		yield return StartCoroutine(request);
		dungeonGroup = packer.Unpack<List<dungeonGroupList>>((byte[])request.Current);
		foreach (dungeonGroupList group in dungeonGroup) {
			request = GM.request.getData(GM.DUNGEON_LIST + group.id + "/" + GM.LANGUAGE, "bin/mapList/" + group.id + ".bytes");
			yield return StartCoroutine(request);
			dungeonLists[group.id] = packer.Unpack<List<dungeonList>>((byte[])request.Current);
		}
		systemMaps = dungeonLists[int.Parse(GM.SYSTEM_MAP_GROUP_ID)];
		GM.request.connectingSetLoadingActive(false);

		nowHero = GM.MyData.getCurrentHero();
		if (nowHero == null) {
			GM.MyData.addHero(jobs[0].objectID);
			nowHero = GM.MyData.setCurrentHero(jobs[0].objectID);
		}

		if (PlayerPrefs.HasKey("TEMPGAME")) {
			GC.loadTempData();
		}
		// a resumed run is on a generated floor (1) or a boss floor (4); nothing loaded (-1) means the town
		if (GC.dungeonStates == -1) {
			enterTown();
		}
	}

	void enterTown () {
		GC.startDungeon(getMap(systemMaps, TOWN_ID), -2);
	}

	dungeonList getMap (List<dungeonList> maps, int id) {
		return maps.Find(dl => dl.id == id);
	}

	// ------------------------------------ town ----

	public void startDungeonOK () {
		GC.nowPlaying = true;
		nowButtonPressed = false;
		BottomBannerShow(true);
		setStatus();
		reviewDialog.pleaseReview();
	}

	public void showStatus () {
		menuPanel.transform.FindChild("status").gameObject.SetActive(true);
		setStatus();
	}

	public void setStatus () {
		Transform status = menuPanel.transform.FindChild("status");
		status.FindChild("arrow").GetComponent<Text>().text = GM.MyData.itemArrow + "/" + GM.MyData.maxConsumeItem[0];
		status.FindChild("bom").GetComponent<Text>().text = GM.MyData.itemBom + "/" + GM.MyData.maxConsumeItem[1];
		status.FindChild("potion").GetComponent<Text>().text = GM.MyData.itemPotion + "/" + GM.MyData.maxConsumeItem[2];
		status.FindChild("bloodpotion").GetComponent<Text>().text = GM.MyData.itemBloodPotion + "/" + GM.MyData.maxConsumeItem[3];
		status.FindChild("box").GetComponent<Text>().text = GM.MyData.itemBox + "/" + GM.MyData.maxConsumeItem[4];
		status.FindChild("potal").GetComponent<Text>().text = GM.MyData.potalStone.ToString();
	}

	// the bar's drink lasts one run
	public void backFromGame () {
		GM.MyData.drinkingParam = new int[6];
		GM.MyData.save();
		enterTown();
	}

	// ------------------------------------ screen ----

	public void setOrien (bool start) {
		if (start) {
			GM.Landscape = PlayerPrefs.GetInt("Landscape", 0);
		}
		GM.screenShort = 1080;
		GM.screenLong = 1080 * Mathf.Max(Screen.width, Screen.height) / Mathf.Min(Screen.width, Screen.height);
		GM.ScreenWidth = GM.Landscape == 1 ? GM.screenLong : GM.screenShort;
		GM.ScreenHeight = GM.Landscape == 1 ? GM.screenShort : GM.screenLong;
		if (!start) {
			GC.setRatio();
		}
	}

	// path from a root object ("frontCanvas/menuPanel/btnConfig"); inactive objects on the way are found too
	Transform findPath (string path) {
		int n = path.IndexOf('/');
		return GameObject.Find(path.Substring(0, n)).transform.FindChild(path.Substring(n + 1));
	}

	public void setRectPos (string path, float landscapeX, float landscapeY, float portraitX, float portraitY) {
		findPath(path).GetComponent<RectTransform>().anchoredPosition = GM.Landscape == 1 ? new Vector2(landscapeX, landscapeY) : new Vector2(portraitX, portraitY);
	}

	public void setRectSize (string path, float landscapeX, float landscapeY, float portraitX, float portraitY) {
		findPath(path).GetComponent<RectTransform>().sizeDelta = GM.Landscape == 1 ? new Vector2(landscapeX, landscapeY) : new Vector2(portraitX, portraitY);
	}

	// ------------------------------------ going places ----

	public void clickDungeonMenu () {
		GC.playSE(1);
		Transform grid = showDungeonSelect();
		foreach (dungeonGroupList group in dungeonGroup) {
			if (group.id.ToString() == GM.SYSTEM_MAP_GROUP_ID) {
				continue;
			}
			GameObject row = Instantiate((GameObject)Resources.Load("UIparts/dungeonGroup"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
			row.transform.SetParent(grid);
			row.transform.FindChild("name").GetComponent<Text>().text = group.name;
			row.GetComponent<dungeontGroupButton>().setid(group);
		}
	}

	public void clickDungeonGroup (dungeonGroupList group) {
		Transform grid = showDungeonSelect();
		foreach (dungeonList dl in dungeonLists[group.id]) {
			GameObject row = Instantiate((GameObject)Resources.Load("UIparts/dungeonList"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
			row.transform.SetParent(grid);
			row.transform.FindChild("name").GetComponent<Text>().text = dl.name;
			if (dl.unlockFlg) {
				row.GetComponent<dungeonListButton>().setid(dl.id);
			} else {
				row.GetComponent<dungeonListButton>().setUnlockid(dl.id);
			}
		}
	}

	Transform showDungeonSelect () {
		GameObject panel = frontCanvas.transform.FindChild("dungeonSelect").gameObject;
		panel.SetActive(true);
		Transform grid = panel.transform.FindChild("Mask/GridGroup");
		foreach (Transform child in grid) {
			Destroy(child.gameObject);
		}
		return grid;
	}

	public void closeDungeonSelect () {
		GC.playSE(1);
		frontCanvas.transform.FindChild("dungeonSelect").gameObject.SetActive(false);
	}

	public void clickDungeonList (int id) {
		frontCanvas.transform.FindChild("dungeonSelect").gameObject.SetActive(false);
		enterDungeon(id);
	}

	public void clickUnlockDungeonFloor (int id) {
		GC.playSE(1);
		mainMessage.view(GM.message[250]);
	}

	// a map of the dungeon lists, played directly from the town (its items come back when it ends)
	public void enterDungeon (int id) {
		foreach (List<dungeonList> maps in dungeonLists.Values) {
			dungeonList dl = getMap(maps, id);
			if (dl != null) {
				StartCoroutine(enterDungeonNext(dl));
				return;
			}
		}
	}

	// the town is left in the next frame, once the event that sent the player here has ended
	IEnumerator enterDungeonNext (dungeonList dl) {
		yield return null;
		leaveTown();
		GC.superDimensionName = dl.name;
		GC.startDungeon(dl, -99);
	}

	void leaveTown () {
		GC.resetOpening();
		BottomBannerShow(false);
		nowButtonPressed = false;
		menuPanel.SetActive(false);
		LeanTween.cancelAll(false);
	}

	public void enterGenerateDungeon (int dungeonID, int genID, int dropRule, int initTime, int erank, string name, string description, int option4, int option9) {
		dungeonName = name;
		frontCanvas.transform.FindChild("dungeonDialog").GetComponent<dungeonDialog>().show(dungeonID, genID, dropRule, initTime, erank, name, description);
	}

	// the boss floor of GM.bossFloor[bossFloor]: one boss map serves them all
	public void bossFloorStart (int bossFloor) {
		dungeonList dl = getMap(systemMaps, BOSS_ID);
		GC.superDimensionName = dl.name;
		GC.startDungeon(dl, -3);
	}

	public void enterBoosFloor (int bossFloor) {
		StartCoroutine(enterBoosFloorNext(bossFloor));
	}

	IEnumerator enterBoosFloorNext (int bossFloor) {
		yield return null;
		leaveTown();
		GC.floorLevel = GM.bossFloor[bossFloor] - 1;
		bossFloorStart(bossFloor);
	}

	// one of the first sdCount side dungeons, entered from a generated floor (group -1: state 2)
	public void startSuperDimension (int sdCount, int group) {
		List<dungeonList> sd = systemMaps.FindAll(dl => dl.id >= SD_ID);
		dungeonList map = sd[Random.Range(0, Mathf.Min(sdCount, sd.Count))];
		GM.MyData.saveSDdungeon(map.id);
		GC.superDimensionName = map.name;
		GC.startDungeon(map, group);
	}

	public void makeTutrialDungeon () {
		leaveTown();
		GC.startDungeon(getMap(systemMaps, TUTRIAL_ID), -4);
	}

	// ------------------------------------ heroes ----

	// a row per job (its name, description and model); the rows are built once, the job list does not change
	public void showHeroSelect () {
		GC.playSE(1);
		GameObject panel = frontCanvas.transform.FindChild("heroSelect").gameObject;
		panel.SetActive(true);
		nowPlayingTmp = GC.nowPlaying;
		GC.nowPlaying = false;
		Transform grid = panel.transform.FindChild("Mask/GridGroup");
		if (grid.childCount == 0) {
			foreach (jobLibrary job in jobs) {
				GameObject row = Instantiate((GameObject)Resources.Load("UIparts/heroList"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
				row.transform.SetParent(grid);
				row.name = "hero" + job.objectID;
				row.transform.FindChild("description").GetComponent<Text>().text = job.description;
				GameObject model = Instantiate((GameObject)Resources.Load("players/player" + job.objectID), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
				model.transform.SetParent(row.transform);
				model.AddComponent<heroSelect>();
				int id = job.objectID;
				row.GetComponent<Button>().onClick.AddListener(() => { clickHero(id); });
			}
		}
		setHeroSelect(true);
	}

	// the current hero's name is marked and its model spins while the panel is open (sw); the others face front
	void setHeroSelect (bool sw) {
		Transform grid = frontCanvas.transform.FindChild("heroSelect/Mask/GridGroup");
		foreach (jobLibrary job in jobs) {
			Transform row = grid.FindChild("hero" + job.objectID);
			bool current = job.objectID == nowHero.id;
			row.FindChild("name").GetComponent<Text>().text = current ? "<color=yellow>" + job.name + "</color>" : job.name;
			heroSelect model = row.GetComponentInChildren<heroSelect>();
			model.setActiveSW(sw);
			if (current) {
				model.changeCurrentHero(true);
			} else {
				model.setCurrentHero(false);
			}
		}
	}

	// an owned hero becomes the current one (saved) and the town's hero takes its model; one not owned is refused
	public void clickHero (int id) {
		GC.playSE(1);
		if (!GM.MyData.isOwnedHero(id)) {
			mainMessage.view(GM.message[256]);
			return;
		}
		nowHero = GM.MyData.setCurrentHero(id);
		GM.MyData.save();
		GC.playerScript.changeChara();
		GC.playerScript.setArm();
		GC.playerScript.setShield();
		setHeroSelect(true);
	}

	public void closeHeroSelect () {
		GC.playSE(1);
		setHeroSelect(false);
		frontCanvas.transform.FindChild("heroSelect").gameObject.SetActive(false);
		GC.nowPlaying = nowPlayingTmp;
	}

	// ------------------------------------ ads ----

	public void showReward (string place) {
		SupersonicEvents.onRewardedVideoAdRewardedEvent += rewarded;
		GC.awardRetry = false;
		Supersonic.Agent.showRewardedVideo(place);
		SupersonicEvents.onRewardedVideoAdRewardedEvent -= rewarded;
		switch (place) {
			case "Game_Over":
				GC.gameOverRetry();
				break;
			case "GAME_OVER2":
				GC.getReward();
				break;
			case "Item_Store":
				frontCanvas.transform.FindChild("itemShop").GetComponent<itemShop>().getReward();
				break;
			case "admon":
				GC.admonAward = GC.awardRetry ? 100 : 0;
				GC.endAdmonAward();
				break;
		}
	}

	void rewarded (string place) {
		GC.awardRetry = true;
	}

	public void setNextInterstitial () {
		interstitialOK = true;
	}

	public void BottomBannerShow (bool sw) {
		BottomBanner = sw;
		frontCanvas.transform.FindChild("banner").gameObject.SetActive(sw);
	}

	public void BottomBannerShow2 (bool sw) {
		frontCanvas.transform.FindChild("banner").gameObject.SetActive(sw);
	}
}
