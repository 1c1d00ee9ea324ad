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
		// prefabs: the classes they carry that the code can't name, and their tags
		Engine.RegisterPrefab ("boss/boss0", typeof (boss0Controller));
		Engine.RegisterPrefab ("boss/boss1", typeof (boss1Controller));
		Engine.RegisterPrefab ("boss/boss4", typeof (boss4Controller));
		string[] tags = {
			"mapchips/", "mapchips", "monsters/", "monster", "NPC/", "monster", "boss/", "boss", "effects/", "effects",
			"magic/", "effects", "event/", "event", "treasure/", "event", "itemObj/", "event", "campaign/", "event",
			"event/box", "box", "event/raft", "raft", "event/switch", "switch", "event/brokenwall", "brokable",
			"event/barrel", "brokable", "event/fallFloor", "floor", "event/bloodarea", "blood", "effects/bomball", "bomb" };
		for (int i = 0; i < tags.Length; i += 2) Engine.TagPrefabs (tags [i], tags [i + 1]);

		// the front canvas: menus, dialogs and panels (closed until opened)
		GameObject front = Engine.SceneObject ("frontCanvas");
		Add<blackScreen> ("frontCanvas/blackScreen", true).gameObject.AddComponent<CanvasGroup> ();
		foreach (var panel in new[] { "menuPanel", "update", "dungeonSelect", "banner", "errDialog" })
			Engine.SceneObject ("frontCanvas/" + panel).SetActive (false);
		Add<goldcounter> ("frontCanvas/menuPanel/status/gold", true);
		Add<config> ("frontCanvas/config", false);
		Add<config_bar> ("frontCanvas/config/configGroup/pnl/flick/touchBar", true).barKind = 0;
		Add<config_bar> ("frontCanvas/config/configGroup/pnl/BGM/bgmBar", true).barKind = 1;
		Add<config_bar> ("frontCanvas/config/configGroup/pnl/SE/seBar", true).barKind = 2;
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
		Add<loading> ("frontCanvas/maploadingPanel/icon", true);
		Engine.SceneObject ("frontCanvas/maploadingPanel").SetActive (false);

		// the game canvas: the HUD and the in-game panels
		GameObject hud = Engine.SceneObject ("gameCanvas/HUD");
		foreach (var text in new[] { "panel_score", "panel_gold", "bloodtx", "keynumber", "panel_hp", "panel_blood" })
			Add<Text> ("gameCanvas/HUD/" + text, true);
		foreach (var panel in new[] { "gameOverPanel", "clearPanel", "capturePanel", "pausePanel", "dyingView" })
			Engine.SceneObject ("gameCanvas/" + panel).SetActive (false);
		Add<bossHpBar> ("gameCanvas/bosshpBar", false);
		Add<magicIron> ("gameCanvas/magicIron", true);
		Add<magicFloat> ("gameCanvas/magicFloat", true);
		Add<magicInvisible> ("gameCanvas/magicInvisible", true);

		// main: the game's boot and town controller, with the objects GM.request and GM.MyData are
		GameObject main = Engine.SceneObject ("main");
		main.SetActive (false);
		GM gm = main.AddComponent<GM> ();
		gm.DEBUG_MODE = false;
		gm.VERSION_NUM = 1;
		main.AddComponent<wwwWrapper> ();
		main.AddComponent<savedata> ();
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
		player.AddComponent<playerController> ();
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
