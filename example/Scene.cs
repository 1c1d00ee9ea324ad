// The start's scene: what Unity's scene and prefabs would hold when the game starts. The root objects get the
// game's components and the values the inspector would have set; what is not listed here is a blank placeholder
// (stubs/UnityEngine). Tests build the scene through this same code.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
	public static void Build ()
	{
		// prefabs: the classes they carry that the code finds only as a base class (the bosses) or reaches only by
		// SendMessage or the engine's contacts, and their tags and layers
		Engine.RegisterPrefab ("boss/boss0", typeof (boss0Controller), typeof (bossColider));
		Engine.RegisterPrefab ("boss/boss1", typeof (boss1Controller), typeof (bossColider));
		Engine.RegisterPrefab ("boss/boss4", typeof (boss4Controller), typeof (bossColider));
		// the menus' row buttons, reached only by SendMessage ("initialize")
		Engine.RegisterPrefab ("UIparts/goods", typeof (shopItem));
		Engine.RegisterPrefab ("UIparts/goodsAD", typeof (shopItem));
		Engine.RegisterPrefab ("UIparts/goodsItem", typeof (shopItem));
		Engine.RegisterPrefab ("UIparts/capaItem", typeof (capaItem));
		Engine.RegisterPrefab ("UIparts/itembox", typeof (inventoryItems));
		Engine.RegisterPrefab ("UIparts/LibQuest", typeof (questItem));
		Engine.RegisterPrefab ("UIparts/LibMonsterItem", typeof (monsterLibItem));
		Engine.RegisterPrefab ("UIparts/treasureItem", typeof (treasureItemObj));
		// the map gimmicks reached only by SendMessage: sinking floors, the needle trap's needle, the lever (an arrow target)
		Engine.RegisterPrefab ("event/fallFloor0", typeof (fallFloor));
		Engine.RegisterPrefab ("event/needletrap0/needle", typeof (needletrap));
		Engine.RegisterPrefab ("event/lever0", typeof (arrowTarget));
		// the "!" over a monster that wakes, reached only by SendMessage ("initialize")
		Engine.RegisterPrefab ("UIparts/exclamation", typeof (worldspaceUI));
		// the coins that fly to the gold counter, reached only by SendMessage ("initialize")
		Engine.RegisterPrefab ("effects2D/goldChip", typeof (drainAnime));
		// the hero's arrow and bomb, reached only by SendMessage ("initialize")
		Engine.RegisterPrefab ("effects/arrow", typeof (itemArrow));
		Engine.RegisterPrefab ("effects/bomball", typeof (itemBomball));
		// the hero's fire frame: its flames (a particle system) and its script, which ends it after 3 s
		Engine.RegisterPrefab ("effects/fireframe", typeof (fireframe), typeof (ParticleSystem));
		// the walls' map chips (partsTable's chips that are neither walkable nor a pit) are solid: shots stop at them
		foreach (int wall in new[] { 3, 4, 6, 9, 14, 16, 19, 20, 23, 29, 30, 32, 33 })
			Engine.RegisterPrefab ("mapchips/m" + wall, typeof (BoxCollider));
		string[] tags = {
			"mapchips/", "mapchips", "monsters/", "monster", "NPC/", "monster", "boss/", "boss", "effects/", "effects",
			"magic/", "effects", "event/", "event", "treasure/", "event", "itemObj/", "event", "campaign/", "event",
			"event/box", "box", "event/lever", "switch", "event/raft", "raft", "event/switch", "switch", "event/brokenwall", "brokable",
			"event/barrel", "brokable", "event/fallFloor", "floor", "event/bloodarea", "blood", "effects/bomball", "bomb" };
		for (int i = 0; i < tags.Length; i += 2) Engine.TagPrefabs (tags [i], tags [i + 1]);
		// what the hero's step looks for with a ray: a boss to bump, a raft to board
		Engine.LayerPrefabs ("boss/", "BossRaft");
		Engine.LayerPrefabs ("event/raft", "BossRaft");

		// the front canvas: menus, dialogs and panels (closed until opened)
		GameObject front = Engine.SceneObject ("frontCanvas");
		Add<blackScreen> ("frontCanvas/blackScreen", true).gameObject.AddComponent<CanvasGroup> ();
		foreach (var panel in new[] { "menuPanel", "update", "dungeonSelect", "banner", "errDialog" })
			Engine.SceneObject ("frontCanvas/" + panel).SetActive (false);
		Add<goldcounter> ("frontCanvas/menuPanel/status/gold", true);
		Engine.SceneObject ("frontCanvas/config").SetActive (false);	// its bars first: config's touchBar, bgmBar and seBar are they
		Add<config_bar> ("frontCanvas/config/configGroup/pnl/flick/touchBar", true).barKind = 0;
		Add<config_bar> ("frontCanvas/config/configGroup/pnl/BGM/bgmBar", true).barKind = 1;
		Add<config_bar> ("frontCanvas/config/configGroup/pnl/SE/seBar", true).barKind = 2;
		Add<config> ("frontCanvas/config", false);
		Engine.SceneObject ("frontCanvas/config/migratecodeview").SetActive (false);
		Engine.SceneObject ("frontCanvas/config/configGroup/pnl/base4/InputField").AddComponent<InputField> ();	// the transfer code's
		Add<itemShop> ("frontCanvas/itemShop", false);
		Add<questBoard> ("frontCanvas/questboard", false);
		Add<library> ("frontCanvas/library", false);
		Add<inventory> ("frontCanvas/inventory", false);
		Add<blacksmith> ("frontCanvas/blackSmith", false);
		Add<treasure> ("frontCanvas/backpackTreasure", false);
		Add<purchase> ("frontCanvas/purchacePanel", false);
		Add<ending> ("frontCanvas/ending", false);
		Add<dungeonDialog> ("frontCanvas/dungeonDialog", false);
		Add<dialog> ("frontCanvas/dialog", false);
		Add<messageView> ("frontCanvas/messageView", false);
		Add<dialog_review> ("frontCanvas/reviewDialog", false);
		Engine.SceneObject ("frontCanvas/inventory/dialoguePanel").SetActive (false);	// the item window, opened by an item
		// the buttons that the game shows and hides by name
		foreach (var button in new[] { "inventory/dialoguePanel/eq/equip", "inventory/dialoguePanel/eq/equipoff",
			"inventory/dialoguePanel/eq/lockBtn1", "inventory/dialoguePanel/eq/lockBtn2", "ending/skip",
			"config/migratecodeview/waku/mail", "dialog/waku/OK", "dialog/waku/CANCEL", "viewButton" })
			Add<Button> ("frontCanvas/" + button, true);
		Add<loading> ("frontCanvas/maploadingPanel/icon", true);
		Engine.SceneObject ("frontCanvas/maploadingPanel").SetActive (false);

		// the game canvas: the HUD and the in-game panels
		Engine.SceneObject ("gameCanvas").AddComponent<Canvas> ();
		Engine.SceneObject ("gameCanvas/screen/damagePanel");
		Engine.SceneObject ("gameCanvas/HUD");
		foreach (var text in new[] { "panel_score", "panel_gold", "bloodtx", "keynumber", "panel_hp", "panel_blood" })
			Add<Text> ("gameCanvas/HUD/" + text, true);
		foreach (var panel in new[] { "gameOverPanel", "clearPanel", "capturePanel", "pausePanel", "dyingView" })
			Engine.SceneObject ("gameCanvas/" + panel).SetActive (false);
		Add<retryReward> ("gameCanvas/gameOverPanel/retryReward", true);
		foreach (var button in new[] { "gameOverPanel/QuitButton", "gameOverPanel/shareButton", "gameOverPanel/retrygold",
			"capturePanel/shareButton", "capturePanel/closeButton", "pausePanel/resumeButton", "pausePanel/QuitButton",
			"pausePanel/configButton" })
			Add<Button> ("gameCanvas/" + button, true);
		Add<bossHpBar> ("gameCanvas/bosshpBar", false);
		Add<magicIron> ("gameCanvas/magicIron", true);
		Add<magicFloat> ("gameCanvas/magicFloat", true);
		Add<magicInvisible> ("gameCanvas/magicInvisible", true);
		foreach (var button in new[] { "down", "left", "up", "right" })	// the virtual pad's buttons, which the game colours
			Add<Image> ("gameCanvas/virtualPad/" + button, true);

		// main: the game's boot and town controller, with the objects GM.request and GM.MyData are
		GameObject main = Engine.SceneObject ("main");
		main.SetActive (false);
		GM gm = main.AddComponent<GM> ();
		gm.DEBUG_MODE = false;
		gm.VERSION_NUM = 1;
		main.AddComponent<wwwWrapper> ();
		// a new player's data: the first user data the server is sent
		savedata data = main.AddComponent<savedata> ();
		data.gold = 100;
		data.maxConsumeItem = new int[] { 10, 10, 10, 10, 10, 0 };
		data.itemArrow = 5;
		data.itemBom = 2;
		data.itemPotion = 2;
		data.itemBloodPotion = 1;
		data.itemBox = 1;
		data.potalStone = 1;
		main.AddComponent<gamePadChecker> ();
		main.AddComponent<main> ();
		main.SetActive (true);

		GameObject gc = Engine.SceneObject ("gameController");
		gc.AddComponent<AudioSource> ();
		gameController controller = gc.AddComponent<gameController> ();
		controller.BGM = new AudioClip[10];
		controller.SE = new AudioClip[61];
		controller.questBoard = front.transform.Find ("questboard").gameObject;

		GameObject player = Engine.SceneObject ("playerGroup/playerController");
		player.tag = "Player";	// what the traps, blasts and arrows take for the hero
		player.AddComponent<playerController> ().VirtualPad = GameObject.Find ("gameCanvas/virtualPad");
		Add<cameraTarget> ("cameraTarget", true);
		GameObject cam = Engine.SceneObject ("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera> ();
		cam.AddComponent<camera> ();
		Engine.SceneObject ("UI3DCanvas");
		Engine.SceneObject ("mapMeshGroup");
		Add<generateMap> ("generate", true);
	}

	static T Add<T> (string path, bool active) where T : Component
	{
		GameObject g = Engine.SceneObject (path);
		g.SetActive (active);
		return g.AddComponent<T> ();
	}
}
