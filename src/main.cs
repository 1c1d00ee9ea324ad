using UnityEngine;
using System.Collections;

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

	public void BottomBannerShow (bool sw) { }
	public void BottomBannerShow2 (bool sw) { }
	public void setRectPos (string path, float lx, float ly, float px, float py) { }
	public void setRectSize (string path, float lx, float ly, float px, float py) { }
	public void setStatus () { }
	public void showStatus () { }
	public void setOrien (bool sw) { }
	public void setNextInterstitial () { }
	public void showReward (string place) { }
	public void startDungeonOK () { }
	public void startSuperDimension (int floor, int group) { }
	public void makeTutrialDungeon () { }
	public void bossFloorStart (int bossFloor) { }
	public void enterDungeon (int id) { }
	public void enterBoosFloor (int id) { }
	public void enterGenerateDungeon (int dungeonID, int genID, int dropRule, int initTime, int erank, string name, string description, int op4, int op9) { }
}
