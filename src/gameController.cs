/*
 * Runs one play session of a grid dungeon. It builds hand-made or generated floors by adding a
 * fresh dungeonController component to this object, drains a blood timer each frame, keeps the
 * HUD, items, score, gold and experience in step, and dispatches map events by action code. Run
 * state lives here, and lasting state lives in GM.MyData. startGenarateDungeon or startDungeon
 * prepares a floor and startGame begins play. Event handlers change dungeonFlag values, then
 * checkActiveEvents re-reads them to move doors and floors. Game over, clear and quit paths call
 * resetGame, destroy the dungeon component and hand back to the main object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Analytics;
using System.IO;
using MsgPack;
using Crypt;


//ゲームコントローラー
public class gameController : MonoBehaviour
{

    /// <summary>
    /// Play mode number that many branches test. It is -1 from Start until a run begins and 1 for
    /// generated floors. startDungeon maps group IDs -2, -3, -4 and -99 to 0, 4, 5 and 3, and any
    /// other group ID to 2.
    /// </summary>
    public int dungeonStates;
    public GameObject dialoguePanel;
    public GameObject gameCanvas;
    public GameObject damagePanel;
    public GameObject gameOverPanel;
    public GameObject questBoard;
    public GameObject screenFront;

    public GameObject itemPanel_arrowTx;
    public GameObject itemPanel_bomTx;
    public GameObject itemPanel_potionTx;
    public GameObject itemPanel_potionBloodTx;
    public GameObject itemPanel_box;
    public GameObject bosshpBar;
    /// <summary>
    /// Magic effect views that clearEffect and startDungeon reset. magicFloat.nowOn is also read by
    /// the floor switch and pitfall events, which do nothing while it is on.
    /// </summary>
    public magicIron magicIron;
    public magicInvisible magicInvisible;
    public magicFloat magicFloat;

    public GameObject itemPanel_arrowTxTX;
    public GameObject itemPanel_bomTxTX;
    public GameObject itemPanel_potionTxTX;
    public GameObject itemPanel_potionBloodTxTX;
    public GameObject itemPanel_boxTX;
    public GameObject itemPanel_potalStone;
    public GameObject itemPanel_kinshi;
    public GameObject itemPanel;

    public GameObject clearPanel;

    public GameObject capturePanel;
    public GameObject dyingView;
    public blackScreen blackScreen;
    public GameObject flash;

    public GameObject viewButton;

    public GameObject clearTombPanel;
    public GameObject tipsPanel;

    public GameObject HUD;
    public GameObject treasureBoard;
    public GameObject pausePanel;
    public GameObject shortMessagePanel;

    public GameObject loadingPanel;
    public GameObject damageW;
    public GameObject damageN;
    public GameObject treasureCoinNum;
    public GameObject comboTextObj;

    public GameObject cameraCanvas;

    public GameObject UI3DCanvas;

    //フロアテキスト
    public GameObject floorTx;

    /// <summary>
    /// Set true when startDungeon begins building a map and when a rewarded revive is accepted in
    /// gameOverAward.
    /// </summary>
    public bool stopMonster;
    public Image expCircle;

    /// <summary>
    /// Intensity that lightInitialize puts back on the main light at each floor start. changeLight,
    /// darkLight and normalLight can override it afterwards.
    /// </summary>
    public float mainDirectionalLightValue = 0.85f;
    public Light mainDirectionalLight;
    /// <summary>
    /// Looked up once in Start. shakeCamera tweens this object, and viewDialogue stops those tweens
    /// so an open dialog does not shake.
    /// </summary>
    private GameObject cameraTargetObj;


    #region　アイテム
    public GameObject itemArrow;
    private GameObject itemBomball;
    private GameObject bloodChip;
    private GameObject goldChip;
    public GameObject itemShell;
    private GameObject itemGetText;
    #endregion

    /// <summary>
    /// Grid cells, as x + y * map.xsize, that already hold a placed bomb. itemBomClick refuses a
    /// second bomb on a listed cell, and bomXYclear removes one entry when a bomb is gone.
    /// </summary>
    public List<int> bomXY = new List<int>();

    //ダンジョン管理スクリプト
    [HideInInspector]public dungeonController newdungeon;
    /// <summary>
    /// The scene object named main. endGameAndToTown sends it backFromGame, and mainConttoller is
    /// its main component, used for menus, dialogs and ads.
    /// </summary>
    GameObject main;
    public main mainConttoller;
    GameObject timeleft;
    Animator timeleftAnimator;
    /// <summary>
    /// The dungeon list entry last passed to startDungeon. The super dimension end event reads its
    /// id to record a clear.
    /// </summary>
    dungeonList dungeonData;
    [HideInInspector]public Text panel_score;
    [HideInInspector]public Text panel_gold;
    Text bloodtext;
    Text keyNumber;
    GameObject panel_blood;
    GameObject panel_hp;

    //プレイヤー管理スクリプト
    [HideInInspector]public playerController playerScript;
    [HideInInspector]public GameObject player;

    //画面管理スクリプト
    bool bloodSCSW = false;
    /// <summary>
    /// bloodScreenCanvas is the red HUD overlay whose alpha setBloodScreen tweens. The bloodSCSW
    /// flag above records whether it is shown, so a tween only starts when that state changes.
    /// </summary>
    CanvasGroup bloodScreenCanvas;
    GameObject expPanel;
    public bool dropMessage = false;
    bool clearSD = false;

    /// <summary>
    /// Set to 2 at each generated run start. Each revive offer doubles it, and the random offer
    /// fires with chance 1 in (value + 1), so 1/3 at first, then 1/5, then 1/9.
    /// </summary>
    int AdRessurectCount;
    bool nowheroTomb;
    public bool nowStartDungeon = false;

    //音関連
    public AudioClip[] BGM;
    public AudioClip[] SE;

    public AudioSource audioSource;
    public AudioSource audioSourceBGM;

    /// <summary>
    /// pauseScreenShot asks Update to load a screenshot thumbnail once the game is paused.
    /// tempCountPause counts paused frames after the file appears.
    /// </summary>
    bool pauseScreenShot;
    int tempCountPause;

    //コルーチン
    public bool awardRetry = false;
    int nowDungeonGroupID;
    public int coroutinesCount;

    //会話関連
    public bool dialogueON;
    [HideInInspector]
    public bool panelActive;
    [HideInInspector] public bool nowPlaying;

    float timescale;
    [HideInInspector]public bool pause;
    /// <summary>
    /// Seven combo words chosen by combo length. Start fills comboColor for these seven indices
    /// with a gradient.
    /// </summary>
    string[] comboText = { "COMBO!","WOW!!","GREAT!","EXCELLENT!","WONDERFUL!","MARVELOUS!","AMAZING!" };
    Color[] comboColor = new Color[8];

    /// <summary>
    /// Game endings counted toward an interstitial ad. superSonicInterstitial tries to show one
    /// when the count reaches AdmobAdNext, then sets the count back to zero.
    /// </summary>
    public int AdmobAdCount = 0;
    public int AdmobAdNext = 3;
    string screenShotPath;
    bool captureScreenShot = false;
    bool openingFirstTime = true;

    /// <summary>
    /// The experience bar tween now running. drawExpBar cancels it before starting a new one so two
    /// fills never fight over expCircle.
    /// </summary>
    LTDescr levelTweenID;
    /// <summary>
    /// The event whose dialog is open. okButton, cancelButton and endDialogue read its option array
    /// after the player answers.
    /// </summary>
    eventAction nowProsessingEvent;
    /// <summary>
    /// Timer that slides the short message panel away. It is stopped whenever a newer message
    /// replaces the shown one or the panel is dismissed.
    /// </summary>
    Coroutine coroutine;
    /// <summary>
    /// pid of the short message last shown. A repeat of the same pid is ignored until
    /// endShortMessageAnime sets this back to -1.
    /// </summary>
    int latShortMessageID;
    bool nowViewShortMessage;
    float plAngle;

    /// <summary>
    /// comboCount counts monster kills in a chain. Update resets both fields once 1.5 seconds pass
    /// with no further kill.
    /// </summary>
    int comboCount = 0;
    float comboTimer;

    //ダンジョンデータ
    public bool nowGenarateDungeon;
    public int floorLevel;
    public int dungeonID;
    public int genID;
    public int genGoal;
    public int key;

    //プレイヤー関連
    public int score;
    public jobLibrary playerStatus;
    public int attackPoint;
    public int deffencePoint;
    public int criticalPoint;
    public List<item> getItem = new List<item>();
    public List<monsterLibrary> monsterLibraryData = new List<monsterLibrary>();
    public float exp;
    public int level;
    public float dungeonTime;
    public float dungeonTimeMax;
    int nextFloorText;
    public int equip_hp;
    public int equip_critical;
    public int equip_attack;
    public int equip_deffence;
    public int dropRule;
    /// <summary>
    /// Rank value of a generated run. startGenarateDungeon stores its integer argument divided by
    /// 10, so 15 becomes 1.5, and startDungeon sets it to 1.
    /// </summary>
    public float erank = 0;
    /// <summary>
    /// Base max HP before level and equipment bonuses. statusCorrection builds maxhp from it.
    /// </summary>
    public int hpOriginal;
    /// <summary>
    /// nowPotalStone is true while the 5 second portal stone countdown runs in Update.
    /// potalStoneTime is the seconds elapsed in that countdown.
    /// </summary>
    public bool nowPotalStone;
    public float potalStoneTime;

    /// <summary>
    /// Gold earned in this run only, shown in brackets next to the saved total. Game over drops
    /// half of it.
    /// </summary>
    public int tempGold;
    /// <summary>
    /// 1-based event index to play at the next startGame in state 0. gameClearGenerate sets it on
    /// floor milestones.
    /// </summary>
    public int newMassege = 0;
    public int newShopItemOK = 0;
    /// <summary>
    /// One flag per item kind 10 to 19 owned in GM.MyData. It is refreshed at each generated run
    /// start and resume.
    /// </summary>
    public bool[] magicBook = new bool[10];
    /// <summary>
    /// True only when a generated run starts at floor 0. It is saved with the resume snapshot and
    /// sent with results.
    /// </summary>
    public bool floorRecored;

    public string superDimensionName;
    /// <summary>
    /// True while a super dimension floor is being entered or played. It disables the item box and
    /// shows the ban mark on the item panel.
    /// </summary>
    public bool nowSuperDimension;
    /// <summary>
    /// True when a super dimension is entered directly (group -99) rather than from a generated
    /// floor. Its exits then quit the run.
    /// </summary>
    public bool nowDirectSD;

    /// <summary>
    /// Gold plus six consumable counts saved by storeItems and written back by restoreItems. Index
    /// 0 is gold and indices 1 to 6 follow the item order of storeItems.
    /// </summary>
    public int[] SDbackup = new int[10];

    /// <summary>
    /// Option index of the follow-up event after a two-button dialog: 2 after OK and 4 after
    /// cancel.
    /// </summary>
    int nextEventID;

    /// <summary>
    /// Set to 0 at starts and reduced by one per generated floor while above zero. It is kept in
    /// the resume snapshot.
    /// </summary>
    public int wantedPerson = 0;
    /// <summary>
    /// Set when the player gives up from the pause menu. gameOverView then skips the revive offer
    /// and goes straight to the final panel.
    /// </summary>
    bool selfRetire;
    /// <summary>
    /// Pending experience, gold and blood collected during pickup animations. Each is folded into
    /// the real value when its animation timer ends.
    /// </summary>
    int addExpTemp;
    int addGoldTemp;
    int addBloodTemp;
    private bool nowTryingDownFloor;
    public int lastHPbeforeSD;
    /// <summary>
    /// Boss HP carried from a resume snapshot. It is -1 on floors without a boss.
    /// </summary>
    public int bossTempHp;
    public bool nowShowInterstitial;
    public int nowPlayBGM;

    /// <summary>
    /// Item button colours: index 0 is dim for an empty slot, 1 is full white, and 2 is green for a
    /// count at its cap.
    /// </summary>
    private Color[] itemBorderColor = { new Color(1f, 1f, 1f, 0.5f), new Color(1f, 1f, 1f, 1f), new Color(0.2f, 1f, 0.1f, 1f) };

    /// <summary>
    /// Ring of 101 handles for coroutines that must stop when a floor ends. coroutinesCounter picks
    /// the next slot, and older handles are overwritten once it wraps.
    /// </summary>
    public Coroutine[] coroutines = new Coroutine[101];
    CanvasGroup canvasGroup;
    
    /// <summary>
    /// Half of tempGold at game over. Quitting from the game over panel stores it as gold that can
    /// be recovered later.
    /// </summary>
    int dropedGold;

    /// <summary>
    /// Set when the player declines the revive offer. The next interstitial check then ends the
    /// game without counting or showing an ad.
    /// </summary>
    bool awardCancel = false;
	/// <summary>
	/// Gold price of retrying the floor, (floor number) * 50. gameOverLast sets it.
	/// </summary>
	int retryGold = 0;
	/// <summary>
	/// Cell index stored by ShowAdsMonster, where coins from the rewarded video are placed later.
	/// </summary>
	int admonXY;
	public int admonAward;
	/// <summary>
	/// Blocks lever events for 0.5 seconds after a lever moves, so one touch cannot flip it twice.
	/// </summary>
	bool leverMoving = false;
	/// <summary>
	/// Blood time a generated run started with. restartFloor refills the timer to it.
	/// </summary>
	int initTime;
	float gametimeFromStart;
	float rnsize;
	
	bool lastFloor;

	/// <summary>
	/// Main light intensity at the moment changeLight was last called.
	/// </summary>
	private float inten1 = 0.85f;
	private float inten2 = 3f;

    void Awake() { }
    // Use this for initialization
    void Start()
    {
        // Start fixes the screenshot path, resets the ad counter, loads the effect and UI prefabs
        // from Resources and finds the HUD parts later code uses. The combo colours run from (1,
        // 0.41, 0.57) at index 0 to about (0.946, 0.916, 0.081) at index 6, since ratio is i / 7.
        screenShotPath = Application.persistentDataPath + "/ScreenShot.png";
        dungeonStates = -1;
        AdmobAdCount = 0;
        AdmobAdNext = 3;
        AdmobRequestInterstitial();

        openingFirstTime = true;
        nowPlaying = false;
        main = GameObject.Find("main");
        mainConttoller = main.GetComponent<main>();
        itemArrow = (GameObject)Resources.Load("effects/arrow");
        itemBomball = (GameObject)Resources.Load("effects/bomball");
        itemShell = (GameObject)Resources.Load("effects/shell");

        bloodChip = (GameObject)Resources.Load("effects2D/bloodChip");
        goldChip = (GameObject)Resources.Load("effects2D/goldChip");
        itemGetText = (GameObject)Resources.Load("UIparts/itemGetText");
        floorTx = (GameObject)Resources.Load("UIparts/floorText");

        for (int i = 0; i < comboText.Length; i++) {
            float ratio = (float)i / comboText.Length;
            comboColor[i] = new Color(1 - 0.063f * ratio, 0.41f + 0.59f * ratio, 0.57f - 0.57f * ratio);
        }
        
        // Looked up once here. Every later floor change and dialog calls show or hide on this
        // black fade screen.
        blackScreen = mainConttoller.frontCanvas.transform.FindChild("blackScreen").gameObject.GetComponent<blackScreen>();
        bloodScreenCanvas = HUD.transform.FindChild("bloodscreen").gameObject.GetComponent<CanvasGroup>();
        timeleft = HUD.transform.FindChild("timeleft").gameObject;
        timeleftAnimator = timeleft.GetComponent<Animator>();
        UI3DCanvas = GameObject.Find("UI3DCanvas");
        audioSource = gameObject.GetComponent<AudioSource>();
        viewButton.SetActive(false);
		expCircle = HUD.transform.FindChild("bloodBar/exp").GetComponent<Image>();
        cameraTargetObj = GameObject.Find("cameraTarget");
    }
   public void showInterstitial()
    {
        // The only entry to the ad check after a run ends. Every path through it finishes with
        // endGameAndToTown.
        superSonicInterstitial();
    }
    public void testInter()
    {
        // Shows an interstitial at once when the ad agent is ready and the main controller allows
        // it. Otherwise it asks the main controller to schedule the next one. It never ends the
        // game.
        Debug.Log("SiperSonic checkInterstitial: " + Supersonic.Agent.isInterstitialReady());
        if (Supersonic.Agent.isInterstitialReady() && mainConttoller.interstitialOK)
        {
            Supersonic.Agent.showInterstitial("Game_Over");
        }
        else
        {
            mainConttoller.setNextInterstitial();
        }
    }

    public void superSonicInterstitial()
    {
        Debug.Log("SiperSonic checkInterstitial: " + Supersonic.Agent.isInterstitialReady() + " , " + mainConttoller.interstitialOK);
        // Debug builds add 10, so every game end reaches the threshold of 3. Release builds count
        // one per game end.
        if (GM.DEBUG)
        {
            AdmobAdCount += 10;
        }
        else
        {
            AdmobAdCount++;
        }
        Debug.Log("awardCancel " + awardCancel);
        // A declined revive skips the ad check entirely. Otherwise the ad is tried only when the
        // counter reaches AdmobAdNext, and the counter restarts at 0 whether or not an ad was
        // ready.
        if (!awardCancel)
        {
            if (AdmobAdCount >= AdmobAdNext)
            {
                AdmobAdCount = 0;
                if (Supersonic.Agent.isInterstitialReady() && mainConttoller.interstitialOK)
                {
                    Debug.Log("showInterstitial ");
                    // Music is stopped before the ad so that it does not play under it. The game
                    // then returns to the main object straight after the show call.
                    stopBGM();
                    Debug.Log("showInterstitial2 ");
                    Supersonic.Agent.showInterstitial("Game_Over");
                    endGameAndToTown();
                }
                else
                {
                    Debug.Log("nextInterstitial ");

                    mainConttoller.setNextInterstitial();
                    endGameAndToTown();
                }
            }
            else
            {
                endGameAndToTown();
            }
        }
        else
        {

            endGameAndToTown();
        }

    }
    public void endGameAndToTown()
    {

        Debug.Log("endGameAndGotoTown");
        // Forces a garbage collection before returning, then tells the main object by message to
        // take over from the dungeon.
        System.GC.Collect();
        main.SendMessage("backFromGame");
    }

    public void AdmobShowInterstitial()
    {
        
    }

    public void AdmobAdClosed(object sender, System.EventArgs args)
    {
    }

    public void AdmobRequestInterstitial()
    {
    }
    
    public void setAchievement(string id, int n)
    {
    }

	public void playSE(int id)
	{
		// One-shot playback, so several effects can overlap on the single audio source. id indexes
		// the SE array filled in the inspector.
		audioSource.PlayOneShot(SE[id]);
	}
	
	public void playBGM(int id, bool loop)
	{
		// Records the track so genarateDungeon can skip restarting music that is already playing.
		// If an interstitial is up, the new track is paused at once.
		nowPlayBGM = id;
		audioSourceBGM.clip = BGM[id];
		audioSourceBGM.loop = loop;
		audioSourceBGM.Play();
        if (nowShowInterstitial)
        {
            pauseBGM(true);
        }

    }

    public void stopBGM()
    {
		// -1 marks no track, so the next playBGM call never matches the current one.
		nowPlayBGM = -1;
        audioSourceBGM.Stop();
    }

	
	public void pauseBGM(bool sw)
	{
        if (sw)
        {
            // true pauses the music and false resumes it with Play, which continues a paused clip.
            audioSourceBGM.Pause();
        }
        else
        {
            audioSourceBGM.Play();
        }
        
	}
	
	public void fadeOutBGM(float fadeTime)
	{
		// Tweens the music volume from the configured level down to 0. fadeOutEnd then stops the
		// track and puts the volume back, so the next playBGM starts at normal loudness.
		LeanTween.value(gameObject, GM.bgmVolume, 0f, fadeTime).setOnUpdate( (float val)=>{
			audioSourceBGM.volume = val;
		}).setOnComplete(fadeOutEnd);
	}
	
	void fadeOutEnd()
	{
		stopBGM();
		audioSourceBGM.volume = GM.bgmVolume;
	}
	
	public void fadeInBGM()
	{

	}
	
    public void ShowAds()
    {
    }

    public void ShowAdsMonster(int xy)
    {
        // The cell is kept for endAdmonAward. When GM.admon is off, it builds a two-button dialog
        // event. Option 0 is 0 so no flag is written, and option 5 is 101, which is at least 99,
        // so endDialogue runs no follow-up event.
        admonXY = xy;
        if (!GM.admon)
        {
			eventAction ea = new eventAction();
			ea.addOtion(0);
			ea.addOtion(0);
			ea.addOtion(0);
			ea.addOtion(0);
			ea.addOtion(0);
			ea.addOtion(101);
			ea.addMessage(GM.message[25]);
			ea.addMessage(string.Empty);
			ea.addMessage(string.Empty);
			viewDialogue(ea, 1);
        }
        else
        {
            // With ads enabled, it waits half a second and then shows the rewarded video only if
            // one is available.
            StartCoroutine(adViewStartSuperSonic());
        }
    }

    IEnumerator adViewStartSuperSonic()
    {
        yield return new WaitForSeconds(0.5f);
        if (Supersonic.Agent.isRewardedVideoAvailable())
        {
            mainConttoller.showReward("admon");
        }
    }

    public void endAdmonAward()
    {
        // Resumes play after the reward video. Only a non-zero reward drops coins.
        pauseGame(false);
        if (admonAward != 0)
        {
            StartCoroutine(adViewCoins(admonAward, admonXY));
        }
    }

    IEnumerator adViewCoins(int getCoins, int xy)
    {
            yield return new WaitForSeconds(0.7f);
			// After 0.7 seconds, adds a table event with action 999 on the stored cell.
			// actionEvent handles that code by removing the object and paying the coins through
			// getGold.
			newdungeon.addEventTable(999, xy, getCoins);
    }
    
	#region　動画広告
    public void UnityAdsVideoCompleted(string rewardItemKey, bool skipped)
    {
			Application.Quit();
    }
	#endregion

    public void loadMydata()
    {
    }

    public void superDimension()
    {
        // Stops input, plays the portal animation and, after one second, tears this floor down and
        // asks the main controller to start a super dimension.
        nowPlaying = false;
        playSE(47);
        playerScript.portalStoneAnime();
        StartCoroutine("superDimensionDone");
    }
    IEnumerator superDimensionDone()
    {
        yield return new WaitForSeconds(1f);
		// resetGame must run before Destroy, because it calls destroyAll on the dungeon component
		// that is about to go.
		resetGame();
        Destroy(newdungeon);
        mainConttoller.startSuperDimension(20,-1);
    }
    public void returnSuperDimension()
    {
        // Leaves a super dimension with the same one-second portal animation used to enter it.
        nowPlaying = false;
        playSE(47);
        playerScript.portalStoneAnime();
        StartCoroutine("returnSuperDimensionEnd");
    }
    IEnumerator returnSuperDimensionEnd()
    {
        yield return new WaitForSeconds(1f);
        // A directly entered super dimension or state 5 ends the whole run through quitClick.
        // Otherwise the player gets 5000 points before scaling and the next generated floor is
        // built.
        if (nowDirectSD || dungeonStates == 5)
        {
            quitClick();
        }
 else
        {
            addScore(5000);
            nowPlaying = false;
            nextFloorGenarateDungeon();
        }
    }
    public void startTutrial()
    {
        // Same portal sequence as superDimension, but it hands over to the main controller's
        // tutorial dungeon instead.
        nowPlaying = false;
        playSE(47);
        playerScript.portalStoneAnime();
        StartCoroutine("tutorialAnimeDone");
    }
    IEnumerator tutorialAnimeDone()
    {
        yield return new WaitForSeconds(1f);
        resetGame();
        Destroy(newdungeon);
        mainConttoller.makeTutrialDungeon();
    }
    public void nextFloorGenarateDungeon()
    {
        // Goes one floor down. Kill counts are merged into the save while the old dungeon
        // component still holds them, and floorLevel then rises by one. restartFloor lowers
        // floorLevel first, so in that case the same floor is rebuilt.
        normalLight();
        checkDefeatMonster();
        floorLevel++;
		if (wantedPerson > 0)
		{
			wantedPerson--;
		}
        screenShotFiledelete();
        gameCanvas.SetActive(false);
        setItemsText();
        // Reports floor progress with kind 0 before the old floor is torn down.
        sendAnalytics(0);
        
        resetGame();
        Destroy(newdungeon);
        // All tweens are cancelled and unused assets unloaded between floors, so callbacks from
        // the old floor cannot touch the new one.
        LeanTween.cancelAll(false);
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        checkAndGenerateDungeon();
    }
    
    public void clearEffect()
    {
        // Clears the poison display and the three magic effects, for use when a run starts or a
        // floor restarts.
        HUD.transform.FindChild("poison").GetComponent<poisonView>().Init();
        magicIron.Init();
        magicInvisible.Init();
        magicFloat.Init();
    }
    public int getGoal()
    {
        // Returns the floor goal of a generated run. Each later flag overrides the earlier ones,
        // so the result is the last set flag in the order 3, 4, 5, 6, 12, 13, 7. With flags 3 and
        // 5 set the goal is 30, and flag 7 gives 999999. gameClearGenerate sets these flags when
        // floors 5, 10, 30, 50, 70, 90 and 100 are first cleared.
        int goal = 5;
        if (GM.MyData.getConfig(3)==1) {goal = 10;}
        if (GM.MyData.getConfig(4)==1) {goal = 30;}
        if (GM.MyData.getConfig(5)==1) {goal = 50;}
        if (GM.MyData.getConfig(6)==1) {goal = 70;}
        if (GM.MyData.getConfig(12)==1) {goal = 90;}
        if (GM.MyData.getConfig(13)==1) {goal = 100;}
        if (GM.MyData.getConfig(7)==1) {goal = 999999;}
        return goal;
    }

    public void startGenarateDungeon(int did, int id,int dropRule, int initTime,int erank, int startLevel, int startFloor)
	{
        // Saves first, then resets every per-run value. dropRule, the rank and the goal are fixed
        // for the whole run, and state 1 marks a generated dungeon.
        GM.MyData.save();

        dropMessage = false;
        normalLight();
        bosshpBar.SetActive(false);
		mainConttoller.menuPanel.SetActive(false);
        nowDirectSD = false;
		GM.MyData.genDungeonTimes++;
		wantedPerson = 0;
        dungeonStates = 1;
        potalStoneCancel();
        this.dropRule = dropRule;
        dungeonID = did;
        genID = id;
		genGoal = getGoal();
        this.erank = erank / 10f;
		Debug.Log("---------------------------   " + this.erank);

		clearEffect();
        exp = 0;
        tempGold = 0;
        nowPotalStone = false;
        AdRessurectCount = 2;
        score = 0;
		newMassege = 0;
		newShopItemOK = 0;
        key = 0;

		// Items and gold lost on an earlier death can only be recovered in the same dungeon.
		// Entering a different one discards them.
		if (GM.MyData.lostDungeonID != dungeonID)
		{
			GM.MyData.lostItems.Clear();
			GM.MyData.lstFloor = 0;
			GM.MyData.lostGolds = 0;
		}

		addExpTemp = 0;
        addGoldTemp = 0;
		addBloodTemp = 0;

		if (getItem == null)
		{
			getItem = new List<item>();
		}
		else
		{
			getItem.Clear();
		}

        playerStatus = new jobLibrary();
        // The blood cap is the base maximum plus the permanent extension plus any drink bonus. The
        // run starts at initTime, which can be below the cap.
        dungeonTimeMax = GM.MAXBLOODTIME + GM.MyData.extendBlood + GM.MyData.drinkingParam[0];
        dungeonTime = initTime;
        this.initTime = initTime;
        // hpOriginal takes the hp drink bonus before statusCorrection adds level and equipment, so
        // playerStatus must be new here first.
        hpOriginal = playerStatus.maxhp + GM.MyData.drinkingParam[2];

        level = startLevel;
        floorLevel = startFloor;
        if (floorLevel != 0)
        {
            floorRecored = false;
        }
        else
        {
            floorRecored = true;
        }
        // genID 999 gives an effectively endless timer and level 9999.
        if (genID == 999){
			dungeonTimeMax = dungeonTime = 999999;
			level = 9999;
		}
        HUD.transform.FindChild("backpacknum").GetComponent<Text>().text = "0";
        // floorLevel is 0-based, so floor 0 is labelled B1.
        HUD.transform.FindChild("floor").GetComponent<Text>().text = "B" + (floorLevel + 1);
        HUD.transform.FindChild("bloodBar/level").GetComponent<Text>().text = level.ToString();
        statusCorrection();
        initExpBar();

        for (int i = 0; i < 10; i++)
        {
            magicBook[i] = GM.MyData.checkItemKind(10 + i);
        }

        // Boss floors hand off to the main controller, and any other floor is generated here.
        checkAndGenerateDungeon();
    }

    void checkAndGenerateDungeon()
    {
        // bossListID returns -1 when no boss entry matches the floor.
        int bossFoor = bossListID();
        if (bossFoor != -1){
            mainConttoller.bossFloorStart(bossFoor);
        }else{
			// -1 means no boss HP is carried over, which saveTempData also writes for states other
			// than 4.
			bossTempHp = -1;
            dungeonStates = 1;
            genarateDungeon();
        }
    }

    public int bossListID()
    {
        // GM.bossFloor holds 1-based floor numbers, hence floorLevel + 1. When several entries
        // match, the last index wins, and -1 means a normal floor.
        int bossID = -1;
        for (int i = 0; i < GM.bossFloor.Length; i++)
        {
            if (GM.bossFloor[i] == floorLevel + 1)
            {
                bossID = i;
            }
        }
        return bossID;
    }

    public void genarateDungeon() {
		// Music by depth: floors 0 to 25 use track 3, 26 to 50 track 4, 51 to 75 track 5 and 76 on
		// track 6. So floorLevel 60 plays track 5, and the track restarts only when it changes.
		int bgmID = 3;
		if (floorLevel > 25)
		{
			bgmID = 4;
		}
		if (floorLevel > 50)
		{
			bgmID = 5;
		}
		if (floorLevel > 75)
		{
			bgmID = 6;
		}
		if (nowPlayBGM != bgmID)
		{
			playBGM(bgmID, true);
		}
        
        blackScreen.show(0.5f);
		// If a reference to the previous dungeon component is still held, its map building is
		// unblocked before the new one is added.
		if (newdungeon != null)
		{
			newdungeon.makeMapStop = false;
		}
        GameObject ft = Instantiate(floorTx, new Vector3(0, 0.1f, 0f), Quaternion.identity) as GameObject;
        ft.transform.SetParent(screenFront.transform);

        ft.GetComponent<floorTX>().setPosition(floorLevel + 1);


        nowSuperDimension = false;
        superDimensionName = string.Empty;


		potalStoneCancel();
        // -999 is never one of the special group IDs that startDungeon handles.
        nowDungeonGroupID = -999;
        nowGenarateDungeon = true;
        gameCanvas.SetActive(true);
        nowStartDungeon = false;
        showLoading();
        player = GameObject.Find("playerController");
        playerScript = player.GetComponent<playerController>();
        playerScript.viewModeChange();

        // Camera target and player return to fixed start positions before the new controller
        // builds the floor.
        GameObject.Find("cameraTarget").transform.position = new Vector3(-0.4970485f, 0, 0.99409f);
        player.transform.position = new Vector3(0, 0, 0);
        lightInitialize();
        panelActive = false;
        nowPlaying = false;
        // Each floor gets a fresh dungeonController on this object. initializeGenarate builds the
        // map, and startGame has to run afterwards to start play.
        newdungeon = gameObject.AddComponent<dungeonController>();

        newdungeon.initializeGenarate();

    }

    public void statusCorrection()
    {
        //装備中アイテムによるステータス修正
        equip_hp = 0;
        // Totals the bonuses of every equipped item (equip above 0) in the saved item list.
        equip_critical = 0;
        equip_attack = 0;
        equip_deffence = 0;
        for (int i = 0; i < GM.MyData.items.Count; i++)
        {
            if (GM.MyData.items[i].equip > 0)
            {
                equip_hp += GM.MyData.items[i].getHp();
                equip_critical += GM.MyData.items[i].getCritical();
                equip_attack += GM.MyData.items[i].getAttack();
                equip_deffence += GM.MyData.items[i].getDeffence();
            }
        }

        // State 5 ignores equipment and uses a fixed attack bonus of 20.
        if (dungeonStates == 5)
        {
            equip_hp = 0;
            equip_critical = 0;
            equip_attack = 20;
            equip_deffence = 0;
        }

        // Also refills HP. With hpOriginal 100, level 10 and equip_hp 15, hp and maxhp both become
        // 135, which is why restartDungeon saves hp around this call.
        playerStatus.hp = playerStatus.maxhp = hpOriginal + level * 2 + equip_hp;
        Debug.Log(playerStatus.maxhp);
        // Level 10 adds (int)11.0 attack, defence becomes 100 - 5 = 95, and equip_critical 25
        // gives critical 1 + 2 = 3 through integer division.
        attackPoint = playerStatus.attack + (int)(level * 1.1f) + equip_attack;
        deffencePoint = 100 - (int)(level * 0.5f);
        criticalPoint = 1 + equip_critical / 10;
    }

    //ダンジョン開始時　生成ダンジョン以外
    public void startDungeon(dungeonList dl, int nowDungeonGroupID)
    {
        // Entry for hand-made maps. It turns the group ID into dungeonStates, title text, music
        // and player status, then calls the one-argument overload, which builds the map.
        Debug.Log("START DUNGEON " + nowDungeonGroupID);
        dropMessage = false;
        magicIron.Init();
        magicInvisible.Init();
        magicFloat.Init();
        erank = 1;
        blackScreen.show(0.5f);
        selfRetire = false;
        pause = true;
        GameObject ft = Instantiate(floorTx, new Vector3(0, 0.1f, 0f), Quaternion.identity) as GameObject;
        ft.transform.SetParent(screenFront.transform);

        wantedPerson = 0;
        switch (nowDungeonGroupID)
        {
            case -2:
                clearEffect();
                //開拓

                dungeonStates = 0;
                // Group -2 gives state 0 (nowStartDungeon) with fresh status, day or night music
                // from isNight and a restocked item shop.
                nowStartDungeon = true;
                playerStatus = new jobLibrary();
                if (isNight())
                {
                    playBGM(2, true);
                }
                else
                {
                    playBGM(1, true);
                }

                mainConttoller.frontCanvas.transform.FindChild("itemShop").GetComponent<itemShop>().makeItems();
                ft.GetComponent<floorTX>().setPosition(GM.message[211], string.Empty);
                break;
            case -3:
                //スーパーディマンジョン
                ft.GetComponent<floorTX>().setPosition(superDimensionName, GM.message[225]);
                // Group -3 gives state 4, with any portal stone countdown cancelled.
                fadeOutBGM(0.15f);
                potalStoneCancel();
                nowStartDungeon = false;
                nowSuperDimension = false;
                dungeonStates = 4;
                break;
            case -4:
                //ダンジョンコール
                GM.MyData.save();
                // Group -4 gives state 5 after a save, with fresh status and the boss bar hidden.
                playerStatus = new jobLibrary();
                ft.GetComponent<floorTX>().setPosition(GM.message[245], string.Empty);
                fadeOutBGM(0.15f);
                potalStoneCancel();
                nowStartDungeon = false;
                nowSuperDimension = false;
                dungeonStates = 5;
                bosshpBar.SetActive(false);
                break;
            default:
                bosshpBar.SetActive(false);
                ft.GetComponent<floorTX>().setPosition(superDimensionName, GM.message[145]);
                fadeOutBGM(1.5f);
                potalStoneCancel();
                nowStartDungeon = false;
                nowSuperDimension = true;
                // -99 enters a super dimension directly (state 3) with a save and fresh status.
                // Other IDs are state 2, a super dimension reached from a generated run, whose
                // stats carry over.
                if (nowDungeonGroupID == -99)
                {
					GM.MyData.save();
					dungeonStates = 3;
					nowDirectSD = true;
                    playerStatus = new jobLibrary();
                }
                else
                {
                    dungeonStates = 2;
                    nowDirectSD = false;
                }

                break;
        }
        //データを格納
        this.nowDungeonGroupID = nowDungeonGroupID;
        // The group ID is stored before the shared map setup runs.
        startDungeon(dl);
    }

    public void startDungeon(dungeonList dl) {
        //入り口情報生成のみダンジョンコントローラーを生成
        gameCanvas.SetActive(true);

        // Shared map setup for hand-made dungeons. It resets the bomb list, puts the player and
        // camera target back at the start and builds the map from the list entry.
        dropMessage = false;
        stopMonster = true;
        showLoading();
        bomXY = new List<int>();
        player = GameObject.Find("playerController");
        playerScript = player.GetComponent<playerController>();
        playerScript.viewModeChange();
        GameObject.Find("cameraTarget").transform.position = new Vector3(-0.4970485f, 0, 0.99409f);
        player.transform.position = new Vector3(0, 0, 0);
        lightInitialize();
        panelActive = false;
        nowPlaying = false;
        newdungeon = gameObject.AddComponent<dungeonController>();
        dungeonData = dl;
        newdungeon.initialize(dungeonData);

        //パラメーター初期化
        if (nowDirectSD || dungeonStates == 5)
        {
            // Direct super dimensions and state 5 start a fresh run: full timer, level 1, zero
            // stats, and a backup of gold and consumables through storeItems.
            dungeonTimeMax = dungeonTime = initTime = GM.MAXBLOODTIME + GM.MyData.extendBlood + GM.MyData.drinkingParam[0];

            addExpTemp = 0;
            newShopItemOK = 0;
            addGoldTemp = 0;
            addBloodTemp = 0;

            floorLevel = 0;
            exp = 0;
            level = 1;
            tempGold = 0;
            nowPotalStone = false;
            hpOriginal = playerStatus.maxhp;
            score = 0;
            key = 0;
            statusCorrection();
            HUD.transform.FindChild("backpacknum").GetComponent<Text>().text = "0";
            HUD.transform.FindChild("floor").GetComponent<Text>().text = string.Empty;
            HUD.transform.FindChild("bloodBar/level").GetComponent<Text>().text = level.ToString();
            initExpBar();
            storeItems();
        }

        if (dungeonStates == 5)
        {
            // State 5 uses a 300 second timer and empty consumables. The backup was taken just
            // above, before the counts were zeroed, so restoreItems can return them on quit.
            dungeonTimeMax = dungeonTime = 300;
			GM.MyData.itemArrow = 0;
            GM.MyData.itemBom = 0;
            GM.MyData.itemPotion = 0;
            GM.MyData.itemBloodPotion = 0;
            GM.MyData.itemBox = 0;
            GM.MyData.potalStone = 0;
            addExpTemp = 0;
        }
    }

    public void storeItems()
    {
        // Copies saved gold and the six consumable counts into SDbackup. restoreItems writes them
        // back in the same slot order.
        SDbackup[0] = GM.MyData.gold;
        SDbackup[1] = GM.MyData.itemArrow;
        SDbackup[2] = GM.MyData.itemBom;
        SDbackup[3] = GM.MyData.itemPotion;
        SDbackup[4] = GM.MyData.itemBloodPotion;
        SDbackup[5] = GM.MyData.itemBox;
        SDbackup[6] = GM.MyData.potalStone;
        Debug.Log("GOLD BACKUP" + SDbackup[0]);
    }

    public void restoreItems()
    {
        // In state 5 the saved gold stays as it is, and only the consumables are rolled back.
        if (dungeonStates != 5)
        {
            GM.MyData.gold = SDbackup[0];
        }
        GM.MyData.itemArrow = SDbackup[1];
        GM.MyData.itemBom = SDbackup[2];
        GM.MyData.itemPotion = SDbackup[3];
        GM.MyData.itemBloodPotion = SDbackup[4];
        GM.MyData.itemBox = SDbackup[5];
        GM.MyData.potalStone = SDbackup[6];
        Debug.Log("GOLD  " + SDbackup[0]);
    }

    public void makeObjectPool()
    {
        // Instantiates the blood, attacked-blood and item text prefabs at x = -1000, off the
        // visible area, and makes one empty number popup.
        Debug.Log("OBJECT POOL");
        GameObject blood = Instantiate(
            (GameObject)Resources.Load("effects/blood"),
            new Vector3(-1000, 0, 0), Quaternion.identity) as GameObject;
        blood = (GameObject)Resources.Load("effects/plane");
        blood = Instantiate(
            (GameObject)Resources.Load("effects/bloodAttacked"),
            new Vector3(-1000, 0, 0), Quaternion.identity) as GameObject;

        GameObject itext = Instantiate(itemGetText, new Vector3(-1000, 0.1f, 0), Quaternion.identity) as GameObject;
        makeNumber(transform, string.Empty, new Color(1f, 0.25f, 0f));



    }

    public bool isNight()
    {
        // Night only exists in state 0, on every third dungeonTimes value with remainder 2, such
        // as 2, 5 and 8. beforeReturnTown raises that counter at the end of each run.
        if (dungeonStates == 0)
        {
            if (GM.MyData.dungeonTimes % 3 == 2)
            {
                return true;
            }
        }
        return false;
    }

	void nightLighting()
	{
		// Applies darkLight at night and normalLight otherwise.
		if (isNight())
		{
			darkLight();
		}
		else
		{
			normalLight();
		}
	}

	public void startGame()
    {
		// Starts play on a floor the dungeon controller has built. It resets per-floor flags,
		// shows the HUD, applies pending rewards and queues start and timer events. It reads
		// newdungeon's tables, so a dungeon component must already exist.
		clearSD = false;
        // Mist is shown only in super dimensions (states 2 and 3).
        if (dungeonStates == 2 || dungeonStates == 3)
        {
            HUD.transform.FindChild("mist1").GetComponent<mist>().initialize();
            HUD.transform.FindChild("mist2").GetComponent<mist>().initialize();
        }
        else
        {
            HUD.transform.FindChild("mist1").GetComponent<mist>().hide();
            HUD.transform.FindChild("mist2").GetComponent<mist>().hide();
        }

        awardRetry = false;
        setRatio();
        GM.viewMode = false;
        lastFloor = false;
        gametimeFromStart = Time.time;
        
        nowTryingDownFloor = false;
        coroutinesCount = 0;
        levelTweenID = null;
        // Tells the main camera by message to reset itself for the new floor.
        GameObject.FindWithTag("MainCamera").SendMessage("initialize");
		
		blackScreen.hide(1f,0.2f);
		
        if (nowStartDungeon)
        {
            mainConttoller.showStatus();
        }

        gameCanvas.SetActive(true);

        hideLoading();
        nowViewShortMessage = false;
        dialogueON = false;

        pauseScreenShot = false;

        screenShotFiledelete();

        mainConttoller.frontCanvas.transform.FindChild("viewButton").gameObject.SetActive(true);
        viewButton.SetActive(true);


        gameCanvas.transform.FindChild("shortMessageMask").gameObject.active = true;

        // State 2 hides the floor number and states 1 and 4 show B and the 1-based floor. Other
        // states keep the text set earlier.
        if (dungeonStates == 2)
        {
            HUD.transform.FindChild("floor").GetComponent<Text>().text = "??";
        }
        else if (dungeonStates == 1 || dungeonStates == 4)
        {
            HUD.transform.FindChild("floor").GetComponent<Text>().text = "B" + (floorLevel + 1);
        }

		
        if (!nowStartDungeon)
        {
			leverMoving = false;
            bloodScreenCanvas.alpha = 0;
            bloodSCSW = false;
            // The HUD is activated before the GameObject.Find lookups, because Find only returns
            // active objects.
            HUD.SetActive(true);
            GameObject tx = GameObject.Find("panel_score");
            panel_score = tx.GetComponent<Text>();
            tx = GameObject.Find("panel_gold");
            panel_gold = tx.GetComponent<Text>();
            tx = GameObject.Find("bloodtx");
            bloodtext = tx.GetComponent<Text>();
            tx = GameObject.Find("panel_score");
            panel_score = tx.GetComponent<Text>();
            panel_hp = GameObject.Find("panel_hp");
            panel_blood = GameObject.Find("panel_blood");
            tx = GameObject.Find("keynumber");
            keyNumber = tx.GetComponent<Text>();

            bloodtext.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            panel_gold.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            goldAnimeEnd();
            bloodanimeend();

            Debug.Log("addExpTemp " + addExpTemp);

            // Pending amounts from a resume or the last floor are applied now. restartDungeon
            // moves all saved exp into addExpTemp, so the bar fills up again here.
            if (addExpTemp > 0)
            {
                drawExpBar();
            }
            if (addBloodTemp > 0)
            {
                setBlood();
            }
            if (addGoldTemp > 0)
            {
                setGold();
            }


            if (nowSuperDimension)
            {
                itemPanel_kinshi.SetActive(true);
            }
            else
            {
                itemPanel_kinshi.SetActive(false);
            }
            addScore(0);
            setStatus();
            setItemsText();
			comboCount = 0;
        // From here on, Update drains the timer. Flag-driven doors are evaluated once before the
        // start message is queued.
        nowPlaying = true;
        checkActiveEvents();
        StartCoroutine(LateStart(0.6f));
        // A dropped-item notice is shown once with the text of table event 53, index 52.
        if (dropMessage)
        {
            viewShortMessage(newdungeon.eventTableData[52].getEventNum());
            dropMessage = false;
        }
        }
        else
        {
            // State 0 branch: night lighting, no boss HP, the main menu shown and the dungeon HUD
            // hidden.
            nightLighting();
			bossTempHp = -1;
            playerScript.checkPosition();
            mainConttoller.startDungeonOK();
            mainConttoller.menuPanel.SetActive(true);
            HUD.SetActive(false);
            StartCoroutine(LateStart(0.6f));
            if (newMassege != 0)
            {
				// newMassege is 1-based, so 6 plays table index 5. dungeonFlag 100 passes
				// newShopItemOK to that event.
				newdungeon.dungeonFlag[100] = newShopItemOK;
                eventAction ea = newdungeon.eventTableData[newMassege - 1].getEventNum();
                coroutines[coroutinesCounter()] = StartCoroutine(lateEvent(0.6f, ea));
                newMassege = 0;
            }
            else {
                bool messageOK = false;

				// Each of monsters 42 to 46 has a one-time flag (configs 14 to 18). The first
				// visit after defeating any of them sets its flags and plays event 98 once, with
				// flag 100 set to 1, even if several are new.
				if (GM.MyData.defeatedMonterCount[42] > 0 && GM.MyData.getConfig(14, 0) == 0){
					GM.MyData.setConfig(14,1);
					messageOK = true;
				}
				if (GM.MyData.defeatedMonterCount[44] > 0 && GM.MyData.getConfig(15, 0) == 0){
					GM.MyData.setConfig(15,1);
					messageOK = true;
				}
				if (GM.MyData.defeatedMonterCount[45] > 0 && GM.MyData.getConfig(16, 0) == 0){
					GM.MyData.setConfig(16,1);
					messageOK = true;
				}
				if (GM.MyData.defeatedMonterCount[46] > 0 && GM.MyData.getConfig(17, 0) == 0){
					GM.MyData.setConfig(17,1);
					messageOK = true;
				}
				if (GM.MyData.defeatedMonterCount[43] > 0 && GM.MyData.getConfig(18, 0) == 0){
					GM.MyData.setConfig(18,1);
					messageOK = true;
				}


                if (messageOK)
                {
					newdungeon.dungeonFlag[100] = 1;
                    eventAction ea = newdungeon.eventTableData[98-1].getEventNum();
                    coroutines[coroutinesCounter()] = StartCoroutine(lateEvent(0.6f, ea));

                }

            }
        }
        // Start-up timer events wait option[0] tenths of a second, so 25 means 2.5 seconds. Their
        // handles go into the coroutine ring so floor teardown can stop them.
        foreach (eventAction ea in newdungeon.startTimerEvent)
        {
            coroutines[coroutinesCounter()] = StartCoroutine(timerEvent(ea.option[0] / 10f, ea));
        }
        if (openingFirstTime)
        {
            openingFirstTime = false;
        }
		nowShowInterstitial = false;

    }

	void showLoading()
	{
		// Shows the loading panel with placeholder text until startGame hides it.
		loadingPanel.transform.FindChild("percent").gameObject.GetComponent<Text>().text = "connect...";
		loadingPanel.SetActive(true);
	}

    void hideLoading()
    {
        loadingPanel.SetActive(false);
    }


    IEnumerator LateStart(float time)
    {
        // Runs 0.6 seconds after the start so the fade-in comes first. An action 3 start message
        // opens as a one-button dialog.
        yield return new WaitForSeconds(time);
        if (newdungeon.startMessage.action == 3)
        {
            viewDialogue(newdungeon.startMessage, 0);
        }
        if (newdungeon.startDamage != 0)
        {
            // startDamage sets HP to that percentage of max rather than subtracting it. maxhp 120
            // with 25 gives ceil(30) = 30.
            playerStatus.hp = Mathf.CeilToInt(playerStatus.maxhp * (newdungeon.startDamage / 100f));
            shakeCamera(new Vector3(0.15f, 0.15f, 0.25f));
            playSE(17);

        }
    }

    void Update()
    {

        // Debug builds retry the floor on the space key.
        if (Input.GetKeyDown("space") && GM.DEBUG)
        {
            retryClick();
        }

        if (Time.timeScale == 0)
        {
            // Paused frames: once the screenshot file exists, 13 more paused frames pass before it
            // is loaded, because the capture file is written after the call that requested it.
            if (pauseScreenShot)
            {
                if (File.Exists(screenShotPath))
                {
                    tempCountPause++;
                    if (tempCountPause > 12)
                    {
                        if (captureScreenShot)
                        {
                            setScreenShotThumbCapture();
                        }
                        else
                        {
                            setScreenShotThumb(pausePanel);
                        }
                        pauseScreenShot = false;
                    }
                }
            }
            // A garbage collection runs every 31 paused frames.
            if (pauseCount > 30)
            {
                pauseCount = 0;
                System.GC.Collect();
            }
            else
            {
                pauseCount++;
            }
        }

        // The timer drains only while playing with no dialog, with the player alive, the floor not
        // cleared and no descent in progress.
        if (nowPlaying && !dialogueON)
        {
            setStatus();
            if (playerStatus.hp > 0 && !newdungeon.dungeonClear && !nowTryingDownFloor)
            {
                dungeonTime -= Time.deltaTime;
                if (dungeonTime < 0 && playerStatus.hp > 0)
                {
                    // When the timer runs out, state 5 grants 300 pending blood, shows event 3 and
                    // adds 15 seconds. State 0 (nowStartDungeon) does nothing, and every other
                    // state kills the player with the timer held at 0.
                    if (dungeonStates == 5 || nowStartDungeon){
                        if (dungeonStates == 5)
                        {
                            addBlood(300);
                            viewDialogue(newdungeon.eventTableData[2].getEventNum(), 0);
                            dungeonTime += 15;
                            timeleft.SetActive(false);    
                        }
                    }else{
                        dungeonTime = 0;
                        playerScript.dead();
                        setStatus();
                    }
                }
                if (nowPotalStone)
                {
                    potalStoneTime += Time.deltaTime;
                    // The countdown label shows (int)(5 - t) + 1, so 5 at t = 0.3 and 1 at t =
                    // 4.5. The ring fills over 5 seconds, and passing 5 ends the floor as a portal
                    // stone clear.
                    itemPanel_potalStone.transform.FindChild("potalTimer/Text").GetComponent<Text>().text = ((int)(5 - potalStoneTime) + 1).ToString();
                    itemPanel_potalStone.transform.FindChild("potalTimer").GetComponent<Image>().fillAmount = potalStoneTime / 5f;
                    if (potalStoneTime > 5)
                    {
                        nowPotalStone = false;
                        itemPanel_potalStone.transform.FindChild("potalTimer/Text").GetComponent<Text>().text = "0";
                        potalStonDone(true);
                    }
                }
            }
            // A chain of kills ends 1.5 seconds after the last one.
            if (comboCount > 0){
				comboTimer += Time.deltaTime;
				if (comboTimer > 1.5f){
					comboCount = 0;
					comboTimer = 0;
				}
			}
        }
    }

    public void makeNumber(Transform tgt, string tx, Color c)
    {
        // Plain popup without outline.
        makeNumber(tgt, tx, c, false);
    }

    public void makeNumber(Transform tgt, string tx, Color c, bool outline)
    {
        GameObject number;
        // Chooses the outlined or plain number prefab. It is parented to damagePanel, whose
        // children resetGame destroys, and the popup follows the given transform.
        if (outline){
			number = Instantiate(damageW, new Vector3(0, 0.1f, 0f), Quaternion.identity) as GameObject;
		}else{
			number = Instantiate(damageN, new Vector3(0, 0.1f, 0f), Quaternion.identity) as GameObject;
		}
		
        number.transform.SetParent(damagePanel.transform);
        number.GetComponent<UInumber>().setPosition(tgt, tx, c);
    }
    public void makeComboNumber(Transform tgt, string tx, Color c)
    {
        GameObject number;
            // Combo text always appears at (0, 100, 0) on the damage panel, whatever transform is
            // passed.
            number = Instantiate(comboTextObj, new Vector3(0, 0.1f, 0f), Quaternion.identity) as GameObject;
        number.transform.parent = damagePanel.transform;
        number.GetComponent<UInumber>().setPositionITEM(new Vector3(0,100,0), tx, c);
    }

    public void makeNumberPos(Vector3 tgt, string tx, Color c, bool outline)
    {
        GameObject number;
        if (outline){
			number = Instantiate(damageW, new Vector3(0, 0.1f, 0f), Quaternion.identity) as GameObject;
		}else{
			number = Instantiate(damageN, new Vector3(0, 0.1f, 0f), Quaternion.identity) as GameObject;
		}
        number.transform.SetParent(damagePanel.transform);
        number.GetComponent<UInumber>().setPosition(tgt, tx, c);
    }
    public void makeNumberPosITEM(Vector3 tgt, string tx, Color c)
    {
        GameObject number;
        // Plain number at a fixed position, used for the key-use notice.
        number = Instantiate(damageN, new Vector3(0, 0.1f, 0f), Quaternion.identity) as GameObject;
        number.transform.parent = damagePanel.transform;
        number.GetComponent<UInumber>().setPosition(tgt, tx, c);
    }

    void makeDyingMessage(eventAction ea)
    {

        //名前被りを確認
        if (damagePanel.transform.FindChild("DM" + ea.option[1]) == null)
        {
            GameObject number = Instantiate(
                (GameObject)Resources.Load("UIparts/dyingMessage"),
                new Vector3(0, 0.1f, 0f), Quaternion.identity) as GameObject;
            number.transform.parent = damagePanel.transform;
            number.name = "DM" + ea.option[1];

            number.GetComponent<dyingMessage>().setPosition(ea.message[0]);

        }
    }

    public bool makeGetItem(Vector3 tgt, int num, int itemkind)
    {
        // itemkind 0 is arrows, 1 bombs, 2 potions, 3 keys, 4 blood potions and 5 boxes. The count
        // is compared with its cap before adding: kinds 4 and 5 use caps 3 and 4, and keys have no
        // cap. A negative num lowers a count, clamped at 0.
        bool success = true;
        switch (itemkind)
        {
            case 0:
                if (GM.MyData.itemArrow < GM.MyData.maxConsumeItem[0])
                {
                    GM.MyData.itemArrow += num;
                }
                else
                {
                    success = false;
                }
                if (GM.MyData.itemArrow < 0)
                {
                    GM.MyData.itemArrow = 0;
                }
                break;
            case 1:
                if (GM.MyData.itemBom < GM.MyData.maxConsumeItem[1])
                {
                    GM.MyData.itemBom += num;
                }
                else
                {
                    success = false;
                }
                if (GM.MyData.itemBom < 0)
                {
                    GM.MyData.itemBom = 0;
                }
                break;
            case 2:
                if (GM.MyData.itemPotion < GM.MyData.maxConsumeItem[2])
                {
                    GM.MyData.itemPotion += num;
                }
                else
                {
                    success = false;
                }
                if (GM.MyData.itemPotion < 0)
                {
                    GM.MyData.itemPotion = 0;
                }
                break;
            case 3:
                key += num;
                if (key < 0)
                {
                    key = 0;
                }
                break;
            case 4:
                if (GM.MyData.itemBloodPotion < GM.MyData.maxConsumeItem[3])
                {
                    GM.MyData.itemBloodPotion += num;
                }
                else
                {
                    success = false;
                }
                if (GM.MyData.itemBloodPotion < 0)
                {
                    GM.MyData.itemBloodPotion = 0;
                }
                break;
            case 5:
                if (GM.MyData.itemBox < GM.MyData.maxConsumeItem[4])
                {
                    GM.MyData.itemBox += num;
                }
                else
                {
                    success = false;
                }
                if (GM.MyData.itemBox < 0)
                {
                    GM.MyData.itemBox = 0;
                }
                break;
        }
        // On success it refreshes the item panel and shows the gain text. When full it shows FULL
        // over the player and returns false, so pickup callers leave the object on the map.
        if (success)
        {
            setItemsText();
            GameObject itext = Instantiate(itemGetText, new Vector3(0, 0.1f, 0), Quaternion.identity) as GameObject;
            itext.transform.parent = damagePanel.transform;
            itext.GetComponent<UIitemGet>().setPosition(tgt, num.ToString(), itemkind);
            return true;
        }
        else
        {
            makeNumber(playerScript.transform, "FULL", new Color(1f, 1f, 1f));
            return false;
        }

    }

	public void maxItemChange(int itemid, int addCount)
	{
		// Raises or lowers one item cap, never above GM.MAXCONSUMEITEM. A cap of 8 plus 5 with a
		// limit of 10 becomes 10.
		if (GM.MyData.maxConsumeItem[itemid] + addCount <= GM.MAXCONSUMEITEM)
		{
			GM.MyData.maxConsumeItem[itemid] += addCount;
		}
		else
		{
			GM.MyData.maxConsumeItem[itemid] = GM.MAXCONSUMEITEM;
		}
	}
	
    public void makeGetDeadDropItem()
    {
		
		// Recovers the gold and items lost on an earlier death. Each item animates 0.3 seconds
		// after the last, and the lost list is emptied so it can be claimed once.
		getGold(GM.MyData.lostGolds);
		
		for (int i = 0; i < GM.MyData.lostItems.Count; i++)
		{
		    GameObject drop = Instantiate((GameObject)Resources.Load("effects2D/dropItemGet"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
			drop.transform.parent = damagePanel.transform;
			drop.tag = "event";
            GM.MyData.lostItems[i].setItemImageSimple(drop.transform);
            getItem.Add(GM.MyData.lostItems[i]);
			drop.GetComponent<drainAnime>().setPosition(playerScript.transform, 100, i * 0.3f);
			drop.SendMessage("initialize", 3);
		}
		GM.MyData.lostItems.Clear();
    }
    public void makeGetDropItem(int itemid)
    {
		
        // Moves map drop item itemid into the run backpack and flies its icon toward the player.
        // The backpack counter bumps 0.6 seconds later.
        GameObject drop = Instantiate((GameObject)Resources.Load("effects2D/dropItemGet"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		drop.transform.parent = damagePanel.transform;
        drop.tag = "event";
        newdungeon.map.dropItem[itemid].setItemImageSimple(drop.transform);
        getItem.Add(newdungeon.map.dropItem[itemid]);
        drop.GetComponent<drainAnime>().setPosition(playerScript.transform, 100);
        drop.SendMessage("initialize", 3);
        drop = null;

        coroutines[coroutinesCounter()] = StartCoroutine(dropItemGetStart());
    }

    IEnumerator dropItemGetStart()
    {
        yield return new WaitForSeconds(0.6f);
        // Scales the backpack icon up and the counter up in gold. The two end callbacks then
        // shrink each back.
        LeanTween.scale(HUD.transform.FindChild("backpack").gameObject,
            new Vector3(2.5f, 2.5f, 0f), 0.1f).setEase(LeanTweenType.easeOutQuad).setOnComplete(dropItemGetAnimeEnd2);
        HUD.transform.FindChild("backpacknum").GetComponent<Text>().text = getItem.Count.ToString();
        HUD.transform.FindChild("backpacknum").GetComponent<Text>().color = new Color(1, 0.8f, 0f);

        LeanTween.scale(HUD.transform.FindChild("backpacknum").gameObject,
            new Vector3(1.4f, 1.4f, 0f), 0.04f).setEase(LeanTweenType.easeOutQuad).setOnComplete(dropItemGetAnimeEnd);
    }

    void dropItemGetAnimeEnd()
    {
        HUD.transform.FindChild("backpacknum").GetComponent<Text>().color = new Color(1, 1, 1);
        LeanTween.scale(HUD.transform.FindChild("backpacknum").gameObject,
            new Vector3(1f, 1f, 1f), 0.1f).setEase(LeanTweenType.easeInQuad);
    }

    void dropItemGetAnimeEnd2()
    {
        LeanTween.scale(HUD.transform.FindChild("backpack").gameObject,
            new Vector3(1.95f, 1.95f, 1.95f), 0.1f).setEase(LeanTweenType.easeInQuad);
    }

    public void addScore(int scr)
    {
        // Ignored in state 0. Points are scaled by correctionScore percent, so 500 with 120 adds
        // 600, and the total never drops below 0. panel_score is looked up in startGame, so this
        // must run after it.
        if (!nowStartDungeon)
        {
            score += (int)(scr * (playerStatus.correctionScore / 100f));
            if (score < 0)
            {
                score = 0;
            }
            panel_score.text = zeroText(score, 8);
        }
    }
	
	public void addScoreMonster(int scr,Transform t)
	{
		// Kill scores grow with the chain: the second kill in a chain gets 1.1 times and shows
		// COMBO!, the fifth gets 1.4 times and index 3. The text index stops at 6 from the eighth
		// kill on.
		comboCount++;
		if (comboCount > 1){
			comboTimer = 0;

			addScore((int)(scr * ((comboCount - 1) / 10f + 1)));
			
			int comboText_ID = comboCount - 2<comboText.Length?comboCount - 2:comboText.Length - 1;
			makeComboNumber(t, comboText[comboText_ID], comboColor[comboText_ID]);
			setAchievement ("ACHIEVEMENT_ID_COMBO", 1);
			if (comboText_ID == 6){
				setAchievement ("ACHIEVEMENT_ID_COMBO_MAX", 100);
			}
		}else{
			addScore(scr);
		}
	}

    public void setStatus()
    {
        // Does nothing in state 0. The HP bar scales by hp / maxhp with negatives shown as 0, the
        // blood bar is 820 units wide when full, and the blood text is ceil(time * 10), so 12.34
        // seconds shows 124.
        if (!nowStartDungeon)
        {
            float hp = playerStatus.hp < 0 ? 0 : playerStatus.hp;
            panel_hp.transform.localScale = new Vector3(hp / playerStatus.maxhp, 1, 1);


            panel_blood.GetComponent<RectTransform>().sizeDelta = new Vector2(dungeonTime / dungeonTimeMax * 820, 10);
            bloodtext.text = Mathf.CeilToInt(dungeonTime * 10).ToString();

			// Reacts only when the whole-second value changes. At 10 or less each second plays a
			// tick, shows the countdown number and keeps the red overlay on, and above 10 the
			// overlay is turned off.
			nowDungeonTime = (int)Mathf.Ceil(dungeonTime);
            if (lastDungeonTime != nowDungeonTime)
            {
                if (nowDungeonTime <= 10)
                {
                    playSE(28);
                    setBloodScreen(true);
                    timeleft.GetComponent<Text>().text = nowDungeonTime.ToString();
                    timeleft.SetActive(true);
                    timeleftAnimator.SetBool("start", true);
                    StartCoroutine(counte10());
                }
                else
                {
                    setBloodScreen(false);
                }
            }
            lastDungeonTime = nowDungeonTime;
        }

    }
    
    IEnumerator counte10()
    {
		// Turns off the countdown pulse half a second after it starts, so the next second can
		// trigger it again.
		yield return new WaitForSeconds(0.5f);
		timeleftAnimator.SetBool("start", false);
    }

	int lastDungeonTime;
	int nowDungeonTime;
        public void setBloodScreen(bool sw) {
			// Fades the red overlay in or out over 0.3 seconds, only when the requested state
			// differs from the current one.
			if (sw && !bloodSCSW)
			{
				bloodSCSW = true;
				LeanTween.value(gameObject, 0, 1, 0.3f).setOnUpdate( (float val)=>{
					setBloodScreenAnime(val);
				});
			}
			else if (!sw && bloodSCSW)
			{
				bloodSCSW = false;
				LeanTween.value(gameObject, 1, 0, 0.3f).setOnUpdate( (float val)=>{
					setBloodScreenAnime(val);
				});
			}
		}

	private void setBloodScreenAnime(float value)
	{
		bloodScreenCanvas.alpha = value;
	}
    public void setItemsText()
    {
        //テキスト更新
        itemPanel_arrowTx.transform.FindChild("Text").GetComponent<Text>().text = GM.MyData.itemArrow.ToString();
        // Refreshes the item panel from saved counts and run data. Counts, backpack size, key
        // count and gold text all come from here, so the HUD must be set up by startGame first.
        itemPanel_bomTx.transform.FindChild("Text").GetComponent<Text>().text = GM.MyData.itemBom.ToString();
        itemPanel_potionTx.transform.FindChild("Text").GetComponent<Text>().text = GM.MyData.itemPotion.ToString();
        itemPanel_potionBloodTx.transform.FindChild("Text").GetComponent<Text>().text = GM.MyData.itemBloodPotion.ToString();
        itemPanel_box.transform.FindChild("Text").GetComponent<Text>().text = GM.MyData.itemBox.ToString();
        HUD.transform.FindChild("backpacknum").GetComponent<Text>().text = getItem.Count.ToString();

        //ボタンおよびボーダーの状態更新
        if (GM.MyData.itemArrow == 0){
            itemPanel_arrowTx.GetComponent<Image>().color = itemBorderColor[0];
            itemPanel_arrowTx.GetComponent<Button>().interactable = false;
            itemPanel_arrowTxTX.gameObject.SetActive(false);
        }else{
            itemPanel_arrowTx.GetComponent<Image>().color = itemBorderColor[1];
            if (GM.MyData.itemArrow < GM.MyData.maxConsumeItem[0])
            {
                itemPanel_arrowTxTX.GetComponent<Text>().color = itemBorderColor[1];
            }
            else
            {
                itemPanel_arrowTxTX.GetComponent<Text>().color = itemBorderColor[2];
            }
            itemPanel_arrowTx.GetComponent<Button>().interactable = true;
            itemPanel_arrowTxTX.gameObject.SetActive(true);
        }

        if (GM.MyData.itemBom == 0){
            itemPanel_bomTx.GetComponent<Image>().color = itemBorderColor[0];
            itemPanel_bomTx.GetComponent<Button>().interactable = false;
            itemPanel_bomTxTX.gameObject.SetActive(false);
        }else{
            itemPanel_bomTx.GetComponent<Image>().color = itemBorderColor[1];
            if (GM.MyData.itemBom < GM.MyData.maxConsumeItem[1])
            {
                itemPanel_bomTxTX.GetComponent<Text>().color = itemBorderColor[1];
            }
            else
            {
                itemPanel_bomTxTX.GetComponent<Text>().color = itemBorderColor[2];
            }
            itemPanel_bomTx.GetComponent<Button>().interactable = true;
            itemPanel_bomTxTX.gameObject.SetActive(true);
        }

        if (GM.MyData.itemPotion == 0){
            itemPanel_potionTx.GetComponent<Image>().color = itemBorderColor[0];
            itemPanel_potionTx.GetComponent<Button>().interactable = false;
            itemPanel_potionTxTX.gameObject.SetActive(false);
        }else{
            itemPanel_potionTx.GetComponent<Image>().color = itemBorderColor[1];
            if (GM.MyData.itemPotion < GM.MyData.maxConsumeItem[2])
            {
                itemPanel_potionTxTX.GetComponent<Text>().color = itemBorderColor[1];
            }
            else
            {
                itemPanel_potionTxTX.GetComponent<Text>().color = itemBorderColor[2];
            }
            itemPanel_potionTx.GetComponent<Button>().interactable = true;
            itemPanel_potionTxTX.gameObject.SetActive(true);
        }

        if (GM.MyData.itemBloodPotion == 0){
            itemPanel_potionBloodTx.GetComponent<Image>().color = itemBorderColor[0];
            itemPanel_potionBloodTx.GetComponent<Button>().interactable = false;
            itemPanel_potionBloodTxTX.gameObject.SetActive(false);
        }else{
            itemPanel_potionBloodTx.GetComponent<Image>().color = itemBorderColor[1];
            if (GM.MyData.itemBloodPotion < GM.MyData.maxConsumeItem[3])
            {
                itemPanel_potionBloodTxTX.GetComponent<Text>().color = itemBorderColor[1];
            }
            else
            {
                itemPanel_potionBloodTxTX.GetComponent<Text>().color = itemBorderColor[2];
            }
            itemPanel_potionBloodTx.GetComponent<Button>().interactable = true;
            itemPanel_potionBloodTxTX.gameObject.SetActive(true);
        }

        if (GM.MyData.itemBox == 0){
            itemPanel_box.GetComponent<Image>().color = itemBorderColor[0];
            itemPanel_box.GetComponent<Button>().interactable = false;
            itemPanel_boxTX.gameObject.SetActive(false);
        }else{
            itemPanel_box.GetComponent<Image>().color = itemBorderColor[1];
            if (GM.MyData.itemBox < GM.MyData.maxConsumeItem[4])
            {
                itemPanel_boxTX.GetComponent<Text>().color = itemBorderColor[1];
            }
            else
            {
                itemPanel_boxTX.GetComponent<Text>().color = itemBorderColor[2];
            }
            itemPanel_box.GetComponent<Button>().interactable = true;
            itemPanel_boxTX.gameObject.SetActive(true);
        }

        // The portal stone icon stays bright while a countdown runs, even with no stones left.
        if (GM.MyData.potalStone <= 0 && !nowPotalStone)
        {
            itemPanel_potalStone.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.3f);
        }
        else
        {
            itemPanel_potalStone.GetComponent<Image>().color = new Color(1f, 1f, 1f);
        }

        //鍵ゲージ
        keyNumber.text = key.ToString();


        setGoldText();
    }

    public void setGoldText()
    {
        // Saved gold followed by this run's gold in smaller text, such as 1200(35).
        panel_gold.text = GM.MyData.gold.ToString() + "<size=30>(" + tempGold.ToString() + ")</size>";
    }

    public void addBlood(int blood)
    {
        // Blood is added to the pending total at once and applied 0.8 seconds later. One chip is
        // drawn per 4 blood up to 30, so 50 makes 12 chips and 200 makes 30.
        addBloodTemp += blood;
        coroutines[coroutinesCounter()] = StartCoroutine(bloodGetTime(0.8f, blood));
        GameObject blChip;
        for (int i = 0; i < ((blood / 4) > 30 ? 30 : (blood / 4)); i++)
        {
            blChip = Instantiate(bloodChip, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            blChip.transform.parent = damagePanel.transform;
            blChip.tag = "event";
            blChip.GetComponent<drainAnime>().setPosition(playerScript.transform);
            blChip.SendMessage("initialize", 1);
            blChip = null;
        }
    }

    IEnumerator bloodGetTime(float time, int blood)
    {
        yield return new WaitForSeconds(time);
        // Shows the gain at ten times the amount, matching the HUD blood scale.
        makeNumberPos(new Vector3(-420f, 520f, 0f), "+" + (blood * 10).ToString(), new Color(1, 0, 0), true);
        setBlood();
    }
    
    

    void setBlood()
    {
        // Applies pending blood without going over the cap. Above 10 seconds the countdown number
        // is hidden.
        dungeonTime = (dungeonTime + addBloodTemp) > dungeonTimeMax ? dungeonTimeMax : (dungeonTime + addBloodTemp);
        addBloodTemp = 0;
        if (dungeonTime > 10){
			timeleft.SetActive(false);
        
		}
    }
	
	public bool reduceBlood(int blood)
	{
		// The cost is allowed while it is below remaining time plus 3, so 5 seconds left with a
		// cost of 7 succeeds. Otherwise LOW BLOOD is shown and false is returned.
		if (dungeonTime + 3 > blood)
		{
			coroutines[coroutinesCounter()] = StartCoroutine(bloodReduceTime(blood));
			dungeonTime -= blood;
			return true;
		}
		else
		{
            makeNumber(playerScript.transform, "LOW BLOOD", new Color(1f, 0.25f, 0f));
            return false;
		}
	}
	IEnumerator bloodReduceTime(int blood)
	{
        yield return new WaitForSeconds(0.3f);
		// Shows the loss at ten times the amount, after 0.3 seconds.
		makeNumberPos(new Vector3(-420f, 520f, 0f), "-" + (blood * 10).ToString(), new Color(1, 0, 0), true);
	}
    
    //////EXP////////////////////////////////
    public void addBloodEXP(int blood, Transform trans)
    {
        // Adds pending experience with chips flying from the given transform. Chip count is blood
        // / 4 up to 30, and the bar moves 0.8 seconds later.
        addExpTemp += blood;
        coroutines[coroutinesCounter()] = StartCoroutine(bloodGet(0.8f, blood));
        GameObject blChip;
        for (int i = 0; i < ((blood / 4) > 30 ? 30 : (blood / 4)); i++)
        {
            blChip = Instantiate(bloodChip, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
			blChip.transform.parent = damagePanel.transform;
            blChip.tag = "event";
            blChip.GetComponent<drainAnime>().setPosition(trans);
            blChip.SendMessage("initialize", 1);
            blChip = null;
        }
    }

    IEnumerator bloodGet(float time, int blood)
    {
        yield return new WaitForSeconds(time);
        drawExpBar();
        makeNumberPos(new Vector3(-420f, 520f, 0f), blood.ToString(), new Color(0.6f, 1f, 0), false);
    }

    public void animationBoolText()
    {
    }

    #region 経験値ゲージ制御
    // 経験値ゲージ制御

    void bloodanimeend()
    {
    }

    public void drawExpBar(){
		// A running fill is cancelled and restarted from the bar's current fill. Reaching the
		// level threshold fills to the top and calls levelup, and otherwise the bar eases to (exp
		// + pending) / threshold.
		if (levelTweenID != null){
			LeanTween.cancel(levelTweenID.id);
		}
		
		if ((exp + addExpTemp) >= setMaxEXP()){
			levelTweenID = LeanTween.value(gameObject, updateExpCircle,expCircle.fillAmount, 1, 0.6f)
				.setEase(LeanTweenType.easeInQuad).setOnComplete(levelup);
		}else{
			levelTweenID = LeanTween.value(gameObject, updateExpCircle,expCircle.fillAmount, (exp + addExpTemp) / setMaxEXP(), 0.6f).setEase(LeanTweenType.easeInQuad).setOnComplete(expEnd);
		}
		
	}
	public void initExpBar(){
			// Empties the experience ring at a run start.
			expCircle.fillAmount = 0;
	}
	void expEnd(){
		// Commits pending experience once a fill finishes.
		levelTweenID = null;
		exp += addExpTemp;
		addExpTemp = 0;
	}
	
    void updateExpCircle(float val){
		expCircle.fillAmount = val;
	}
    
    void levelup()
    {
        // The threshold is subtracted before level rises. At level 1, exp 40 plus 20 pending gives
        // 60 against 52.5, leaving 7.5 at level 2 (threshold 60). The bar then redraws, so a large
        // gain can chain several level-ups.
        expEnd();
        exp -= setMaxEXP();
        level++;

        HUD.transform.FindChild("bloodBar/level").GetComponent<Text>().text = level.ToString();
        playSE(51);


        GameObject levelup;
        levelup = Instantiate((GameObject)Resources.Load("UIparts/levelUp"), new Vector3(0, 0.1f, 0f), Quaternion.identity) as GameObject;
        levelup.transform.parent = damagePanel.transform;
        levelup.GetComponent<levelUP>().setPosition(new Vector3(0, GM.ScreenHeight / 2f * -1, 0f), "LEVEL UP", 100);
        // statusCorrection also refills HP for the new level.
        statusCorrection();
        expCircle.fillAmount = 0;
        drawExpBar();
    }

    public float setMaxEXP()
    {
        // Threshold is level squared times 2.5 plus 50: 52.5 at level 1 and 300 at level 10.
        return (float)(level * level * 2.5 + 50);
    }

    #endregion

    #region 所持金増加エフェクト

    void getGold(int gold)
	{
		// At most 30 coin chips are drawn. Only the first gold of a batch starts the 0.8 second
		// timer, and later gold joins the same pending total.
		int count = gold < 30 ? gold : 30;
		for (int i = 0; i < count; i++){
            GameObject coin = Instantiate(goldChip, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            coin.transform.parent = damagePanel.transform;
            coin.tag = "event";
			coin.SendMessage("initialize", 2);
			coin = null;
		}
		if (addGoldTemp == 0){
			coroutines[coroutinesCounter()] = StartCoroutine(goldGet(0.8f));
			
		}
		addGoldTemp += gold;
	}

    IEnumerator goldGet(float time)
    {
        yield return new WaitForSeconds(time);
        setGold();
    }
    void setGold()
    {
        // Gold is scaled by correctionCoin percent: 100 pending at 150 adds 150 to both the saved
        // and the run total.
        GM.MyData.gold += (int)(addGoldTemp * (playerStatus.correctionCoin / 100f));
        tempGold += (int)(addGoldTemp * (playerStatus.correctionCoin / 100f));
        addGoldTemp = 0;
        setGoldText();
        goldAnimeStart();
	}

    public void goldAnimeStart()
    {
        // Flashes the gold text larger and gold-coloured, and goldAnimeEnd shrinks it back to
        // white.
        panel_gold.color = new Color(1f, 0.8f, 0f);
        LeanTween.scale(panel_gold.gameObject,
            new Vector3(1.8f, 1.8f, 0f), 0.04f).setEase(LeanTweenType.easeOutQuad).setOnComplete(goldAnimeEnd);
    }

    void goldAnimeEnd()
    {
        panel_gold.color = new Color(1f, 1f, 1f);
        LeanTween.scale(panel_gold.gameObject,
            new Vector3(1f, 1f, 1f), 0.1f).setEase(LeanTweenType.easeInQuad);
    }

    #endregion
	
	public void viewShortMessage(eventAction ea)
	{
		// A message with the last pid is ignored. With nothing shown it slides in and hides after
		// 3 seconds. If another is showing, its timer stops and the panel slides out, then
		// endShortMessageAnimeAndView shows the new text.
		if (latShortMessageID != ea.pid){
			latShortMessageID = ea.pid;
			if (!nowViewShortMessage){
				nowViewShortMessage = true;
				shortMessagePanel.transform.FindChild("TextArea")
					.GetComponent<Text>().text = ea.message[0];
				iTween.MoveTo(shortMessagePanel, iTween.Hash("y", 0, "easeType", "easeOutCubic",
					"islocal", true, "time", 0.7));
				coroutine = StartCoroutine(endShortMessage(3f));
			}else{
				StopCoroutine(coroutine);
				iTween.MoveTo(shortMessagePanel, iTween.Hash("y", 201,"easeType", "easeOutCubic",
					"islocal", true, "time", 0.7, "oncomplete", "endShortMessageAnimeAndView", 
					"oncompleteparams", ea.message[0], "oncompletetarget", gameObject));
			}
		}
	}
	
	IEnumerator endShortMessage(float time){
		yield return new WaitForSeconds(time);
		iTween.MoveTo(shortMessagePanel, iTween.Hash("y", 201,"easeType", "linear",
			"islocal", true, "time", 0.4, "oncomplete", "endShortMessageAnime", "oncompletetarget", gameObject));
		
	}
	
	public void endShortMessageAnime(){
			// Clearing the pid allows the same message to show again later.
			nowViewShortMessage = false;
			latShortMessageID = -1;
	}
	
	public void endShortMessageAnimeAndView(string tx){
			// Called by the slide-out tween with the waiting text. It slides the panel back in
			// with a fresh 3 second timer.
			nowViewShortMessage = true;
			shortMessagePanel.transform.FindChild("TextArea")
					.GetComponent<Text>().text = tx;
		iTween.MoveTo(shortMessagePanel, iTween.Hash("y", 0, "easeType", "linear", "islocal", true, "time", 0.4));
			coroutine = StartCoroutine(endShortMessage(3f));	
	}
	
	public void quitShortMessage(){
			// Pulls a showing message away in 0.1 seconds. Dialogs, game over and teardown call
			// this so two texts never overlap.
			if (nowViewShortMessage){
				StopCoroutine(coroutine);
				iTween.MoveTo(shortMessagePanel, iTween.Hash("y", 201,"easeType", "linear",
					"islocal", true, "time", 0.1, "oncomplete", "endShortMessageAnime", "oncompletetarget", gameObject));
			}
	}

	public void viewTutrial(eventAction ea)
	{
		
		// Opens the tutorial view over the front canvas with option[0] and the event text, reset
		// to scale 1 at the canvas origin.
		GameObject to = (GameObject)Instantiate(
				(GameObject)Resources.Load("tutrials/tutrialView"),
				new Vector3(0, 0, 0), Quaternion.identity);
		to.transform.SetParent(mainConttoller.frontCanvas.transform);
		to.GetComponent<tutrial>().view(ea.option[0],ea.message[0]);
		to.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
		to.GetComponent<RectTransform>().sizeDelta = new Vector2(-1,-1);
		to.transform.localScale = new Vector3(1,1,1);
	}

    public void dialogueEndDelay()
    {
        // Dialog input stays blocked for 0.3 seconds after a dialog closes, so Update resumes the
        // timer after that.
        StartCoroutine(moveOK());
    }
    IEnumerator moveOK()
    {
        yield return new WaitForSeconds(0.3f);
        dialogueON = false;
    }

    IEnumerator viewDialogueWait(eventAction ea, int kind)
    {
		pause = true;
      yield return new WaitForSeconds(0.2f);
        viewDialogue(ea,kind);
    }


    #region メッセージを表示

    public void viewDialogue(eventAction ea, int kind)
    {
		// kind 0 opens a one-button dialog and kind 1 an OK/cancel dialog. Empty button texts fall
		// back to messages 35 and 36. The event is kept for the button handlers and the game is
		// marked paused.
		quitShortMessage();
        pause = true;
		nowProsessingEvent = ea;
		iTween.Stop(cameraTargetObj);
		switch (kind)
        {
            case 0:
			string ok_tx = ea.message[1];
			if (ok_tx == string.Empty){
				ok_tx = GM.message[35];
			}
			mainConttoller.mainDialog.view((bool success) =>
			                               { if (success){ okButton();
											 } }
										    ,ea.message[0],ok_tx);
                break;
            case 1:
			string okButtonText = ea.message[1];
			string cancelButtonText = ea.message[2];
			if (okButtonText == string.Empty){
				okButtonText = GM.message[35];
			}
			if (cancelButtonText == string.Empty){
				cancelButtonText = GM.message[36];
			}
			
			mainConttoller.mainDialog.view((bool success) =>
			                                         { if (success){ okButton();
											           } else { cancelButton();
											           } }
										   , ea.message[0],okButtonText,cancelButtonText);
                break;
		}
    }

    void okButton()
    {
        // Option layout: [0] flag index (0 for none), [1] value on OK, [2] event ID on OK, [3]
        // value on cancel, [4] event ID on cancel.
        if (nowProsessingEvent.option[0] != 0)
        {
            newdungeon.dungeonFlag[nowProsessingEvent.option[0]] = nowProsessingEvent.option[1];
        }
        nextEventID = 2;
        endDialogue();
    }
    void cancelButton()
    {
        if (nowProsessingEvent.option[0] != 0)
        {
            newdungeon.dungeonFlag[nowProsessingEvent.option[0]] = nowProsessingEvent.option[3];
        }
        nextEventID = 4;
        endDialogue();
    }
    void endDialogue()
	{
		// option[5] of 99 or more ends the dialog without a follow-up event or door re-check.
		// Event IDs are 1-based, and 0 means none.
		if (nowProsessingEvent.option[5] < 99)
		{
			if (nowProsessingEvent.option[nextEventID] != 0)
			{
				actionEvent(
					newdungeon.eventTableData[nowProsessingEvent.option[nextEventID] - 1].getEventNum());
			}
			checkActiveEvents();
		}
		pause = false;
    }

    #endregion

    public void gameOver(float viewinterval)
    {
		// Ends play: the portal countdown is cancelled, a screenshot is requested for the result
		// panel and floor coroutines are stopped, so queued events cannot fire. The panel opens
		// after viewinterval seconds.
		potalStoneCancel();
    setScreenShot();
    mainConttoller.frontCanvas.transform.FindChild("viewButton").gameObject.SetActive(false);
        playSE(50);
        quitShortMessage();
        nowPlaying = false;

        stopGameCouroutines();
        StartCoroutine(gameOverView(viewinterval));
    }


    IEnumerator gameOverView(float time)
    {
        yield return new WaitForSeconds(time);
        sendUnityAnalytics("gameOver");
		// The floor is written before the text in Japanese and after it in other languages.
		if (GM.LANGUAGE == "Japanese")
		{
			gameOverPanel.transform.FindChild("backblack/deadMessageSub").gameObject.GetComponent<Text>().text = "B" + (floorLevel + 1) + "F" + GM.message[173];
		}
		else
		{
			gameOverPanel.transform.FindChild("backblack/deadMessageSub").gameObject.GetComponent<Text>().text = GM.message[173] + "B" + (floorLevel + 1) + "F";
		}
        // Half the run gold is at stake, rounded down, so 135 shows 67G.
        dropedGold = tempGold / 2;
        gameOverPanel.transform.FindChild("backblack/dropbar/dropGold").gameObject.GetComponent<Text>().text = dropedGold + "G";
        gameOverPanel.active = true;

        //テキストの翻訳
        gameOverPanel.transform.FindChild("QuitButton/Text")
            .gameObject.GetComponent<Text>().text = GM.message[159];
        gameOverPanel.transform.FindChild("backblack/dropbar/drop")
            .gameObject.GetComponent<Text>().text = GM.message[160];

        gameOverPanel.transform.FindChild("score").gameObject.GetComponent<Text>().text = "SCORE " + zeroText(score,8);
		

        canvasGroup = gameOverPanel.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
        LeanTween.value(gameObject, 0, 1, 0.3f).setOnUpdate(
            (float val) =>
            {
                UpdateHandler(val);
            }
            );

        gameOverPanel.transform.FindChild("QuitButton").gameObject.SetActive(false);
        gameOverPanel.transform.FindChild("shareButton").gameObject.SetActive(false);
		
        gameOverPanel.transform.FindChild("retryReward").gameObject.SetActive(false);
		gameOverPanel.transform.FindChild("retrygold").gameObject.SetActive(false);
		gameOverPanel.transform.FindChild("mes").gameObject.SetActive(false);

        awardCancel = false;

        // Giving up skips the revive offer. Other deaths wait another 1.2 seconds before deciding.
        if (selfRetire){
			gameOverLast();
        }else{
            StartCoroutine(gameOverView2());
        }
    }
    
    IEnumerator gameOverView2()
    {
        yield return new WaitForSeconds(1.2f);
        // Only generated floors (state 1) can offer a revive, and only with a rewarded video
        // ready. Config 9 forces one offer and is then cleared, and otherwise the offer is random
        // with chance 1 in (AdRessurectCount + 1).
        if (dungeonStates == 1)
        {
			if (Supersonic.Agent.isRewardedVideoAvailable())
			{
				if (GM.MyData.getConfig(9,0) == 1){
					GM.MyData.setConfig(9,0);
					AdRessurectCount *= 2;
					StartCoroutine(gameOverAward());
				}
                else if (UnityEngine.Random.Range(0, AdRessurectCount + 1) == 0)
                {
                    AdRessurectCount *= 2;
                    StartCoroutine(gameOverAward());
                }
                else
                {
                    gameOverLast();
                }
            }
            else
            {
                gameOverLast();
            }
        }
        else
        {
            gameOverLast();
        }
    }

    IEnumerator gameOverAward()
    {
        yield return new WaitForSeconds(0.5f);
        awardRetry = false;
		// Accepting shows the reward video behind the black screen. Declining marks awardCancel
		// and shows the final panel.
		mainConttoller.mainDialog.view((bool success) =>
		                               { if (success){
											 blackScreen.show();
											 stopMonster = true;
											 mainConttoller.showReward("Game_Over");
		                                   } else { 
											 awardCancel = true;
											 gameOverLast();
		                                   } },GM.message[144]);
    }

	public void gameOverRetry(){
		Debug.Log("awardRetry "+awardRetry);
		// After the reward video, a granted retry restarts the floor. Otherwise the black screen
		// is lifted and the final panel is shown.
		if (awardRetry){
			restartFloor();
		}else{
			blackScreen.hide();
			gameOverLast();
		}
	}
	
    void gameOverLast()
    {
        gameOverPanel.transform.FindChild("mes").gameObject.GetComponent<Text>().text = GM.message[231];
        gameOverPanel.transform.FindChild("retryReward/Text").gameObject.GetComponent<Text>().text = GM.message[232];
		string mes = GM.message[233];
		// Retry price is 50 per floor number, so dying on B4 costs 200. It replaces # in message
		// 233.
		retryGold = (floorLevel + 1)* 50;
		mes = mes.Replace("#",retryGold.ToString());
			gameOverPanel.transform.FindChild("retrygold/Text").gameObject.GetComponent<Text>().text =  mes;

        gameOverPanel.transform.FindChild("QuitButton").gameObject.SetActive(true);
            gameOverPanel.transform.FindChild("retryReward").gameObject.SetActive(true);
        gameOverPanel.transform.FindChild("retrygold").gameObject.SetActive(true);
        gameOverPanel.transform.FindChild("mes").gameObject.SetActive(true);
        setScreenShotThumb(gameOverPanel);
    }

	public void getReward(){
		// Records when this reward was used and schedules a local notification for when it is
		// available again.
		GM.MyData.AdTime[2] = timeUtil.getUnixTime(System.DateTime.Now);
		GM.MyData.setLocalNotification(GM.CHARGETIMEGO, GM.message[248]);

		if (awardRetry){
			restartFloor();
		}else{
			gameOverLast();
		}
	}

	public void clickRetrygold(){
		// Retrying for gold needs the full price in saved gold, and a shortfall shows message 234.
		if (GM.MyData.gold >= retryGold){
			playSE(2);
			GM.MyData.gold -= retryGold;
			restartFloor();
		}else{
			playSE(1);
			mainConttoller.mainMessage.view(GM.message[234]);
		}
	}

	void restartFloor(){
		clearEffect();
		// floorLevel is lowered so nextFloorGenarateDungeon raises it back and rebuilds the same
		// floor with the start timer and full HP.
		floorLevel--;
		dungeonTime = initTime;
		statusCorrection();
		nextFloorGenarateDungeon();
	}

    public void gameOverQuitClick()
    {
        // Leaving after game over. A direct super dimension just quits, and other runs record the
        // loss and then ask for a dying message.
        if (nowDirectSD)
        {
            quitClick();
        }
        else
        {
			sendAnalytics(1);
			
			
			if (!nowDirectSD){
				// Stores where the run ended and how much gold is recoverable, no more than is
				// currently owned, and then takes that gold away.
				GM.MyData.lostDungeonID = dungeonID;
				GM.MyData.lstFloor = floorLevel + 1;
				GM.MyData.lostGolds = dropedGold;
				if (GM.MyData.lostGolds > GM.MyData.gold){
					GM.MyData.lostGolds = GM.MyData.gold;
				}

                GM.MyData.setClearedDungeonID(dungeonID, floorLevel + 1, score);

                GM.MyData.gold -= GM.MyData.lostGolds;
			}
			
			

			// Everything in the run backpack is lost.
			getItem.Clear();


			canvasGroup = dyingView.GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0;

			dyingView.transform.FindChild("waku/comment").GetComponent<Text>().text = GM.message[229];
			dyingView.transform.FindChild("waku/chuui").GetComponent<Text>().text = GM.message[206];


			dyingView.SetActive(true);

			// The message field starts empty, and the view fades in with time ignored because the
			// game may be paused.
			dyingView.transform.FindChild("InputField").GetComponent<InputField>().text = string.Empty;

			LeanTween.value(gameObject, 0, 1, 0.18f).setIgnoreTimeScale(true).setOnUpdate(
				(float val) =>
				{
					canvasGroup.alpha = val;
				}
    			);


		}
    }

	public void dyingBtn(int id){
			// Fills the field with preset message 136 + id.
			dyingView.transform.FindChild("InputField").GetComponent<InputField>().text = GM.message[136 + id];
	}

    public void sendDyingMessage()
    {
		// Posts the message only when the field has text. Either way the view closes and the run
		// quits.
		if (dyingView.transform.FindChild("InputField").GetComponent<InputField>().text != string.Empty){
			StartCoroutine("postDyingMessage");
		}

		dyingView.SetActive(false);
        quitClick();
    
    }
    public void closeDyingView()
    {
        dyingView.SetActive(false);
        quitClick();
    }

	public void clearDyingMessage(){
			dyingView.transform.FindChild("InputField").GetComponent<InputField>().text = string.Empty;
	}

    IEnumerator postDyingMessage()
    {
        // Sends language, dungeon code, 0-based floor and text as a form to the dying message
        // service, without checking the reply.
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("language", Application.systemLanguage.ToString());
        wwwForm.AddField("dungeon_code", dungeonID);
        wwwForm.AddField("floor_num", floorLevel);
        wwwForm.AddField("message", dyingView.transform.FindChild("InputField").GetComponent<InputField>().text);

        WWW retcode = new WWW(GM.DYINGMESSAGESEND, wwwForm);
        yield return retcode;
    }

    public void quitClick()
    {
		// Direct super dimensions and state 5 roll gold and consumables back from SDbackup before
		// leaving.
		if (nowDirectSD || dungeonStates == 5){
			restoreItems();
		}
		Debug.Log("quitClick");
		sendUnityAnalytics("quit");
		screenShotFiledelete();
        // Bumps the dungeon counter and merges kills while the dungeon component still exists. The
        // floor is then torn down and the interstitial check returns control to the main object.
        beforeReturnTown();
        resetGame();
        Destroy(newdungeon);

        showInterstitial();
    }

	public void gameClearGenerate(bool stone)
    {
		// stone is true for a portal stone exit and false for the warp device exit. Lost-item data
		// is cleared because the run ended alive.
		awardCancel = false;
		sendUnityAnalytics("clear");
		GM.MyData.lostItems.Clear();
		GM.MyData.lstFloor = 0;
		GM.MyData.lostGolds = 0;
		GM.MyData.clearTimes++;
		newShopItemOK = 0;
        newMassege = 0;

		int floorLevelTemp = floorLevel + 1;
		
		Debug.Log(dungeonID + "floorLevelTemp +++++++++++++ " +floorLevelTemp + "  " + GM.MyData.getClearedDungeonID(dungeonID));

        // Only a normal exit counts. It updates the best floor, and first reaching floors 5, 10,
        // 30, 50, 70, 90 or 100 sets the matching goal flag read by getGoal, queues a message
        // event and, in dungeon 1, flags a new shop item.
        if (!stone)
        {
            if (GM.MyData.getClearedDungeonID(dungeonID) < floorLevelTemp)
            {
				GM.MyData.setClearedDungeonID(dungeonID, floorLevelTemp, score);
				
            }
			if (floorLevelTemp == 5 && GM.MyData.getConfig(3) == 0){
					if (dungeonID == 1){
						newShopItemOK = 1;
					}
					
				
				newMassege = 6;
				GM.MyData.setConfig(3,1);
			}
			if (floorLevelTemp == 10 && GM.MyData.getConfig(4) == 0){
					if (dungeonID == 1){
						newShopItemOK = 1;
					}
				newMassege = 7;
					GM.MyData.setConfig(4,1);
			}
			if (floorLevelTemp == 30 && GM.MyData.getConfig(5) == 0){
					if (dungeonID == 1){
						newShopItemOK = 1;
					}
				newMassege = 8;
					GM.MyData.setConfig(5,1);
			}
			if (floorLevelTemp == 50 && GM.MyData.getConfig(6) == 0){
					if (dungeonID == 1){
						newShopItemOK = 1;
					}
				newMassege = 118;
					GM.MyData.setConfig(6,1);
			}
			if (floorLevelTemp == 70 && GM.MyData.getConfig(12) == 0){
					if (dungeonID == 1){
						newShopItemOK = 1;
					}
				newMassege = 119;
					GM.MyData.setConfig(12,1);
			}
			if (floorLevelTemp == 90 && GM.MyData.getConfig(13) == 0){
					if (dungeonID == 1){
						newShopItemOK = 1;
					}
				newMassege = 9;
					GM.MyData.setConfig(13,1);
			}
			if (floorLevelTemp == 100 && GM.MyData.getConfig(7) == 0){
					if (dungeonID == 1){
						newShopItemOK = 1;
					}
				newMassege = 10;
					GM.MyData.setConfig(7,1);
			}
        }
        else
        {
            // A portal stone exit uses up one stone.
            GM.MyData.potalStone--;
        }
		sendAnalytics(2);

        // A normal exit from floor 100 plays the ending instead of the clear panel.
        if (floorLevelTemp == 100 && !stone)
        {
            mainConttoller.frontCanvas.transform.FindChild("ending").GetComponent<ending>().show();
        }
        else
        {
            clearNext();
        }
    }


    public void clearNext()
    {
        // Shows the clear panel with floor, score, run gold and item count, and plays track 7
        // once.
        stopGameCouroutines();
        quitShortMessage();
        clearPanel.SetActive(true);
        string mes = GM.message[61].Replace("#",(floorLevel + 1).ToString());
        clearPanel.transform.FindChild("backblack/clearMessageSub").gameObject.GetComponent<Text>().text = mes;

        playBGM(7, false);
        //テキストの翻訳
        clearPanel.transform.FindChild("QuitButton/Text")
            .gameObject.GetComponent<Text>().text = GM.message[159];

		clearPanel.transform.FindChild("backblack/score").gameObject.GetComponent<Text>().text = "SCORE "+ score;
		clearPanel.transform.FindChild("backblack/gold").gameObject.GetComponent<Text>().text =
			"<color=yellow>" + tempGold + "</color>G"
			+ " / <color=yellow>" + getItem.Count +
            "</color>ITEMS";
        setScreenShotThumb(clearPanel);
        mainConttoller.reviewDialog.addPleaseReview();
    }


    public void clickReturnTown()
    {
        playSE(1);
        clearPanel.SetActive(false);

		// With items in the backpack the treasure screen opens first, and otherwise the run ends
		// at once.
		if (getItem.Count > 0){
			mainConttoller.frontCanvas.transform.FindChild("backpackTreasure").GetComponent<treasure>().showTreasure();
		}else{
			returnToTown();
		}
    }

    public void returnToTown() {
		// Same ending as quitClick but without rolling back items.
		Debug.Log("return town");
        beforeReturnTown();
		screenShotFiledelete();
        resetGame();
        Destroy(newdungeon);

		showInterstitial();
    }

    void UpdateHandler(float value) {
        canvasGroup.alpha = value;
    }
	
	public int coroutinesCounter()
	{
		// Advances the ring slot: 1, 2, up to 100, then 0. The first call after a reset returns 1.
		coroutinesCount = (coroutinesCount < 100)?coroutinesCount + 1:0;
		return coroutinesCount;
	}

	public void captureClick(){
		// Photo mode: play stops, a screenshot is requested and a flash plays. Update loads the
		// thumbnail once time is stopped.
		if (!pause && !newdungeon.dungeonClear && playerStatus.hp > 0 && !playerScript.pitfall)
		{
			pause = true;
			viewButton.SetActive(false);
			capturePanel.transform.FindChild("shareButton").gameObject.SetActive(false);
			capturePanel.transform.FindChild("closeButton").gameObject.SetActive(false);
			capturePanel.transform.FindChild("thumbnail").gameObject.SetActive(false);
			capturePanel.transform.FindChild("thumbBorder").gameObject.SetActive(false);
			playSE(39);
			
			setScreenShot();

			pauseScreenShot = true;
			captureScreenShot = true;
			tempCountPause = 0;
			pauseCount = 0;
			capturePanel.active = true;
			canvasGroup = capturePanel.GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0;
			nowPlaying = false;
			flash.SetActive(true);
			flash.GetComponent<CanvasGroup>().alpha = 0;
			// Flash alpha is 1.1 minus progress once progress reaches 0.1, so it drops from 1 to
			// 0.1 over 0.3 seconds without game time.
			LeanTween.value(gameObject, 0, 1, 0.3f).setIgnoreTimeScale(true).setOnUpdate(
					( float val )=> {
						if (val >= 0.1F){
			flash.GetComponent<CanvasGroup>().alpha = 1.1f - val;}
					}
		).setOnComplete(flashEnd);
		}
	}

	void flashEnd(){
		flash.SetActive(false);
		// Fades in the capture panel through UpdateHandler, since canvasGroup points at it, and
		// then pauses the game.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.3f,
			"onupdate", "UpdateHandler", "ignoretimescale", true, "oncomplete", "pauseActive", 
			"oncompletetarget", gameObject));
	}

	
	public void captureClose(){
		screenShotFiledelete();
		LeanTween.value(gameObject, 1, 0, 0.3f).setIgnoreTimeScale(true).setOnUpdate(
            (float val) =>
            {
                capturePanel.GetComponent<CanvasGroup>().alpha = val;
            }
			).setOnComplete(captureEnd);
	}
	
	public void captureEnd(){
		// Play resumes only if the game over panel is not open.
		if (!gameOverPanel.active){
			pauseGame(false);
		}
        capturePanel.active = false;
		viewButton.SetActive(true);
	}

    public void pauseClick() {
        // Opens the pause menu only during normal play with the player standing still. pauseActive
        // stops time after the 0.3 second fade.
        if ( nowPlaying && !pause && !newdungeon.dungeonClear && playerStatus.hp > 0 && !playerScript.pitfall && !playerScript.nowMoving) {
			pause = true;
			viewButton.SetActive(false);
            makeBackPackList();
            pausePanel.transform.FindChild("resumeButton/Text").GetComponent<Text>().text = GM.message[161];
            pausePanel.transform.FindChild("QuitButton/Text").GetComponent<Text>().text = GM.message[162];
            pausePanel.transform.FindChild("title").gameObject.SetActive(true);
            pausePanel.transform.FindChild("resumeButton").gameObject.SetActive(true);
            pausePanel.transform.FindChild("QuitButton").gameObject.SetActive(true);
            pausePanel.transform.FindChild("configButton").gameObject.SetActive(true);
            pausePanel.transform.FindChild("backpack").gameObject.SetActive(false);
            pausePanel.active = true;

            nowPlaying = false;
            canvasGroup = pausePanel.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0;
            LeanTween.value(gameObject, 0, 1, 0.3f).setIgnoreTimeScale(true).setOnUpdate(
                (float val) =>
                {
                    canvasGroup.alpha = val;
                }
                ).setOnComplete(pauseActive);
        }
    }

    public void pauseActive()
    {
        pauseGame(true);
        pausePanel.transform.FindChild("resumeButton").GetComponent<Button>().interactable = true;
    }

    public void pauseBannerHide()
    {
    }

    public void backpackClick()
    {
        // Opens the pause panel in backpack mode: menu buttons hidden and the item list shown.
        if (!pause && !newdungeon.dungeonClear && playerStatus.hp > 0 && !playerScript.pitfall)
        {
            pause = true;
			viewButton.SetActive(false);
            makeBackPackList();

            pausePanel.transform.FindChild("backpack/backpacktext")
		    .gameObject.GetComponent<Text>().text = GM.message[163];
		    
            pausePanel.transform.FindChild("title").gameObject.SetActive(false);
            pausePanel.transform.FindChild("QuitButton").gameObject.SetActive(false);
            pausePanel.transform.FindChild("configButton").gameObject.SetActive(false);
            pausePanel.transform.FindChild("backpack").gameObject.SetActive(true);
            pausePanel.transform.FindChild("resumeButton").gameObject.SetActive(false);
            pausePanel.transform.FindChild("resumeButton").GetComponent<Button>().interactable = true;
            pausePanel.active = true;
            nowPlaying = false;
            canvasGroup = pausePanel.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0;
            LeanTween.value(gameObject, 0, 1, 0.3f).setIgnoreTimeScale(true).setOnUpdate(
                (float val) =>
                {
                    canvasGroup.alpha = val;
                }
                ).setOnComplete(pauseActive);


        }
    }

    public void makeBackPackList(){

        // Rebuilds the item grid. Height is (count / 4) * 230 + 200 with integer division, so 9
        // items give 660.
        deleteBackPackList();
		
		pausePanel.transform.FindChild("backpack/Mask").GetComponent<RectTransform>().
			sizeDelta = new Vector2(960, GM.ScreenHeight - 200);
		
		pausePanel.transform.FindChild("backpack/Mask/GridGroup").GetComponent<RectTransform>().
			sizeDelta = new Vector2(900, getItem.Count / 4 * 230 + 200);

        GameObject sb = (GameObject)Resources.Load("UIparts/itembox_bpsmall");
        for (int i = 0; i < getItem.Count; i++)
        {
            GameObject sbItem = (GameObject)Instantiate(
                sb,
                new Vector3(0, 0, 0), Quaternion.identity);
            sbItem.transform.parent = pausePanel.transform.FindChild("backpack/Mask/GridGroup").transform;
            sbItem.transform.localScale = new Vector3(1, 1, 1);
            sbItem.name = "itembox" + i;
            sbItem.transform.FindChild("name").GetComponent<Text>().text = getItem[i].getName();
            getItem[i].setItemImage(sbItem.transform);

            //Star表現を更新
            for (int s = 1; s <= 5; s++)
            {
                // Stars up to the item's rarity are opaque and the rest dimmed, so rarity 3 shows
                // three bright and two dim.
                if (s > getItem[i].rare)
                {
                    sbItem.transform.FindChild("star" + s).GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.3f);
                }
                else
                {
                    sbItem.transform.FindChild("star" + s).GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                }
            }
        }
    }
    /// <summary>
    /// Destroys every item box and its children in the backpack grid, then unloads unused assets
    /// and collects garbage.
    /// </summary>
    void deleteBackPackList()
    {
        //GridGroup内のItemboxをすべて削除
        foreach (Transform cont in pausePanel.transform.FindChild("backpack/Mask/GridGroup").gameObject.transform)
        {
            foreach (Transform s in cont.transform)
            {
                Destroy(s.gameObject);
            }
            Destroy(cont.gameObject);
        }
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public void clickGameOverShare()
    {
		// Shows the capture panel at full opacity with the game over screenshot as its thumbnail.
		capturePanel.active = true;
        capturePanel.GetComponent<CanvasGroup>().alpha = 1;
        setScreenShotThumbCapture();
     }

    public void clickShare()
    {
		shareAction(GM.message[33]);
    }

    public void resumeClick()
    {
        // Works only after time has actually stopped, so a tap during the opening fade is ignored.
        // The resume button is disabled to block a second tap.
        if (pause && Time.timeScale == 0)
        {
            pausePanel.transform.FindChild("resumeButton").GetComponent<Button>().interactable = false;
            deleteBackPackList();
            screenShotFiledelete();
            pauseBannerHide();
            canvasGroup = pausePanel.GetComponent<CanvasGroup>();
            LeanTween.value(gameObject, 1, 0, 0.3f).setIgnoreTimeScale(true).setOnUpdate(
                (float val) =>
                {
                    canvasGroup.alpha = val;
                }
                ).setOnComplete(resumeStart);
        }
    }

    public void resumeStart()
    {
			// Closes the pause panel and restarts time.
			viewButton.SetActive(true);
        pausePanel.active = false;
        pauseGame(false);
    }


    public void pausePanelFalse()
    {
        // Closes the pause panel, and outside super dimensions kills the player, which leads into
        // the game over flow.
        pausePanel.active = false;
        pauseGame(false);
        if (dungeonStates != 2){
			playerScript.dead();
		}
        Debug.Log("sinda");

    }

    public void pauseQuitClick()
    {
        // Asks for confirmation with a message that depends on the mode.
        if (!pause)
        {
            return;
        }
		string mes = string.Empty;
		if (dungeonStates == 2){
			mes = GM.message[244];
		}else{
			mes = GM.message[10];
		}
			mainConttoller.mainDialog.view((bool success) =>
			                               { if (success){ 
											 pause = false;
											 // In a super dimension, confirming ends it through
											 // the player script. Elsewhere it marks a self retire
											 // so the game over skips the revive offer. Declining
											 // pauses again.
											 if (dungeonStates == 2)
											{
									
										StartCoroutine(playerScript.endSD());

											LeanTween.value(gameObject, 1, 0, 0.3f).setIgnoreTimeScale(true).setOnUpdate(
												(float val) =>
											{
												canvasGroup.alpha = val;
											}
											).setOnComplete(pausePanelFalse);
											pauseBannerHide();
											screenShotFiledelete();
											}
									else
									{
										selfRetire = true;
										deleteBackPackList();
										screenShotFiledelete();
										pauseBannerHide();
										canvasGroup = pausePanel.GetComponent<CanvasGroup>();
										LeanTween.value(gameObject, 1, 0, 0.3f).setIgnoreTimeScale(true).setOnUpdate(
										(float val) =>
										{
											canvasGroup.alpha = val;
										}
										).setOnComplete(pausePanelFalse);
										}
		                                   } else { 
											 pauseGame(true);
		                                   } },mes);

    }
    public void retryClick()
    {
		// Rebuilds the current floor sequence from the start of nextFloorGenarateDungeon.
		viewButton.SetActive(true);
		screenShotFiledelete();
        gameCanvas.SetActive(false);
            nextFloorGenarateDungeon();
    }

    //*******************************************************
    public void resetOpening()
    {
        // Clears the dungeon's objects and destroys its component.
        newdungeon.destroyAll();
        Destroy(newdungeon);
        System.GC.Collect();
    }

    //ゲーム終了処理
    public void stopGameCouroutines()
    {
        // Stops every coroutine kept in the ring and all iTween and LeanTween animations on this
        // object and the blood and gold texts.
        for (int i = 0; i < coroutines.Length; i++)
        {
            if (coroutines[i] != null)
            {
                StopCoroutine(coroutines[i]);
            }
        }
        if (bloodtext != null)
        {
            iTween.Stop(bloodtext.gameObject);
        }
        if (panel_gold != null)
        {
            iTween.Stop(panel_gold.gameObject);
        }
        iTween.Stop(gameObject);
		if (bloodtext != null)
        {
            LeanTween.cancel(bloodtext.gameObject);
        }
        if (panel_gold != null)
        {
            LeanTween.cancel(panel_gold.gameObject);
        }
        LeanTween.cancel(gameObject);
    }

    public void resetGame()
    {
        // Tears down the floor's running state: coroutines, tweens, popups on the damage panel,
        // result panels and the short message. It calls destroyAll on the dungeon component, so it
        // must run before that component is destroyed.
        Debug.Log("resetGame");
        quitShortMessage();
        stopGameCouroutines();

        bosshpBar.SetActive(false);

        lightInitialize();
		
		if (nowViewShortMessage){
			StopCoroutine(coroutine);
			// Parks the message panel back at its hidden height at once.
			shortMessagePanel.transform.localPosition = new Vector3(0,200,0);
			nowViewShortMessage = false;
		}
		
        foreach (Transform n in damagePanel.transform)
        {
            Destroy(n.gameObject);
        }
        bomXY.Clear();
        clearPanel.active = false;
        gameOverPanel.active = false;
        pausePanel.active = false;
        nowPlaying = false;

        timeleft.SetActive(false);
        gameCanvas.transform.FindChild("shortMessageMask").gameObject.active = false;
		
		newdungeon.destroyAll();
		blackScreen.show(0.5f);
    }

    public void beforeReturnTown()
    {
		Debug.Log("リターン処理");
        // Raises the run counter, which isNight reads, and merges kill counts.
        GM.MyData.dungeonTimes++;
        checkDefeatMonster();
    }

    #region　町に帰ってきての処理
    //ゲームオーバーかダンジョンクリアの際のデータ処理


    
    public void checkDefeatMonster()
    {
        // Only states 1, 2 and 4 count kills. Each of the 60 monster counts is added to the
        // lasting total and to matching quests, capped at their goal, and the floor counts are
        // then zeroed so a second call adds nothing.
        if (dungeonStates == 1 || dungeonStates == 2 || dungeonStates == 4)
        {
            for (int i = 0; i < 60; i++)
            {
                GM.MyData.defeatedMonterCount[i] += newdungeon.defeatedMonterCountTemp[i];
                foreach (questSave qs in GM.MyData.myQuest)
                {
                    if (qs.monsterID == i)
                    {
                        qs.count += newdungeon.defeatedMonterCountTemp[i];
                        if (qs.count > qs.achieveNumber)
                        {
                            qs.count = qs.achieveNumber;
                        }
                    }
                }
            }
            for (int i = 0; i < 60; i++)
            {
                newdungeon.defeatedMonterCountTemp[i] = 0;
            }
        }
    }
    #endregion

    //pause
    int pauseCount;

    public void pauseGame(bool sw)
    {
        // The time scale is saved only when time is running, so pausing twice never stores 0 and
        // resume restores the last real speed.
        if (sw)
        {
            nowPlaying = false;
            pause = true;
            if (Time.timeScale != 0)
            {
                timescale = Time.timeScale;
                Time.timeScale = 0f;
            }
        }
        else
        {
            nowPlaying = true;
            pause = false;
            Time.timeScale = timescale;
        }
    }

    #region アイテム

    public void itemArrowClick()
    {
        // Fires an arrow from the player in the facing direction with double attack.
        if (GM.MyData.itemArrow > 0 && nowPlaying)
        {
            GameObject arrow = Instantiate(
                itemArrow, player.transform.position,
                Quaternion.identity) as GameObject;
            arrow.SendMessage("initialize", (int)playerScript.direction);
            arrow.SendMessage("setPlayerAttackPoint", attackPoint * 2);
            GM.MyData.itemArrow--;
            setItemsText();
            playSE(9);
        }
    }

    public void itemBomClick()
    {
        Debug.Log(bomXY.Count);
        // A bomb is placed on the player's cell only if none is there yet, and its cell is
        // recorded in bomXY.
        if (GM.MyData.itemBom > 0 && nowPlaying && !checkBOM(playerScript.x + playerScript.y * newdungeon.map.xsize))
        {
            bomXY.Add(playerScript.x + playerScript.y * newdungeon.map.xsize);
            GameObject arrow = Instantiate(
                itemBomball, player.transform.position,
                Quaternion.identity) as GameObject;
            arrow.SendMessage("initialize", (playerScript.x + playerScript.y * newdungeon.map.xsize));
            GM.MyData.itemBom--;
            setItemsText();
            playSE(7);
        }
    }

    bool checkBOM(int xy)
    {
        // True when the cell already holds a bomb.
        for (int i = 0; i < bomXY.Count; i++)
        {
            if (bomXY[i] == xy)
            {
                return true;
            }
        }
        return false;
    }

    public void bomXYclear(int xy)
    {
        // Removes the first entry for the cell.
        for (int i = 0; i < bomXY.Count; i++)
        {
            if (bomXY[i] == xy)
            {
                bomXY.Remove(bomXY[i]);
                return;
            }
        }
    }
    public void itemPotionClick()
    {
        // Heals 50 HP and uses one potion.
        if (GM.MyData.itemPotion > 0 && nowPlaying)
        {
            playerScript.cure(50);
            GM.MyData.itemPotion--;
            setItemsText();
            playSE(11);
        }
    }

    public void itemRedPotionClick()
    {
		// Adds 50 blood and cures poison.
		if (GM.MyData.itemBloodPotion > 0 && nowPlaying)
		{
			addBlood(50);
			playerScript.poisonView.GetComponent<poisonView>().curePoison();
			GM.MyData.itemBloodPotion--;
			setItemsText();
			playSE(11);
		}
	}

    public void itemBoxClick()
    {
		
        // Puts a box on the cell the player faces. Facing 180 is y + 1, 0 is y - 1, 90 is x + 1
        // and 270 is x - 1. It does not work in super dimensions.
        if (GM.MyData.itemBox > 0 && nowPlaying && !nowSuperDimension)
        {
			int xx = playerScript.x;
			int yy = playerScript.y;
			

			switch ((int)playerScript.direction)
			{
			    case 180:
				yy += 1;
				break;
			    case 270:
				xx -= 1;
				break;
			    case 90:
				xx += 1;
				break;
			    case 0:
				yy -= 1;
				break;
			}


			if (xx >= 0 && yy >= 0 && xx < newdungeon.map.xsize && yy < newdungeon.map.ysize)
            {
                // Pitfall cells count as walkable so a box can fill a hole. The cell must also be
                // free of monsters, or the blocked sound plays.
                bool walkable = newdungeon.map.walkable[xx + yy * newdungeon.map.xsize];
                if (newdungeon.map.pitfall[xx + yy * newdungeon.map.xsize])
                {
                    walkable = true;
                }
                if (walkable && newdungeon.map.monsterXY[xx + yy * newdungeon.map.xsize] == -1)
                {
                    // World position is (x * 1.6, 0, -y * 1.6). The new box checks at once for a
                    // pit and a switch under it.
                    newdungeon.boxes.Add(new box());
                    GameObject box = (GameObject)Instantiate(
                      (GameObject)Resources.Load("event/box0"),
                      new Vector3(xx * 1.6f, 0, yy * 1.6f * -1),
                      Quaternion.Euler(0f, 0f, 0f));
                    newdungeon.boxes[newdungeon.boxes.Count - 1] = box.GetComponent<box>();
                    newdungeon.boxes[newdungeon.boxes.Count - 1].initialize(xx, yy, 0, 0, 0);
                    GM.MyData.itemBox--;
                    setItemsText();
                    playSE(7);
					newdungeon.boxes[newdungeon.boxes.Count - 1].pitaFallCheck();
					newdungeon.boxes[newdungeon.boxes.Count - 1].checkSwitch(xx + yy * newdungeon.map.xsize);
                }else{
                    playSE(38);
                }
            }
        }
    }

    public void potalStoneClick()
    {
        // Starts the 5 second countdown that Update runs. No stone is used until gameClearGenerate
        // handles the clear.
        if (!nowPotalStone && GM.MyData.potalStone > 0)
        {
            playSE(22);
            GameObject portal = (GameObject)Instantiate(
                          (GameObject)Resources.Load("effects/portalParticle"),
                          new Vector3(playerScript.x * 1.6f, 0, playerScript.y * 1.6f * -1),
                          Quaternion.Euler(-90, 0, 0));
            // Named so potalStoneCancel can find and remove it.
            portal.name = "portalParticle";
            nowPotalStone = true;
            potalStoneTime = 0;
            itemPanel_potalStone.transform.FindChild("potalTimer").gameObject.SetActive(true);
            itemPanel_potalStone.transform.FindChild("potalTimer/Text").GetComponent<Text>().text = "5";
        }
    }

    public void potalStoneCancel()
    {
        // Stops the countdown and removes the portal effect.
        nowPotalStone = false;
        Destroy(GameObject.Find("portalParticle"));
        itemPanel_potalStone.transform.FindChild("potalTimer").gameObject.SetActive(false);
    }
	
	public void potalStonDone(bool stone)
	{
        // In state 5 it marks config 19 and leaves the super dimension. Elsewhere the floor ends
        // with a bonus and the portal animation.
        if (dungeonStates == 5)
        {
			GM.MyData.setConfig(19,1);
            returnSuperDimension();
        }
        else
        {
			setScreenShot();
			
			nowPlaying = false;
			// A portal stone scores floorLevel * 100, and the warp device also adds level * 50.
			// floorLevel 9 at level 12 gives 900 or 1500.
			if (stone)
			{
				addScore(floorLevel * 100);
				
			}else{
				addScore(floorLevel * 100 + level * 50);
			}
			viewButton.SetActive(false);
			
			
			playSE(47);
            playerScript.portalStoneAnime();
            StartCoroutine("potalAnimeEnd", stone);
        }
    }

    IEnumerator potalAnimeEnd(bool stone)
    {
        // Clears the floor one second after the animation starts.
        yield return new WaitForSeconds(1f);
        gameClearGenerate(stone);
    }

    #endregion

    #region 起動したイベントの実行
    public void actionEvent(eventAction ea)
    {
        // Runs one map event by action code. Jumps use 1-based table IDs (index ID - 1), and 0
        // means none. Jumped events run recursively, and every call ends with checkActiveEvents so
        // doors and floors follow flag changes.
        switch (ea.action)
        {
            case 3:
                #region メッセージ
                if (!newdungeon.dungeonClear)
                {
                    // option[3] is a condition flag (0 for none) that must equal option[4].
                    if (ea.option[3] == 0 || newdungeon.dungeonFlag[ea.option[3]] == ea.option[4])
                    {
                        playSE(25);
                        viewDialogue(ea, 0);
                    }
                }
                #endregion
                break;
            case 4:
                #region 会話イベント
                if (!newdungeon.dungeonClear)
                {
                    // option[6] replaces the question with message text.
                    if (ea.option[6] != 0)
                    {
                        ea.message[0] = GM.message[ea.option[6]];
                    }
                    viewDialogue(ea, 1);
                    playSE(25);
                }
                #endregion
                break;
            case 5:
                #region 取得アイテム
                // Collecting an active score item: option[0] times 100, before score scaling, so 4
                // gives 400, with the scaled value shown.
                if (ea.active)
                {
                    //取得済み
                    Destroy(ea.eventObj);
                    newdungeon.map.events[ea.xy] = 0;
                    ea.option[0] *= 100;
                    addScore(ea.option[0]);
                    playSE(12);
                    makeNumberPos(new Vector3(0, -10, 0), ((int)(ea.option[0] * (playerStatus.correctionScore / 100f))).ToString(), new Color(1f, 1f, 1f), false);
                    
                }
                else if (!newdungeon.map.walkable[ea.xy])
                {
                    // An item on a blocked cell moves under the player and spills 3 to 5 score
                    // items.
                    playSE(36);
                    Destroy(ea.eventObj);
                    newdungeon.map.events[playerScript.x + playerScript.y * newdungeon.map.xsize] = newdungeon.map.events[ea.xy];
                    newdungeon.map.events[ea.xy] = 0;
                    ea.xy = playerScript.x + playerScript.y * newdungeon.map.xsize;
                    ea.eventObj = (GameObject)Instantiate(
                        (GameObject)Resources.Load("treasure/kirakira"), new Vector3(playerScript.x * 1.6f, 0.5f, playerScript.y * 1.6f * -1),
                        Quaternion.Euler(0, 0, 0));
                    ea.option = new int[1];
                    ea.option[0] = Random.Range(3, 6);
                    makeScoreItem(ea);
                    ea.active = true;
                }
                #endregion
                break;
            case 7:
                #region 汎用フラグを立てる
                // option[2] non-zero adds it to the flag, and otherwise the flag is set to
                // option[1]. option[3] is a follow-up event.
                if (ea.option[0] != 0)
                {
					if (ea.option[2] != 0){
						newdungeon.dungeonFlag[ea.option[0]] += ea.option[2];
					}else{
						newdungeon.dungeonFlag[ea.option[0]] = ea.option[1];
					}
				}
				if (ea.option[3] != 0){
					actionEvent(newdungeon.eventTableData[ea.option[3] - 1].getEventNum());
				}
				#endregion
                break;
            case 8:
                #region 条件に対しイベントを飛ばす
                    // Compares flag option[0] with value option[2] using option[1] (0 equal, 1
                    // greater, 2 less), then jumps to option[3] on true or option[4] on false.
                    bool success = checkIF(ea.option[0], ea.option[1], ea.option[2]);
                    if (success)
                    {
                        if (ea.option[3] != 0)
                        {
                            actionEvent(
                            newdungeon.eventTableData[ea.option[3] - 1].getEventNum());
                        }
                    }
					else
					{
                        if (ea.option[4] != 0)
                        {
                            actionEvent(
                            newdungeon.eventTableData[ea.option[4] - 1].getEventNum());
                        }
					}
                #endregion
                break;
            case 9:
                #region	条件が整ったらjumpする
                // Jumps to option[4] only while the event is inactive.
                if (ea.option[4] != 0 && !ea.active)
                {
                    actionEvent(
                    newdungeon.eventTableData[ea.option[4] - 1].getEventNum());
                }
                #endregion
                break;
            case 10:
                #region 板扉
                break;
                #endregion
            case 14:
                #region 宝箱
                // Opens a chest once. option[0] 7 is gold of amount option[1], paid straight to
                // saved gold in state 0. Any other option[0] grants item kind option[0] - 1,
                // amount option[1].
                if (!ea.active)
                    {
						playSE(31);
                        Animator animation = ea.eventObj.transform.FindChild("cap").GetComponent<Animator>();
                        ea.active = true;
                       animation.SetBool("open", true);
                        shakeCamera(new Vector3(0.15f, 0.15f, 0.25f));
                        
                        if (ea.option[0] != 0)//item
                        {
                            addScore(100);
							if (ea.option[0] == 7){
								if (nowStartDungeon){
									GM.MyData.gold += ea.option[1];
									playSE(24);
									GameObject goldsPrefab = (GameObject)Resources.Load("UIparts/buyGolds");
		                                GameObject goldsText = Instantiate(goldsPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		                                goldsText.transform.localScale = new Vector3(1, 1, 1);
		                                goldsText.transform.parent = gameCanvas.transform;
		                                goldsText.GetComponent<buyGolds>().setPositionTownmap("+" + ea.option[1] + "G");
		                                mainConttoller.setStatus();

									
								}
									else{
									getGold(ea.option[1]);
								}
							}
							else if (!makeGetItem(new Vector3(0, 0, 0), ea.option[1], ea.option[0] - 1))
                            {
                                // A full item slot drops the contents instead, as a pickup event
                                // on the nearest free cell. Kinds 0, 1, 2, 4 and 5 map to pickup
                                // actions 38, 37, 39, 24 and 88.
                                int tresureSpawn = checkDropXY(playerScript.x, playerScript.y);
                                if (tresureSpawn != -1)
                                {
                                    switch (ea.option[0] - 1)
                                    {
                                        case 0:
                                            newdungeon.addEventTable(38, tresureSpawn, ea.option[1]);
                                            break;
                                        case 1:
                                            newdungeon.addEventTable(37, tresureSpawn, ea.option[1]);
                                            break;
                                        case 2:
                                            newdungeon.addEventTable(39, tresureSpawn, ea.option[1]);
                                            break;
                                        case 4:
                                            newdungeon.addEventTable(24, tresureSpawn, ea.option[1]);
                                            break;
                                        case 5:
                                            newdungeon.addEventTable(88, tresureSpawn, ea.option[1]);
                                            break;
                                    }
                                }
                            }
                        }
                        //item2
                        if (ea.option[6] != 0)//item
                        {
                            // option[6] also grants map drop item option[6] - 1. The option[4]
                            // jump runs before the option[2] flag is set.
                            makeGetDropItem(ea.option[6] - 1);
                        }
                        //jump
                        if (ea.option[4] != 0)
                        {
                            actionEvent(newdungeon.eventTableData[ea.option[4] - 1].getEventNum());
                        }
                        if (ea.option[2] != 0)
                        {
                            newdungeon.dungeonFlag[ea.option[2]] = ea.option[3];
                        }

                    }
                #endregion
                break;
            case 16:
                #region ワープ装置
                // option[1] 99 ends a super dimension. Otherwise play stops and, after a short
                // wait, portalWait clears the floor, directly when option[0] is 99 and after a
                // confirm dialog otherwise.
                if (ea.option[1] == 99)
                {
					GM.MyData.setConfig(19,1);
					returnSuperDimension();
                }
                else
                {
                        nowPlaying = false;
                    coroutines[coroutinesCounter()] = StartCoroutine("portalWait", ea.option[0]);
                }
                #endregion
                break;
            case 20:
                #region 落とし穴
                // Pitfall-type actions just mark the player to fall.
                playerScript.eventPitfall = true;
                    break;
                #endregion
            case 17:
                playerScript.eventPitfall = true;
                break;
            case 30:
                playerScript.eventPitfall = true;
                break;
            case 31:
                #region 即時回復
                // Instant refill: cures poison, adds option[0] blood and removes the object.
                addScore(100);
                playerScript.poisonView.GetComponent<poisonView>().curePoison();
                newdungeon.map.events[ea.xy] = 0;
                addBlood(ea.option[0]);
                Destroy(ea.eventObj);
                playSE(15);
                #endregion
                break;
            case 34:
                #region スイッチ(床スイッチ)
                // Floor switches do nothing while floating, unless option[5] is 99, which also
                // marks a switch without a model or sound.
                if (!magicFloat.nowOn || ea.option[5] == 99)
                {
                    Animator anim = new Animator();
                    if (ea.option[5] != 99)
                    {
                        playSE(37);
                        anim = ea.eventObj.transform.FindChild("switch").GetComponent<Animator>();
                    }

						// First step turns the switch on: option[4] non-zero adds to flag
						// option[0], otherwise the flag is set to option[1]. With option[4] 1,
						// three switches on one flag make 3.
						if (!ea.active)
						{
							if (ea.option[4] != 0)
							{
								newdungeon.dungeonFlag[ea.option[0]] += ea.option[4];
							}else{
								newdungeon.dungeonFlag[ea.option[0]] = ea.option[1];
							}
							if (ea.option[5] != 99){
                                anim.SetBool("onswitch", true);
							}
							ea.active = true;
							if (ea.option[6] != 0)
							{
								actionEvent(newdungeon.eventTableData[ea.option[6] - 1].getEventNum());
							}
						}
						else if (ea.option[3] == 1)
						{
							ea.active = false;
							if (ea.option[4] != 0)
							{
								newdungeon.dungeonFlag[ea.option[0]] -= ea.option[4];
							}else{
								newdungeon.dungeonFlag[ea.option[0]] = ea.option[2];
							}
							if (ea.option[5] != 99){
								anim.SetBool("onswitch", false);
							}
							if (ea.option[6] != 0)
							{
								actionEvent(newdungeon.eventTableData[ea.option[6] - 1].getEventNum());
							}
						}
                }
                #endregion
                break;
            case 35:
                #region レバースイッチ
				// Every lever sharing this event's original ID toggles together. The flag takes
				// option[1] when on and option[2] when off, and only the first follow-up event
				// found is queued, 0.6 seconds later.
				if (!leverMoving)
				{
					Animator anim;
					bool nowJump = false;
					playSE(37);
					for (int i = 0; i < newdungeon.leverSwitch.Count; i++)
					{
						if (ea.originalEventID == newdungeon.leverSwitch[i].originalEventID)
						{
							anim = newdungeon.leverSwitch[i].eventObj.
								transform.FindChild("lever").GetComponent<Animator>();
							if (!newdungeon.leverSwitch[i].active)
							{
								leverMoving = true;
								coroutines[coroutinesCounter()] = StartCoroutine(leverMovingEnd());
								anim.SetBool("onswitch", true);
								newdungeon.leverSwitch[i].active = true;
								newdungeon.dungeonFlag[newdungeon.leverSwitch[i].option[0]] = newdungeon.leverSwitch[i].option[1];
								if (newdungeon.leverSwitch[i].option[3] != 0 && !nowJump)
								{
									coroutines[coroutinesCounter()] = StartCoroutine(lateEvent(0.6f,
										newdungeon.eventTableData[newdungeon.leverSwitch[i].option[3] - 1].getEventNum()));
									nowJump = true;
								}
							}
							else
							{
								leverMoving = true;
								coroutines[coroutinesCounter()] = StartCoroutine(leverMovingEnd());
								newdungeon.leverSwitch[i].active = false;
								anim.SetBool("onswitch", false);
								newdungeon.dungeonFlag[newdungeon.leverSwitch[i].option[0]] = newdungeon.leverSwitch[i].option[2];
								if (newdungeon.leverSwitch[i].option[4] != 0 && !nowJump)
								{
									coroutines[coroutinesCounter()] = StartCoroutine(lateEvent(0.6f,
										newdungeon.eventTableData[newdungeon.leverSwitch[i].option[4] - 1].getEventNum()));
									nowJump = true;
								}
							}
						}
					}
				}
                #endregion
                break;
            case 38:
                #region 矢だまアイテム取得
                    // Item pickups are removed only when the slot had room.
                    if (makeGetItem(new Vector3(0, 0, 0), ea.option[0], 0))
                    {
                        addScore(50);
                        Destroy(ea.eventObj);
                        newdungeon.map.events[ea.xy] = 0;
                        playSE(26);
                    }
                #endregion
                break;
            case 37:
                #region 爆弾アイテム取得
                    if (makeGetItem(new Vector3(0, 0, 0), ea.option[0], 1))
                    {
                        addScore(50);
                        Destroy(ea.eventObj);
                        newdungeon.map.events[ea.xy] = 0;
                        playSE(26);
                    }
                #endregion
                break;
            case 39:
                #region 回復薬アイテム取得
                    if (makeGetItem(new Vector3(0, 0, 0), ea.option[0], 2))
                    {
                        addScore(50);
                        Destroy(ea.eventObj);

                        newdungeon.map.events[ea.xy] = 0;
                        playSE(26);
                    }
                #endregion
                break;
            case 24:
                #region 血薬アイテム取得
                    if (makeGetItem(new Vector3(0, 0, 0), ea.option[0], 4))
                    {
                        addScore(50);
                        Destroy(ea.eventObj);

                        newdungeon.map.events[ea.xy] = 0;
                        playSE(26);
                    }
                #endregion
                break;
            case 88:
                #region 箱アイテム取得
                    if (makeGetItem(new Vector3(0, 0, 0), ea.option[0], 5))
                    {
                        addScore(50);
                        Destroy(ea.eventObj);

                        newdungeon.map.events[ea.xy] = 0;
                        playSE(26);
                    }
                #endregion
                break;
            case 40:
                #region 鍵アイテム取得
                    // Keys are always taken.
                    addScore(50);
                    makeGetItem(new Vector3(0, 0, 0), ea.option[0], 3);
                    Destroy(ea.eventObj);

                    newdungeon.map.events[ea.xy] = 0;
                    playSE(26);
                #endregion
                break;
            case 41:
                #region 鍵付扉
                // With a key, the door opens, its cell becomes walkable, a key is used and
                // option[1] runs 0.6 seconds later. Without one, option[0] runs at once.
                if (!ea.active)
                    {
                        if (key > 0)
                        {
							playSE(31);
                            newdungeon.map.walkable[ea.xy] = true;
                            ea.active = true;
                        Animator anim = ea.eventObj.transform.FindChild("door1").
						GetComponent<Animator>();
						anim.SetBool("open", true);
						anim = ea.eventObj.transform.FindChild("door2").
							GetComponent<Animator>();
						anim.SetBool("open", true);
						
						
                        key--;
                        setItemsText();
							
						makeNumberPosITEM(new Vector3(0, 0, 0), "USE KEY", new Color(1f, 1f, 1f));
							
                            newdungeon.map.events[ea.xy] = 0;
                        if (ea.option[1] != 0)
                        {
                            coroutines[coroutinesCounter()] = StartCoroutine(lateEvent(0.6f, newdungeon.eventTableData[ea.option[1] - 1].getEventNum()));
                        }
                        }
                        else
                        {
                            if (ea.option[0] != 0)
                            {
                                actionEvent(newdungeon.eventTableData[ea.option[0] - 1].getEventNum());
                            }

                        }
                    }

                #endregion
                break;
            case 42:
                #region 落とし穴
				// Floor traps do nothing while floating.
				if (!magicFloat.nowOn)
				{
					playerScript.eventPitfall = true;
					ea.eventObj.SendMessage("playerOn");
    			}
                #endregion
                break;
            case 43:
                #region 血薬アイテム取得
                // Gives one blood potion and 200 score.
                addScore(200);
                playSE(13);
                makeGetItem(new Vector3(0, 0, 0), 1, 4);
                Destroy(ea.eventObj);
                newdungeon.map.events[ea.xy] = 0;
                #endregion
                break;
            case 44:
                #region 仕掛けメッセージ
                if (!newdungeon.dungeonClear)
                {
                    // Shows a short message and can set flag option[0] to option[1] and jump to
                    // option[3].
                    viewShortMessage(ea);
                    if (ea.option[0] != 0)
                    {
                        newdungeon.dungeonFlag[ea.option[0]] = ea.option[1];
                    }
                    if (ea.option[3] != 0)
                    {
                        actionEvent(
                        newdungeon.eventTableData[ea.option[3] - 1].getEventNum());
                    }
                }
                #endregion
                break;
			case 46:
                #region メッセージタイマー
                    Debug.Log(ea.active);
                    // An active timer starts its delayed action. option[5] then sets whether the
                    // next trigger does the same, with 0 making it inactive.
                    if (ea.active)
                    {
                        coroutines[coroutinesCounter()] = StartCoroutine(timerEvent(ea.option[0] / 10f, ea));
                    }
                        if (ea.option[5] == 0){
							ea.active = false;
						}else{
							ea.active = true;
						}
                #endregion
                break;
            case 49:
                #region 次のフロアへ
                // Goes down a floor 0.15 seconds later if alive.
                if (playerStatus.hp > 0)
                {
			        addScore(500);
                    playSE(48);
                    nowPlaying = false;
                    coroutines[coroutinesCounter()] = StartCoroutine("nextFloorWait");
                }
                #endregion
                break;
            case 52:
                #region 破壊可能オブジェクト
                ea.eventObj.GetComponent<brokable>().broke();
                #endregion
                break;
			case 53:
				setAchievement(ea.message[0],ea.option[0]);
				break;
			case 54:
			case 55:
				break;
			case 57:
				#region ぴったりダメージ
				// option[0] is a sound, option[1] a shake of option[1] tenths of a second, [2] and
				// [3] a flag and value, [4] a jump, and non-zero [5] an exclamation mark over the
				// player.
				if (ea.option[0] != 0){
					playSE(ea.option[0]);
				}
				if (ea.option[1] != 0){
					shakeCamera(new Vector3(0.15f, 0.15f, ea.option[1]/10f));
				}

				if (ea.option[2] != 0){
					newdungeon.dungeonFlag[ea.option[2]] = ea.option[3];
				}
				if (ea.option[4] != 0){
					actionEvent(newdungeon.eventTableData[ea.option[4] - 1].getEventNum());
				}
				if (ea.option[5] != 0)
                    {
						
						GameObject exclamation = Instantiate(
								(GameObject)Resources.Load("UIparts/exclamation"),
								new Vector3(0, 0.1f, 0f), Quaternion.identity) as GameObject;
						exclamation.transform.parent = UI3DCanvas.transform;
						exclamation.SendMessage("initializePlayer",player);

                    }
				#endregion
				break;
			case 58:
				#region モンスター休眠状態を解除する
				// Passes option[0] to every living monster's hibernation check.
				for (int i = 0 ; i < newdungeon.monster.Count ; i++){
					if (newdungeon.monster[i] != null){
						newdungeon.monster[i].CheckHibernation(ea.option[0]);
					}
				}
				
				if (ea.option[1] != 0){
					playSE(ea.option[1]);
				}
				#endregion
				break;
			case 59:
				#region IF系の判定
				// Picks a value to compare: HP and time as whole percentages (30 of 120 HP gives
				// 25), item counts from player status, keys, gold, level or score. Codes with no
				// case compare -1. The result branches to option[3] or option[4].
				int comp = -1;
				switch (ea.option[0]){
					case 0://HP
						comp = (int)(((float)playerStatus.hp / playerStatus.maxhp) * 100);
						break;
					case 1:
						comp = (int)((dungeonTime / dungeonTimeMax) * 100);
						break;
					case 2:
						comp = playerStatus.itemArrow;
						break;
					case 3://爆弾
						comp = playerStatus.itemBom;
						break;
					case 4://回復薬
						comp = playerStatus.itemPotion;
						break;
					case 5:
						comp = key;
						break;
					case 6:
						comp = GM.MyData.gold;
						break;
					case 8:
						comp = level;
						break;
					case 9:
						comp = score;
						break;
				}
				
                    success = checkIFparam(comp, ea.option[1], ea.option[2]);
                    if (success)
                    {
                        if (ea.option[3] != 0)
                        {
                            actionEvent(
                            newdungeon.eventTableData[ea.option[3] - 1].getEventNum());
                        }
                    }
					else
					{
                        if (ea.option[4] != 0)
                        {
                            actionEvent(
                            newdungeon.eventTableData[ea.option[4] - 1].getEventNum());
                        }
					}
				#endregion
				    break;
			case 62:
				#region 複数Jump
				// Runs up to seven jumps from option[0] to option[6], stopping at the first 0.
				for (var o = 0; o <= 6 ; o++)
				{
				if (ea.option[o] != 0)
                        {
                            actionEvent(
                                newdungeon.eventTableData[ea.option[o] - 1].getEventNum());
                        }else{
							break;
						}
				}
				#endregion
                    break;
			case 64:
				#region 即時ダメージ
				
				// option[0] sets HP to that percentage of max, and option[1] deals that much
				// damage through the player script.
				if (ea.option[0] != 0){
					playerStatus.hp = (int)(playerStatus.maxhp * (ea.option[0]/100f));
				shakeCamera(new Vector3(0.15f, 0.15f, 0.25f));
                playSE(17);
				}
				if (ea.option[1] != 0){
					newdungeon.playerScript.attackedFromMonster(ea.option[1]);
				shakeCamera(new Vector3(0.15f, 0.15f, 0.25f));
                playSE(17);
				}
				#endregion
				break;
			case 66:
				Debug.Log("即ゲームオーバー");
				playerScript.dead();
				break;
			// Sends intensity, colour, ambient colour, time and extra values to changeLight in the
			// order the event stores them.
			case 67:
				#region 周囲を明るくする
				//Intensity//Color
            changeLight(ea.option[0],ea.message[0],ea.option[1],ea.message[1],
				ea.option[2],ea.option[3],ea.option[4]);
                #endregion
				break;
			case 69:
				#region 何かを入手する
				// Grants option[1] of what option[0] selects. 4 changes saved gold directly,
				// clamped at 0, and refreshes the town or dungeon status. 6 adds score, and 7 sets
				// portal stones to 1.
				switch (ea.option[0])
		                {
		                    case 0:
							//arrow
		                        makeGetItem(new Vector3(0, 0, 0), ea.option[1], 0);
		                        break;
		                    case 1:
							//bom
		                        makeGetItem(new Vector3(0, 0, 0), ea.option[1], 1);
		                        break;
		                    case 2:
							//potion
		                        makeGetItem(new Vector3(0, 0, 0), ea.option[1], 2);
		                        break;
		                    case 3:
							//key
		                        makeGetItem(new Vector3(0, 0, 0), ea.option[1], 3);
		                        break;
		                    case 4:
		                        GM.MyData.gold += ea.option[1];
								if (GM.MyData.gold < 0){
									GM.MyData.gold = 0;
								}
								Debug.Log(dungeonStates);
						if (dungeonStates == 0){
							mainConttoller.setStatus();	
						}else{
							setStatus();
						}


		                        break;
		                    case 5:
							//blood potion
		                        makeGetItem(new Vector3(0, 0, 0), ea.option[1], 4);
		                        break;
		                    case 6:
							//score
		                        addScore(ea.option[1]);
					                makeNumberPos(new Vector3(0, -10, 0), ea.option[1].ToString(), new Color(1f, 1f, 1f), false);
		                        break;
							case 7:
								//脱出道具
								GM.MyData.potalStone = 1;
								setItemsText();
								break;
		                }
				#endregion
				break;
			case 70:
				#region デコレーションアイテム取得
				Destroy(ea.eventObj);
                    newdungeon.map.events[ea.xy] = 0;
					// Decorations give 100, 200 or 300 before scaling and can increase flag
					// option[1].
					int decoScore = (int)((100 + Random.Range(0, 3) * 100) * (playerStatus.correctionScore/100f));
					addScore(decoScore);
                    playSE(12);
                    makeNumberPos(new Vector3(0, -10, 0), decoScore.ToString(), 
                        new Color(1f, 1f, 1f), false);
					
					if (ea.option[1] != 0)
					{
						newdungeon.dungeonFlag[ea.option[1]] ++;
					}
				#endregion
				break;
			case 71:
				break;
			case 72:
				#region //ダンジョン間移動
				quitShortMessage();
				// option[1] 0 enters dungeon option[0], and otherwise boss floor option[0].
				if (ea.option[1] == 0)
				{
					mainConttoller.enterDungeon(ea.option[0]);
				}
				else
				{
					mainConttoller.enterBoosFloor(ea.option[0]);
				}
				#endregion
				break;
			case 73:
				#region //1Time GameConfig次:0.未チェック　1:済み
				// Sets game config option[0] to option[1].
				GM.MyData.setConfig(ea.option[0],ea.option[1]);
				#endregion
				break;
			case 74:
				#region 指定したGameConfigをチェックする
		            // Compares config option[0], default option[5], using option[1] and option[2],
		            // then jumps to option[3] on true or option[4] on false.
		            success = checkIFparam(GM.MyData.getConfig(ea.option[0],ea.option[5]), ea.option[1], ea.option[2]);
                    if (success)
                    {
                        if (ea.option[3] != 0)
                        {
                            actionEvent(
                            newdungeon.eventTableData[ea.option[3] - 1].getEventNum());
                        }
                    }
					else
					{
                        if (ea.option[4] != 0)
                        {
                            actionEvent(
                            newdungeon.eventTableData[ea.option[4] - 1].getEventNum());
                        }
					}
				#endregion
		            break;
				case 75:
				#region タウン特殊クエ
				// Opens a town feature chosen by option[0]: drink, gold purchase, item shop
				// option[1], smith, quest board 0 or 1, or the tutorial.
				switch (ea.option[0])
                {
                    case 0:
						barDrinking();
                        break;
                    case 3:
						mainConttoller.frontCanvas.transform.FindChild("purchacePanel")
										.GetComponent<purchase>().showPurchaseGold();
                        break;
					case 4:
						mainConttoller.frontCanvas.transform.FindChild("itemShop")
										.GetComponent<itemShop>().showItemShop(ea.option[1]);
                        break;
                    case 5:
						mainConttoller.frontCanvas.transform.FindChild("blackSmith").GetComponent<blacksmith>().show();
                        break;
                    case 6:
						questBoard.GetComponent<questBoard>().showQuestBoard(0);
                        break;
					case 7:
						questBoard.GetComponent<questBoard>().showQuestBoard(1);
                        break;
					case 8:
						startTutrial();
						Debug.Log("TUTRIAL");
                        break;
                }
				#endregion
				break;
					case 78:
				#region ワープ
				playerScript.warpTo(ea.option[0],ea.option[1],ea.option[2]);
						playSE(15);
				#endregion
				break;
							case 79:
				#region ワープID
				// The z of this cell's warpXY entry is the index of the destination entry.
				playerScript.warpToID(newdungeon.warpXY[(int)newdungeon.warpXY[ea.xy].z],ea.option[1]);
						playSE(15);
				#endregion
				break;
							case 82:
				#region 外部リンクを開く
				// Opens the link text in message[0] with the platform.
				Application.OpenURL(ea.message[0]);
				#endregion
				break;
			case 84:
				#region ダンジョン生成
					quitShortMessage();
					nowPlaying = false;
					// Starts a generated dungeon with settings taken from options and messages.
					// Play stops first.
					mainConttoller.enterGenerateDungeon(
					                                    ea.option[8],ea.option[0],
                                                      ea.option[5],ea.option[6],
                                                      ea.option[7],ea.message[0],
					                                    ea.message[1],ea.option[4],ea.option[9]);
				#endregion
				break;
            case 85:
                #region 所持アイテムを入手
                    // 85 grants map drop item option[1], and 86 recovers items lost on a previous
                    // death.
                    addScore(100);
                    makeGetDropItem(ea.option[1]);
                    Destroy(ea.eventObj);
                    newdungeon.map.events[ea.xy] = 0;
                    playSE(26);
                #endregion
                break;
            case 86:
                #region 所持アイテムを全滅させて入手
                    addScore(100);
                    makeGetDeadDropItem();
                    Destroy(ea.eventObj);
                    newdungeon.map.events[ea.xy] = 0;
                    playSE(24);
                #endregion
                break;

            case 89:
                #region スーパーディメンションへ転移
                //デバッグコンフィグ
                if (ea.option[0] != 0 && GM.DEBUG)
                {
                    // Debug builds with option[0] set jump straight into a direct super dimension
                    // built from options 0 and 1. Otherwise HP is recorded and the super dimension
                    // entry starts.
                    resetOpening();
                    mainConttoller.BottomBannerShow(false);
                    mainConttoller.nowButtonPressed = false;
                    LeanTween.cancelAll(false);
                    System.GC.Collect();
                    dungeonList drl = new dungeonList();
                    drl.id = 10;
                    drl.name = string.Empty;
                    drl.mapTable = 1;
                    drl.mapData = ea.option[0];
                    drl.eventTable = ea.option[1];
                    startDungeon(drl,-99);
                }
                else
                {
                    lastHPbeforeSD = playerStatus.hp;
                    superDimension();
                }
                #endregion
                break;
            case 90:
                #region スーパーディメンション用アイテム出現
                // Opens a super dimension chest once. Outside direct entry it grants a new random
                // item, and in direct entry it shows message 246. clearSD is set so the end event
                // records the clear.
                if (!ea.active)
                    {
		                playSE(31);
						if (newdungeon.map.dropItem == null){
							newdungeon.map.dropItem = new List<item>();
						}
                        Animator anim = ea.eventObj.transform.FindChild("cap").GetComponent<Animator>();
                        ea.active = true;
                        anim.SetBool("open", true);
                        shakeCamera(new Vector3(0.15f, 0.15f, 0.25f));
						if (!nowDirectSD){
							newdungeon.map.dropItem.Add(new item(floorLevel,Random.Range(30,75),Random.Range(0,4),genID));
							makeGetDropItem(newdungeon.map.dropItem.Count - 1);
						}else{
							GameObject levelup = (GameObject)Resources.Load("UIparts/levelUp");
							GameObject levelupText = Instantiate(levelup, new Vector3(0, 0.1f, 0f), Quaternion.identity) as GameObject;
							levelupText.transform.parent = damagePanel.transform;
							levelupText.GetComponent<levelUP>().setPosition(new Vector3(0, GM.ScreenHeight / 2f * -1, 0f), GM.message[246], 100);
						}
						clearSD = true;
                        if (ea.option[0] != 0)//jumpevent
                        {
                            actionEvent(
                            newdungeon.eventTableData[ea.option[0] - 1].getEventNum());
                        }
					// In state 2 the last dropped item is kept as the super dimension reward.
					if (dungeonStates == 2)
					{
                newdungeon.tempSDitem = newdungeon.map.dropItem[newdungeon.map.dropItem.Count - 1];
						Debug.Log("ITEM " + newdungeon.tempSDitem.getName());
					}
                    }
                #endregion
                break;
        case 91:
                #region スーパーディメンション終了用
				// Records the clear only if the chest was opened, then leaves.
				if (clearSD){
					GM.MyData.clearSDdungeon(dungeonData.id);
				}

				returnSuperDimension();
                #endregion
                break;
            case 92:
                #region ダイイングメッセージ文字列出す
                    if (!newdungeon.dungeonClear)
                    {
                        makeDyingMessage(ea);
                    }
                #endregion
                break;
            case 93:
                #region スタッフフォト落す
                // Drops a new item built from option[1] into the backpack, removes the object and
                // can jump to option[0].
                if (newdungeon.map.dropItem == null)
                    {
                        newdungeon.map.dropItem = new List<item>();
                    }
                    newdungeon.map.dropItem.Add(new item(ea.option[1],-1));
                    makeGetDropItem(newdungeon.map.dropItem.Count - 1);
                    Destroy(ea.eventObj);
                    newdungeon.map.events[ea.xy] = 0;
					
					if (ea.option[0] != 0)//jumpevent
                        {
                            actionEvent(
                            newdungeon.eventTableData[ea.option[0] - 1].getEventNum());
                        }
					
					if (dungeonStates == 2)
					{
                newdungeon.tempSDitem = newdungeon.map.dropItem[newdungeon.map.dropItem.Count - 1];
						Debug.Log("ITEM " + newdungeon.tempSDitem.getName());
					}
                #endregion
                break;

			case 94:
				// message[0] is a comma list of event IDs, and config option[0] picks one.
				// 12,15,20 with config 1 runs 15, and a config past the end does nothing.
				string[] jumpTexts = ea.message[0].Split(',');
				List<int> jumpIDs = new List<int>();
				foreach (var item in jumpTexts)
				{
					jumpIDs.Add(int.Parse(item));
				}

				if (jumpIDs.Count > GM.MyData.getConfig(ea.option[0], 0))
				{
					actionEvent(newdungeon.eventTableData[jumpIDs[GM.MyData.getConfig(ea.option[0], 0)] - 1].getEventNum());
				}
				jumpTexts = null;
				jumpIDs = null;
				break;
			case 95://getItemType
				addScore(150);
                    makeGetDropItem(ea.option[0] - 1);
                    Destroy(ea.eventObj);
                    newdungeon.map.events[ea.xy] = 0;
                    playSE(26);
				break;
			case 96:
                    // Adds option[0] to saved gold and refreshes the town status.
                    playSE(24);
                    newdungeon.map.events[ea.xy] = 0;
						GM.MyData.gold += ea.option[0];
				mainConttoller.setStatus();
				break;
            case 97:
                #region 上限の増減
                // Changes cap option[0] by option[1].
                maxItemChange(ea.option[0], ea.option[1]);
                playSE(22);
                #endregion
                break;
            case 98:
                #region 爆弾装備アイテム取得
                addScore(150);
                makeGetDropItem(ea.option[0] - 1);
                Destroy(ea.eventObj);
                newdungeon.map.events[ea.xy] = 0;

                playSE(26);
                #endregion
                break;
            case 100:
                #region 時間によってメッセージ変える
                // Night runs option[1] and day runs option[0].
                if (isNight())
                {
                    actionEvent(
                       newdungeon.eventTableData[ea.option[1] - 1].getEventNum());
                }
                else
                {
                    actionEvent(
                        newdungeon.eventTableData[ea.option[0] - 1].getEventNum());
                }
                #endregion
                break;
            case 104:
                #region Boss
				// Wakes the boss if present.
				if (newdungeon.bosstemp != null){
					newdungeon.bosstemp.GetComponent<bossController>().CheckHibernation();
				}
                #endregion
                break;
            case 105:
                #region モンスター撃破数によって飛ばす
                // Jumps to option[2] if monster option[0] was defeated at least option[1] times in
                // total, and otherwise to option[3].
                if (GM.MyData.defeatedMonterCount[ea.option[0]] >= ea.option[1])
                {
                    if (ea.option[2] != 0)
                    {
                        actionEvent(
                        newdungeon.eventTableData[ea.option[2] - 1].getEventNum());
                    }
                }
                else
                {
                    if (ea.option[3] != 0)
                    {
                        actionEvent(
                            newdungeon.eventTableData[ea.option[3] - 1].getEventNum());
                    }
                }
                #endregion
                break;
            case 107:
                #region チュートリアルの説明を表示
				
				// Sets a flag, then shows the tutorial.
				if (ea.option[1] != 0)
                    {
                        newdungeon.dungeonFlag[ ea.option[1]] = ea.option[2];
                    }
                viewTutrial(ea);
                #endregion
                break;
			case 108:
				#region 説明用アイテムにハイライトする矢印
				// Points a tutorial arrow at an item button, the view button or the rotate button,
				// chosen by option[0]. If the target already has an arrow named al, arrowParent
				// stays the empty object made here, which the new arrow attaches to.
				GameObject arrowParent = new GameObject();
				Vector2 arrowPos = new Vector2();
				switch (ea.option[0])
				{
				    case 0:
					if (mainConttoller.frontCanvas.transform.FindChild("itemPanel/potion/al") == null)
					{
						arrowParent = HUD.transform.FindChild("itemPanel/potion").gameObject;
						arrowPos = new Vector2(0f,100f);
					}
					break;
				    case 1:
					if (mainConttoller.frontCanvas.transform.FindChild("itemPanel/bloodpotion/al") == null)
					{
						arrowParent = HUD.transform.FindChild("itemPanel/bloodpotion").gameObject;
						arrowPos = new Vector2(0f,100f);
					}
					break;
				    case 2:
					if (mainConttoller.frontCanvas.transform.FindChild("itemPanel/bom/al") == null)
					{
						arrowParent = HUD.transform.FindChild("itemPanel/bom").gameObject;
						arrowPos = new Vector2(0f,100f);
					}
					break;
				    case 3:
					if (mainConttoller.frontCanvas.transform.FindChild("itemPanel/arrow/al") == null)
					{
						arrowParent = HUD.transform.FindChild("itemPanel/arrow").gameObject;
						arrowPos = new Vector2(0f,100f);
					}
					break;
				    case 4:
					if (mainConttoller.frontCanvas.transform.FindChild("itemPanel/box/al") == null)
					{
						arrowParent = HUD.transform.FindChild("itemPanel/box").gameObject;
						arrowPos = new Vector2(0f,100f);
					}
					break;
						case 5:
					if (mainConttoller.frontCanvas.transform.FindChild("viewButton/al") == null)
					{
						arrowParent = mainConttoller.frontCanvas.transform.FindChild("viewButton").gameObject;
						arrowPos = new Vector2(-3f,106f);
					}
					break;
					case 6:
					if (mainConttoller.frontCanvas.transform.FindChild("viewButton/viewRotButton/al") == null)
					{
						arrowParent = mainConttoller.frontCanvas.transform.FindChild("viewButton/viewRotButton").gameObject;
						arrowPos = new Vector2(-110f,-8f);
					}
					break;
					case 7:
					if (mainConttoller.frontCanvas.transform.FindChild("itemPanel/potal/al") == null)
					{
						arrowParent = HUD.transform.FindChild("itemPanel/potal").gameObject;
						arrowPos = new Vector2(0f,100f);
					}
					break;
				}
					
					GameObject arrow = (GameObject)Instantiate(
								(GameObject)Resources.Load("tutrials/tutrialArrow"),
								new Vector3(0, 0, 0), Quaternion.identity);
            		arrow.transform.SetParent(arrowParent.transform);
					arrow.name = "al";
					arrow.GetComponent<RectTransform>().anchoredPosition = arrowPos;
                    if (ea.option[1] != 0)
                    {
					actionEvent(newdungeon.eventTableData[ea.option[1] - 1].getEventNum());
                    }
				
				#endregion
				break;
			case 109:
				#region Jumpディレイつける
                // Runs event option[1] after option[0] tenths of a second.
                coroutines[coroutinesCounter()] = StartCoroutine(lateEvent(ea.option[0] / 10f, newdungeon.eventTableData[ea.option[1] - 1].getEventNum()));
				#endregion
				break;
			case 110:
				#region バーチャルパッドの表示・非表示
				// Shows or hides the virtual pad and stores the choice in PlayerPrefs.
				if (ea.option[0] == 0){
    				GM.virtualPad = false;
				}else{
					GM.virtualPad = true;
				}
				PlayerPrefs.SetInt("virtualPad",(GM.virtualPad?1:0));
        		playerScript.VirtualPad.SetActive(GM.virtualPad);
				#endregion
				break;
			case 111:
				#region 大きい箱を位置の情報をリセットして出現位置に戻す
				// Returns box boxID plus option[0] to its start position.
				GameObject.Find("boxID" + ea.option[0]).GetComponent<box>().resetPosition();
				#endregion
				break;
			case 112:
				#region ダンジョンの動作を止める
				// option[0] 0 freezes play and anything else resumes it.
				nowPlaying = (ea.option[0] == 0)?false:true;
				#endregion
				break;
			case 999:
					// Coin event from endAdmonAward: removes the object and pays option[0] gold.
					Destroy(ea.eventObj);
					playSE(24);
					newdungeon.map.events[ea.xy] = 0;
					getGold(ea.option[0]);
				break;
            default:
                break;
        }
        checkActiveEvents();
    }
    #endregion

    IEnumerator nextFloorWait()
    {
        // Waits 0.15 seconds, then goes down a floor.
        yield return new WaitForSeconds(0.15f);
        nextFloorGenarateDungeon();
    }

    IEnumerator portalWait(int op)
    {
        yield return new WaitForSeconds(0.15f);
        // 99 clears without asking, and otherwise a confirm dialog either clears or resumes play.
        if (op == 99)
        {
            potalStonDone(false);
        }
        else
        {
            mainConttoller.mainDialog.view((bool success) =>
			                               { if (success){
                potalStonDone(false);
                                           } else { 
                nowPlaying = true;
                }
			                               },GM.message[13]);
        }
    }

    //イカダ用イベントアクション
    public void raftActionEvent(eventAction ea)
    {
        // Raft events use their own codes: 15 jumps on a flag test, 18 sets or adds a flag and can
        // jump, and 43 gives a blood potion.
        switch (ea.action)
        {

            case 15:
                #region 条件に対しイベントを飛ばす
                    bool success = checkIF(ea.option[0], ea.option[1], ea.option[2]);
                    if (success)
                    {
                        if (ea.option[3] != 0)
                        {
                            actionEvent(
                            newdungeon.eventTableData[ea.option[3] - 1].getEventNum());
                        }
                    }
					else
					{
                        if (ea.option[4] != 0)
                        {
                            actionEvent(
                            newdungeon.eventTableData[ea.option[4] - 1].getEventNum());
                        }
					}
                #endregion
                break;
            case 18:
                #region 汎用スイッチを起動
                if (ea.option[0] != 0)
                {
					if (ea.option[2] != 0){
						newdungeon.dungeonFlag[ea.option[0]] += ea.option[2];
					}else{
						newdungeon.dungeonFlag[ea.option[0]] = ea.option[1];
					}
				}
				
				if (ea.option[3] != 0){
					actionEvent(newdungeon.eventTableData[ea.option[3] - 1].getEventNum());
				}
				#endregion
                break;

            case 43:
                #region 血薬アイテム取得
                addScore(200);
                playSE(13);
                makeGetItem(new Vector3(0, 0, 0), 1, 4);
                Destroy(ea.eventObj);
                newdungeon.map.events[ea.xy] = 0;
                #endregion
                break;
        }
        checkActiveEvents();
    }

    IEnumerator leverMovingEnd()
	{
		// Unlocks levers half a second after they move.
		yield return new WaitForSeconds(0.5f);
		leverMoving = false;
	}

    IEnumerator lateEvent(float time, eventAction ea)
    {
        // Runs an event after a delay. Handles are kept in the ring so teardown cancels them.
        yield return new WaitForSeconds(time);
        actionEvent(ea);
    }

    IEnumerator timerEvent(float time, eventAction ea)
    {
        yield return new WaitForSeconds(time);
		// After the wait, flag option[2] is set to option[3] and/or increased by option[4], then
		// option[1] runs.
		if (ea.option[3] != 0)
		{
        newdungeon.dungeonFlag[ea.option[2]] = ea.option[3];
		}
		if (ea.option[4] != 0){
			newdungeon.dungeonFlag[ea.option[2]] += ea.option[4];
		}

        if (ea.option[1] != 0)
        {
            actionEvent(
                newdungeon.eventTableData[ea.option[1] - 1].getEventNum());
        }
        
    }

    public void checkActiveEvents()
    {
        // Re-evaluates flag-driven map objects after any event. Action 9 opens when its condition
        // holds and closes only if barrierCheck finds the cell empty. Actions 17 and 30 raise or
        // lower floors, with 0.6 second follow-ups.
        for (int i = 0; i < newdungeon.activeEvents.Count; i++)
        {
            bool actionOn;
            Animator anim;
            switch (newdungeon.activeEvents[i].action)
            {
                case 9:
                    #region ダンジョン情報を参照して、扉を開閉する
                    actionOn = checkIF(newdungeon.activeEvents[i].option[0],
                                       newdungeon.activeEvents[i].option[1],
                                       newdungeon.activeEvents[i].option[2]);
                    if (actionOn && !newdungeon.activeEvents[i].active)
                    {
                        if (newdungeon.activeEvents[i].eventObj.transform.FindChild("door") != null)
                        {
					anim = newdungeon.activeEvents[i].eventObj.transform.FindChild("door").GetComponent<Animator>();
				anim.SetBool("open", true);
				}else{
					anim = newdungeon.activeEvents[i].eventObj.transform.FindChild("door1").
						GetComponent<Animator>();
					anim.SetBool("open", true);
					anim = newdungeon.activeEvents[i].eventObj.transform.FindChild("door2").
						GetComponent<Animator>();
					anim.SetBool("open", true);
				
				}
                        newdungeon.activeEvents[i].active = true;

                        newdungeon.map.walkable[newdungeon.activeEvents[i].xy] = true;

						// option[5] 0 adds sound and shake.
						if (newdungeon.activeEvents[i].option[5]== 0){
                            playSE(31);
							shakeCamera(new Vector3(0.15f, 0.15f, 0.25f));
						}
                    }
                    else if (!actionOn && newdungeon.activeEvents[i].active && !barrierCheck(newdungeon.activeEvents[i].xy))
                    {
                        if (newdungeon.activeEvents[i].eventObj.transform.FindChild("door") != null)
                        {
					anim = newdungeon.activeEvents[i].eventObj.transform.FindChild("door").GetComponent<Animator>();
				anim.SetBool("open", false);
				}else{
					anim = newdungeon.activeEvents[i].eventObj.transform.FindChild("door1").
						GetComponent<Animator>();
					anim.SetBool("open", false);
					anim = newdungeon.activeEvents[i].eventObj.transform.FindChild("door2").
						GetComponent<Animator>();
					anim.SetBool("open", false);
				
				}
                        newdungeon.activeEvents[i].active = false;
                        newdungeon.map.walkable[newdungeon.activeEvents[i].xy] = false;
						if (newdungeon.activeEvents[i].option[5]== 0){
                            playSE(31);
							shakeCamera(new Vector3(0.15f, 0.15f, 0.25f));
						}
                    }
                    #endregion
                    break;
                case 17:
                    #region 潜入状態の変更
                    actionOn = checkIF(newdungeon.activeEvents[i].option[0],
                                       newdungeon.activeEvents[i].option[1],
                                       newdungeon.activeEvents[i].option[2]);
                    if (actionOn)
                    {
                        if (!newdungeon.activeEvents[i].active)
                        {
                            newdungeon.activeEvents[i].eventObj.SendMessage("upFloor");
                            newdungeon.activeEvents[i].active = true;
                            if (newdungeon.activeEvents[i].option[4] != 0)
                            {
                                coroutines[coroutinesCounter()] = StartCoroutine(lateEvent(0.6f,
                                    newdungeon.eventTableData[newdungeon.activeEvents[i].option[4] - 1].getEventNum()));
                            }
                        }
                    }
                    else if (newdungeon.activeEvents[i].active)
                    {
                        newdungeon.activeEvents[i].eventObj.SendMessage("downFloor");
                        newdungeon.activeEvents[i].active = false;
                        if (newdungeon.activeEvents[i].option[5] != 0)
                        {
                            coroutines[coroutinesCounter()] = StartCoroutine(lateEvent(0.6f,
                                newdungeon.eventTableData[newdungeon.activeEvents[i].option[5] - 1].getEventNum()));
                        }
                    }
                    #endregion
                    break;
                case 30:
                    #region 潜入状態の変更2
                    actionOn = checkIF(newdungeon.activeEvents[i].option[0],
                                       newdungeon.activeEvents[i].option[1],
                                       newdungeon.activeEvents[i].option[2]);
                    if (actionOn)
                    {
                        if (!newdungeon.activeEvents[i].active)
                        {
                            newdungeon.activeEvents[i].eventObj.SendMessage("downFloor");

                            newdungeon.activeEvents[i].active = true;
                            if (newdungeon.activeEvents[i].option[4] != 0)
                            {
                                coroutines[coroutinesCounter()] = StartCoroutine(lateEvent(0.6f,
                                    newdungeon.eventTableData[newdungeon.activeEvents[i].option[4] - 1].getEventNum()));
                            }
                        }
                    }
                    else if (newdungeon.activeEvents[i].active)
                    {
                        newdungeon.activeEvents[i].eventObj.SendMessage("upFloor");

                        newdungeon.activeEvents[i].active = false;
                        if (newdungeon.activeEvents[i].option[5] != 0)
                        {
                            coroutines[coroutinesCounter()] = StartCoroutine(lateEvent(0.6f,
                                newdungeon.eventTableData[newdungeon.activeEvents[i].option[5] - 1].getEventNum()));
                        }
                    }

                    #endregion
                    break;
                case 26:
                    #region ライオン表示オンオフ
                    // With a condition flag set, switches the object on or off, and 0 leaves it
                    // alone.
                    if (newdungeon.activeEvents[i].option[0] != 0)
                    {
                        actionOn = checkIF(newdungeon.activeEvents[i].option[0],
                                                newdungeon.activeEvents[i].option[1],
                                                newdungeon.activeEvents[i].option[2]);
                        if (actionOn)
                        {
                            newdungeon.activeEvents[i].eventObj.SendMessage("setON");
                        }
                        else
                        {
                            newdungeon.activeEvents[i].eventObj.SendMessage("setOFF");
                        }
                    }
                    #endregion
                    break;
                case 48:
                    #region カメラワーク
                    if (newdungeon.activeEvents[i].option[0] != 0)
                    {
                        actionOn = checkIF(newdungeon.activeEvents[i].option[0],
                                                newdungeon.activeEvents[i].option[1],
                                                newdungeon.activeEvents[i].option[2]);
                        if (actionOn)
                        {
                            newdungeon.activeEvents[i].eventObj.SendMessage("setON");
                        }
                        else
                        {
                            newdungeon.activeEvents[i].eventObj.SendMessage("setOFF");
                        }
                    }
                    #endregion
                    break;
                case 51:
                    #region 炎のゾーン表示オンオフ
                    // On when flag option[3] equals option[4].
                    if (newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[3]] ==
                        newdungeon.activeEvents[i].option[4])
                    {
                        newdungeon.activeEvents[i].eventObj.SendMessage("setOnOff", true);
                    }
                    else
                    {
                        newdungeon.activeEvents[i].eventObj.SendMessage("setOnOff", false);
                    }
                    #endregion
                    break;
                case 61:
                    // One-shot: while active, a true condition deactivates it and runs option[3].
                    if (newdungeon.activeEvents[i].active)
                    {
                        actionOn = checkIF(newdungeon.activeEvents[i].option[0],
                                                newdungeon.activeEvents[i].option[1],
                                                newdungeon.activeEvents[i].option[2]);
                        if (actionOn)
                        {
                            if (newdungeon.activeEvents[i].option[3] != 0)
                            {
                                newdungeon.activeEvents[i].active = false;
                                actionEvent(
                                newdungeon.eventTableData[newdungeon.activeEvents[i].option[3] - 1].getEventNum());
                            }
                        }
                    }
                    break;
				case 87:
					#region 喋る石像ポータルオブジェクト
                        // One-shot: a true condition deactivates it and sends go.
                        if (newdungeon.activeEvents[i].active)
                        {
                            actionOn = checkIF(newdungeon.activeEvents[i].option[0],
                                                    newdungeon.activeEvents[i].option[1],
                                                    newdungeon.activeEvents[i].option[2]);
                            if (actionOn)
                            {
                                    newdungeon.activeEvents[i].active = false;
                                    newdungeon.activeEvents[i].eventObj.SendMessage("go");
                            }
                        }

					#endregion
					break;
            }
        }
        // Mirror balls move after every door change.
        checkActiveEventsAfter();
    }


    //ミラーボール用チェック
    public void checkActiveEvents_ball()
    {
        // Re-checks only doors. Unlike checkActiveEvents, it does not move mirror balls
        // afterwards.
        for (int i = 0; i < newdungeon.activeEvents.Count; i++)
        {

            bool actionOn;
            Animator anim;
            switch (newdungeon.activeEvents[i].action)
            {
                case 9:
                    #region ダンジョン情報を参照して、扉を開閉する
                    actionOn = checkIF(newdungeon.activeEvents[i].option[0],
                                       newdungeon.activeEvents[i].option[1],
                                       newdungeon.activeEvents[i].option[2]);
                    if (actionOn && !newdungeon.activeEvents[i].active)
                    {
                        if (newdungeon.activeEvents[i].eventObj.transform.FindChild("door") != null)
                        {
				anim = newdungeon.activeEvents[i].eventObj.transform.FindChild("door").GetComponent<Animator>();
				anim.SetBool("open", true);
				}else{
					anim = newdungeon.activeEvents[i].eventObj.transform.FindChild("door1").
						GetComponent<Animator>();
					anim.SetBool("open", true);
					anim = newdungeon.activeEvents[i].eventObj.transform.FindChild("door2").
						GetComponent<Animator>();
					anim.SetBool("open", true);
				
				}
                        newdungeon.activeEvents[i].active = true;

                        newdungeon.map.walkable[newdungeon.activeEvents[i].xy] = true;

						if (newdungeon.activeEvents[i].option[5]== 0){
                            playSE(31);
							shakeCamera(new Vector3(0.15f, 0.15f, 0.25f));
						}
                    }
                    else if (!actionOn && newdungeon.activeEvents[i].active && !barrierCheck(newdungeon.activeEvents[i].xy))
                    {
                        if (newdungeon.activeEvents[i].eventObj.transform.FindChild("door") != null)
                        {
					anim = newdungeon.activeEvents[i].eventObj.transform.FindChild("door").GetComponent<Animator>();
				anim.SetBool("open", false);
				}else{
					anim = newdungeon.activeEvents[i].eventObj.transform.FindChild("door1").
						GetComponent<Animator>();
					anim.SetBool("open", false);
					anim = newdungeon.activeEvents[i].eventObj.transform.FindChild("door2").
						GetComponent<Animator>();
					anim.SetBool("open", false);
				
				}
                        newdungeon.activeEvents[i].active = false;
                        newdungeon.map.walkable[newdungeon.activeEvents[i].xy] = false;
						if (newdungeon.activeEvents[i].option[5]== 0){
                            playSE(31);
							shakeCamera(new Vector3(0.15f, 0.15f, 0.25f));
						}
                    }
                    #endregion
                    break;
            }
        }

    }


    public void checkActiveEventsAfter()
    {
        // Tells every mirror ball to take its next step.
        for (int i = 0; i < newdungeon.activeEvents.Count; i++)
        {
            switch (newdungeon.activeEvents[i].action)
            {
                case 13:
                    #region ミラーボール
                    newdungeon.activeEvents[i].eventObj.SendMessage("checkNext");

                    #endregion
                    break;
                default:
                    break;
            }
        }
    }

    public bool barrierCheck(int xy)
    {
        // True when the player, a box, a monster or a mirror ball stands on the cell.
        if (playerScript.x + playerScript.y * newdungeon.map.xsize == xy)
        {
            return true;
        }
        for (int j = 0; j < newdungeon.boxes.Count; j++)
        {
            if (newdungeon.boxes[j].x + newdungeon.boxes[j].y * newdungeon.map.xsize == xy)
            {
                return true;
            }
        }
        if (newdungeon.map.monsterXY[xy] != -1)
        {
                return true;
        }
        for (int j = 0; j < newdungeon.activeEvents.Count; j++)
        {
            switch (newdungeon.activeEvents[j].action)
            {
                case 13:
                    #region ミラーボール
                    if (newdungeon.activeEvents[j].eventObj.GetComponent<ball>().x +
                        newdungeon.activeEvents[j].eventObj.GetComponent<ball>().y *
                        newdungeon.map.xsize == xy)
                    {
                        return true;
                    }
                    #endregion
                    break;
            }
        }
        return false;
    }
	
	bool boxexis = false;
    public void pitfallCheck(int xy)
    {
		// Checks every box for a pit. The player and any monster on the cell are checked only if
		// no box fell.
		boxexis = false;
        for (int j = 0; j < newdungeon.boxes.Count; j++)
        {
            if (newdungeon.boxes[j].pitaFallCheck())
            {
				boxexis = true;
            }

        }
        if (!boxexis)
        {
            newdungeon.playerScript.pitaFallCheck();
            if (newdungeon.map.monsterXY[xy] != -1)
            {
                newdungeon.monster[newdungeon.map.monsterXY[xy]].pitaFallCheck();
            }
        }
        checkActiveEventsAfter();
    }


    public void checkAfterEvents(eventAction ea)
    {
        // Runs when something leaves or settles on an event cell. A score item not yet active
        // spills 3 to 5 items, and a switch with option[3] 2 turns off here.
        switch (ea.action)
        {
            case 9:
                checkActiveEvents();
                break;
            case 5://アイテム
                #region スコアアイテム
                if (!ea.active)
                    {
                        ea.option = new int[1];
                        ea.option[0] = Random.Range(3, 6);
                        makeScoreItem(ea);
                        ea.active = true;
                        playSE(36);
                    }
                #endregion
                break;
            case 34://スイッチ(床スイッチ)
                #region 即時スイッチ
                Animator anim = new Animator();
                if (ea.option[5] != 99)
                {
                    anim = ea.eventObj.
                    transform.FindChild("switch").GetComponent<Animator>();
                }
                if (ea.active && ea.option[3] == 2)
                    {
                                ea.active = false;
								if (ea.option[4] != 0)
							{
								newdungeon.dungeonFlag[ea.option[0]] -= ea.option[4];
							}else{
								newdungeon.dungeonFlag[ea.option[0]] = ea.option[2];
							}
								
                                if (ea.option[5] != 99)
                                {
                                    playSE(37);
                                    anim.SetBool("onswitch", false);
                                }
                                if (ea.option[6] != 0)
                                {
                                    actionEvent(newdungeon.eventTableData[ea.option[6] - 1].getEventNum());
                                }
                    }
                checkActiveEvents();
                #endregion
                break;
			case 17:
			case 30:
                checkActiveEvents();
                break;
        }
    }

    //はみ出るスコアアイテム用スクリプト
    public void makeScoreItem(eventAction ea)
    {
		// Spills option[0] score items, each from one of ten random prefabs, with a bounce down to
		// the floor.
		rnsize = Random.Range(1.5f, 1.6f);
        for (int i = 0; i < ea.option[0]; i++)
        {
            GameObject score = (GameObject)Instantiate(
            (GameObject)Resources.Load("treasure/scoreItem" + Random.Range(0, 10)),
            new Vector3(0, 0, 0),
            Quaternion.Euler(0, Random.Range(-90f, 90f), 0));
            score.transform.parent = ea.eventObj.transform;
            score.transform.localPosition += ea.eventObj.transform.localPosition;
            score.transform.localScale = new Vector3(rnsize, rnsize, rnsize);
            score.transform.localPosition = new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(1.2f, 1.4f), Random.Range(-0.5f, 0.5f));
            //転がるアニメーション
            Vector3[] path = new Vector3[2];
            path[0] = new Vector3(score.transform.position.x, Random.Range(2.2f, 2.5f), score.transform.position.z);
            path[1] = new Vector3(score.transform.position.x, 0, score.transform.position.z);
            iTween.MoveTo(score, iTween.Hash("delay", (Random.Range(0f, 0.2f) - 0.1f), "path", path, "easeType", "easeOutBounce", "time", Random.Range(0.55f, 0.7f), "islocal", false));
        }
    }
    
    public void shakeCamera(Vector3 sk)
    {
        // x and y are shake strength and z the duration.
        iTween.ShakePosition(cameraTargetObj, iTween.Hash("x", sk.x, "y", sk.y, "time", sk.z));
    }

    public void shakeCamera(Vector3 sk, Vector3 pos, int distance)
    {
        // Shakes only within distance of the player.
        if (Vector3.Distance(player.transform.position, pos) < distance)
        {
            iTween.ShakePosition(cameraTargetObj, iTween.Hash("x", sk.x, "y", sk.y, "time", sk.z));
        }
    }

    public void changeLight(float intensity, string col, float intensityPl, string colPl, float tm, float range, int angle)
    {
        // Empty colours use defaults. Intensity is a percentage, so 85 gives 0.85, and time is in
        // tenths of a second. Ambient colour changes at once.
        if (col == string.Empty){
            col = "#FFFFFF";
        }
        if (colPl == string.Empty){
            colPl = "#C8C7D2";
        }
        iTween.ValueTo(gameObject, iTween.Hash("from", mainDirectionalLight.intensity, "to", intensity/100f,
                                               "time", tm/10f, "onupdate", "mainlightTween"));

        iTween.ValueTo(gameObject, iTween.Hash("from", mainDirectionalLight.color, "to", hexToColor(col),
                                               "time", tm/10f, "onupdate", "lightColTween"));
                        if (colPl != string.Empty){
												RenderSettings.ambientLight = hexToColor(colPl);
                        }
		inten1 = mainDirectionalLight.intensity;

	}

	public void darkLight()
	{
		// Fixed night and day light settings.
		mainDirectionalLight.intensity = 0.6f;
		RenderSettings.ambientLight = new Color(0.1913927f, 0.2065447f, 0.4338235f);
	}
	
	public void normalLight()
	{
		mainDirectionalLight.intensity = 0.9f;
		RenderSettings.ambientLight = new Color(0.45f, 0.45f, 0.45f);
	}
	
    public static Color ToRGBA(uint val)
    {
        // Unpacks RGBA bytes, so 0xFF8000FF gives (1, 0.502, 0, 1).
        float inv255 = 1.0f / 255.0f;
        Color res = Color.black;
        res.r = inv255 * ((val >> 24) & 0xffU);
        res.g = inv255 * ((val >> 16) & 0xffU);
        res.b = inv255 * ((val >> 8) & 0xffU);
        res.a = inv255 * ((val >> 0) & 0xffU);
        return res;
    }


    void lightInitialize()
    {
        // Resets the main light to the default intensity and white.
        mainDirectionalLight.intensity = mainDirectionalLightValue;
        mainDirectionalLight.color = hexToColor("#FFFFFF");

    }
     void mainlightTween(float value)
    {
        mainDirectionalLight.intensity = value;
    }
    void lightColTween(Color value)
    {
        mainDirectionalLight.color = value;
    }

    public Color hexToColor(string hex)
    {
        // Accepts RRGGBB with or without a prefix, so #FF8000 gives (1, 0.502, 0, 1). Fewer than
        // six digits throw.
        hex = hex.Replace ("0x", "");//in case the string is formatted 0xFFFFFF
        hex = hex.Replace ("#", "");//in case the string is formatted #FFFFFF
        byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
         return new Color(r / 255f,g / 255f,b / 255f,1.0f);
    }

    public bool checkIF(int a, int condition, int b)
    {
	    // Compares dungeon flag a with b: 0 equal, 1 greater, 2 less. Other codes are false.
	    switch (condition)
	    {
	        case 0:
			if (newdungeon.dungeonFlag[a] == b)
			{
			    return true;
			}
			break;
		    case 1:
			if (newdungeon.dungeonFlag[a] > b)
			{
			    return true;
			}
			break;
		    case 2:
			if (newdungeon.dungeonFlag[a] < b)
			{
			    return true;
			}
			break;
	    }
	    return false;
    }
    public bool checkIFparam(int a, int condition, int b)
    {
	    // Same comparison for a plain value.
	    switch (condition)
	    {
	        case 0:
			if (a == b)
			{
			    return true;
			}
			break;
		    case 1:
			if (a > b)
			{
			    return true;
			}
			break;
		    case 2:
			if (a < b)
			{
			    return true;
			}
			break;
	    }
	    return false;
    }

    public string zeroText(int num, int keta)
    {
        // Pads with zeros to keta digits, so 1234 with 8 gives 00001234. Longer numbers stay
        // unchanged.
        string answear = string.Empty;
        for (int i = num.ToString().Length; i < keta; i++)
        {
            answear += "0";
        }
        return answear + num.ToString();
    }


    public void setScreenShot()
	{
        // Requests a screenshot. The thumbnail code reads it at screenShotPath once it exists.
        Application.CaptureScreenshot("ScreenShot.png");
 	}

	void setScreenShotThumb(GameObject Obj){
        // Shows the screenshot on a panel's share button, sized 180 wide in portrait or 180 high
        // in landscape with the other side scaled from 960. It is skipped when the file is
        // missing.
        if (File.Exists(screenShotPath))
        {
            byte[] pngData = File.ReadAllBytes(screenShotPath);
            Texture2D texturePng = new Texture2D(0, 0);
            texturePng.LoadImage(pngData);
			if (GM.Landscape == 0){
				Obj.transform.FindChild("shareButton/thumbMask/thumbnail").GetComponent<RectTransform>().sizeDelta = new Vector2(180,GM.ScreenHeight/960f * 180f);
			}else{
			Obj.transform.FindChild("shareButton/thumbMask/thumbnail").GetComponent<RectTransform>().sizeDelta = new Vector2(GM.ScreenWidth/960f * 180f,180);
			}
            Obj.transform.FindChild("shareButton/thumbMask/thumbnail").GetComponent<RawImage>().texture = texturePng;
        }
		Obj.transform.FindChild("shareButton").gameObject.SetActive(true);
	}
	
   void setScreenShotThumbCapture()
    {
        // Fills the capture panel with the screenshot at 450 by the scaled side, and reveals the
        // buttons.
        if (File.Exists(screenShotPath))
        {
            byte[] pngData = File.ReadAllBytes(screenShotPath);
            Texture2D texturePng = new Texture2D(0, 0);
            texturePng.LoadImage(pngData);
			if (GM.Landscape == 0){
				capturePanel.transform.FindChild("thumbnail").GetComponent<RectTransform>().sizeDelta = new Vector2(450,GM.ScreenHeight/960f * 450f);
				capturePanel.transform.FindChild("thumbBorder").GetComponent<RectTransform>().sizeDelta = new Vector2(460,GM.ScreenHeight/960f * 460);
			capturePanel.transform.FindChild("shareButton").GetComponent<RectTransform>().anchoredPosition = new Vector2(0,GM.ScreenHeight/960f * 460 / 2 * -1);
    	}else{
			capturePanel.transform.FindChild("thumbnail").GetComponent<RectTransform>().sizeDelta = new Vector2(GM.ScreenWidth/960f * 450,450);
			capturePanel.transform.FindChild("thumbBorder").GetComponent<RectTransform>().sizeDelta = new Vector2(GM.ScreenWidth/960f *460,460);
			capturePanel.transform.FindChild("shareButton").GetComponent<RectTransform>().anchoredPosition = new Vector2(0,-240);
		}
			
			
			capturePanel.transform.FindChild("shareButton/Text").gameObject.GetComponent<Text>().text = GM.message[164];
            capturePanel.transform.FindChild("thumbnail").GetComponent<RawImage>().texture = texturePng;
        }
		capturePanel.transform.FindChild("shareButton").gameObject.SetActive(true);
		capturePanel.transform.FindChild("closeButton").gameObject.SetActive(true);
		capturePanel.transform.FindChild("thumbnail").gameObject.SetActive(true);
		capturePanel.transform.FindChild("thumbBorder").gameObject.SetActive(true);
        flash.SetActive(false);
    }

	void screenShotFiledelete()
	{
		// Removes a leftover screenshot.
		if (System.IO.File.Exists(screenShotPath))
		{
			System.IO.File.Delete(screenShotPath);
		}
	}
	
    public void shareAction(string message)
	{
        // Shares the message with the saved screenshot.
        SocialConnector.Share(message + " | BlockQuest", "http://blockquest.example/", Application.persistentDataPath + "/ScreenShot.png");
    }

/// <summary>
/// Twenty-five offsets searched in order: the cell itself, orthogonal neighbours, diagonals, then
/// distance two.
/// </summary>
static int[] dropX = new int[]
{
    0, 0, 0, -1, 1, -1, 1, -1, 1, 0, 0, -2, 2, -1, 1, -1, 1, -2, -2, 2, 2, -2, 2, -2, 2
};
static int[] dropY = new int[]
{
    0, -1, 1, 0, 0, -1, -1, 1, 1, -2, 2, 0, 0, -2, -2, 2, 2, -1, 1, -1, 1, -2, -2, 2, 2
};

	private int checkDropXY(int x, int y)
    {
        // Returns the first cell with no event, walkable and not a pit, or -1 if none.
        int answear = -1;

        for (int i = 0; i < dropX.Length; i++)
        {
            if (x + dropX[i] >= 0 && y + dropY[i] >= 0 && x + dropX[i] < newdungeon.map.xsize && y + dropY[i] < newdungeon.map.ysize){
                int xy = x + dropX[i] + (y + dropY[i]) * newdungeon.map.xsize;
                if (newdungeon.map.events[xy] == 0 && newdungeon.map.walkable[xy] && !newdungeon.map.pitfall[xy])
				{
					answear = xy;
                    break;
				}
            }
        }
        return answear;
	}
	
	public void barDrinking(){
		// A drink is offered only when no drink bonus is active. It costs 50 gold and sets one
		// bonus: blood time 10 to 30, bonus 1 1 to 3, or HP 10 to 50. Event ID 99, 100 or 101
		// follows.
		bool ok = false;
		for (var i = 0; i < GM.MyData.drinkingParam.Length; i++)
		{
			if (GM.MyData.drinkingParam[i] > 0){
				ok = true;
				break;
			}
		}
		
		if (!ok){
		string mes = GM.message[220];
		
		int drink = Random.Range(0,3);
		mes = mes.Replace("#","<color=red>" + GM.message[221 + drink]+"</color>");
		mainConttoller.mainDialog.view((bool success) =>
		                                         { if (success){ 
										  	if (GM.MyData.gold >=50){
										  		GM.MyData.gold -= 50;
										  		switch (drink)
										          {
										              case 0:
										  			GM.MyData.drinkingParam[0] = Random.Range(10,31);
										                  break;
										              case 1:
										  			GM.MyData.drinkingParam[1] = Random.Range(1,4);
										                  break;
										              case 2:
										  			GM.MyData.drinkingParam[2] = Random.Range(10,51);
										                  break;
										          }
										  		playSE(2);
												actionEvent(
													newdungeon.eventTableData[98 + drink].getEventNum());
										  	}
										  
			                                           } },mes);
		}else{
			mainConttoller.mainMessage.view(GM.message[224]);
		}
	}

	public void setRatio(){
		if (!nowStartDungeon){
            // Positions the controls. Only the view button differs between dungeon and town
            // layouts.
            mainConttoller.setRectPos("gameCanvas/virtualPad", GM.ScreenWidth/2 * -1 + 245, 643, 2, 692);
            mainConttoller.setRectPos("frontCanvas/viewButton/viewRotButton", -174, 79, -689, 79);
            mainConttoller.setRectPos("frontCanvas/viewButton", -103, 255, -82, 262);
            mainConttoller.setRectPos("frontCanvas/menuPanel/btnConfig", GM.ScreenWidth - 80, 228, 78, 399);
        }else{
            mainConttoller.setRectPos("gameCanvas/virtualPad", GM.ScreenWidth/2 * -1 + 245, 643, 2, 692);
            mainConttoller.setRectPos("frontCanvas/viewButton/viewRotButton", -174, 79, -689, 79);
            mainConttoller.setRectPos("frontCanvas/viewButton", -82, 91, -82, 262);
            mainConttoller.setRectPos("frontCanvas/menuPanel/btnConfig", GM.ScreenWidth - 80, 228, 78, 399);
        }   
    }
	
	public void sendAnalytics(int kind){
		//通常ダンジョン および秘密の場所のみが対象
		if (dungeonStates == 1 || dungeonStates == 2 || dungeonStates == 4){
            // Only states 1, 2 and 4 report. Debug builds send play data, and results go out for
            // kind 1 (game over quit) and 2 (clear), which also raise the best floor in config 8.
            if (GM.DEBUG)
            {
                //行動

                StartCoroutine(
                    "savePlayData", kind);
            }
		//クリア・ゲームオーバーはリザルトを送る
		if (kind != 0){
            StartCoroutine(
                "saveResult", kind);
			if (GM.MyData.getConfig(8) < floorLevel + 1){
				GM.MyData.setConfig(8, floorLevel + 1);
			}
		}
		}
	}

    IEnumerator savePlayData(int kind)
    {
        // Posts a snapshot of this run's stats and the player's bests as a form. The reply is not
        // checked.
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("kind", kind);
        wwwForm.AddField("Dungeon", mainConttoller.dungeonName);
        wwwForm.AddField("DungeonID", dungeonID);
        wwwForm.AddField("level", level);
        wwwForm.AddField("floor", floorLevel + 1);
        wwwForm.AddField("gold", GM.MyData.gold);
        wwwForm.AddField("exp", (int)exp);
        wwwForm.AddField("score", score);
        wwwForm.AddField("item", getItem.Count);
        wwwForm.AddField("attackPoint", attackPoint);
        wwwForm.AddField("deffencePoint", deffencePoint);
        wwwForm.AddField("criticalPoint", criticalPoint);
        wwwForm.AddField("maxhp", playerStatus.maxhp);
        wwwForm.AddField("equip_hp", equip_hp);
        wwwForm.AddField("equip_critical", equip_critical);
        wwwForm.AddField("equip_attack", equip_attack);
        wwwForm.AddField("equip_deffence", equip_deffence);
        wwwForm.AddField("user", GM.IdentifierData.identifier);
        wwwForm.AddField("ver", 2);

        wwwForm.AddField("name", GM.MyData.userName);

        wwwForm.AddField("maxFloor", GM.MyData.getClearedDungeonID(dungeonID));
        wwwForm.AddField("highscore", GM.MyData.getClearedDungeonScore(dungeonID));
        
        WWW retcode = new WWW("http://stats.example/setplaydata.php", wwwForm);
        yield return retcode;
    }
    
IEnumerator saveResult(int result_type)
{
    // Sends a cached result first. If it still fails, it is kept aside.
    System.Collections.IEnumerator tempRequest = saveResultAction();

    // 既に送ったリザルトが残ってるかどうか
    bool beforeSavedFlg = true;
    // Assumes the earlier result was sent unless the retry fails.
    result beforeResultData = null;

    if (GM.resultData != null)
    {
        beforeResultData = GM.resultData;
        
        // 前回送り損ねたリザルトを強制送信 (2連送信防止)
        yield return StartCoroutine(tempRequest);
        
        // A null reply means the retry failed.
        if(tempRequest.Current == null)
        {
            beforeSavedFlg = false;
        }
    }
    
    GM.resultData = new result(
        GM.MyData.identifier,
        GM.MyData.APITOKEN,
        dungeonID,
        floorLevel + 1,
        result_type,
        level,
        GM.MyData.gold,
        score,
        (int)exp,
        equip_hp,
        equip_critical,
        equip_attack,
        equip_deffence,
        floorRecored);

    // ここで送信
    tempRequest = saveResultAction();
    // Sends the new result.
    yield return StartCoroutine(tempRequest);
    
    // エラー処理
    if(!beforeSavedFlg
        && beforeResultData.dungeon_code == GM.resultData.dungeon_code)
    {
        // 過去の方から桁が大きいとき、
        // もしくは同格だが、過去の方がscoreが大きいとき、
        // 過去のリザルトを入れなおす
        
        if(beforeResultData.floor_num > GM.resultData.floor_num
            || (beforeResultData.floor_num == GM.resultData.floor_num
                && beforeResultData.result_score > GM.resultData.result_score))
        {
            // If the old one failed and was better in the same dungeon (a deeper floor, or the
            // same floor with a higher score), it is cached again.
            GM.resultData = beforeResultData;
        }
    }
    
    yield return null;
}


IEnumerator saveResultAction()
{
    // Nothing to send.
    if(GM.resultData == null)
    {
        yield return null;
        yield break;
    }
    
    System.Collections.IEnumerator tempRequest
        = GM.request.POSTnoRetryAndResponce(
            GM.SAVE_RESULT_DATA,
            GM.resultData);
    
    yield return StartCoroutine(tempRequest);
    
    // データのキャッシュ削除
    if(tempRequest.Current != null)
    {
        // A reply clears the cache. The reply is yielded so callers can read it.
        GM.resultData = null;
    }
    yield return tempRequest.Current;
}
#region データを一時保管


	/// <summary>
	/// Saves a resume snapshot for states 1, 2 and 4 while alive. State 2 stores the next floor
	/// number. Boss HP is kept in state 4, with 0 if the boss is gone.
	/// </summary>
	public void saveTempData(){
		Debug.Log("SAVE");
        //通常ダンジョン および秘密の場所のみが対象
		
		if (dungeonStates == 1 || dungeonStates == 2 || dungeonStates == 4){
			//死んだ場合は中止
			if (playerStatus.hp > 0){
		// Packed with MsgPack, encrypted and stored as base64.
		saveTemp st = new saveTemp();
			st.dungeonID = dungeonID;
			st.genID = genID;
			st.genGoal = genGoal;
			st.erank = erank;
			st.exp = exp;
			st.level = level;
			if (dungeonStates == 2){
					st.floorLevel = floorLevel + 1;
                }else{
					st.floorLevel = floorLevel;
			}
			//ボスハピネス対応
			if (dungeonStates == 4){
				if (newdungeon.bosstemp == null)
				{
					st.bossHP = 0;
				}
				else
				{
					st.bossHP = newdungeon.bosstemp.GetComponent<bossController>().hp;
				}
			}else{
				st.bossHP = -1;
			}
			st.tempGold = tempGold;
			st.score = score;
			st.AdRessurectCount = AdRessurectCount;
			st.nowPotalStone = nowPotalStone;
			st.newShopItemOK = newShopItemOK;
			st.newMassege = newMassege;
			st.getItem = getItem;
			st.playerStatus = playerStatus;
			st.dungeonTimeMax = dungeonTimeMax;
			st.dungeonTime = dungeonTime;
			st.initTime = initTime;
			st.hpOriginal = hpOriginal;
			st.key = key;
			st.itemArrow = GM.MyData.itemArrow;
			st.itemBom = GM.MyData.itemBom;
			st.itemPotion = GM.MyData.itemPotion;
			st.itemBloodPotion = GM.MyData.itemBloodPotion;
			st.itemBox = GM.MyData.itemBox;
			st.potalStone = GM.MyData.potalStone;
			st.wantedPerson = wantedPerson;
			st.floorRecored = floorRecored;
			
			ObjectPacker obp = new ObjectPacker();
			AES aes = new AES();
			
			byte[] encrypted = aes.EncryptAESLocal( obp.Pack(st));

			string text = System.Convert.ToBase64String(encrypted);
			PlayerPrefs.SetString("TEMPGAME", text);
			}
		}
	}

	public void loadTempData(){
		Debug.Log("LOAD");
	// Loads and removes the snapshot, then restarts on success. Any error also removes it, so a
	// snapshot is used once.
	ObjectPacker obp = new ObjectPacker();
	AES aes = new AES();
        bool success = false;
        try{
            byte[] encrypted = System.Convert.FromBase64String(PlayerPrefs.GetString("TEMPGAME"));
            byte[] packed = aes.DecryptAESLocal(encrypted);
            saveTemp save = obp.Unpack<saveTemp>(packed);
            dungeonID = save.dungeonID;
            genID = save.genID;
            genGoal = save.genGoal;
            erank = save.erank;
            exp = save.exp;
            level = save.level;
            floorLevel = save.floorLevel;
            tempGold = save.tempGold;
            score = save.score;
            AdRessurectCount = save.AdRessurectCount;
            nowPotalStone = save.nowPotalStone;
            newShopItemOK = save.newShopItemOK;
            newMassege = save.newMassege;
            getItem = save.getItem;
            playerStatus = save.playerStatus;
            dungeonTimeMax = save.dungeonTimeMax;
            dungeonTime = save.dungeonTime;
            initTime = save.initTime;
            hpOriginal = save.hpOriginal;
			bossTempHp = save.bossHP;
            key = save.key;
            GM.MyData.itemArrow = save.itemArrow;
            GM.MyData.itemBom = save.itemBom;
            GM.MyData.itemPotion = save.itemPotion;
            GM.MyData.itemBloodPotion = save.itemBloodPotion;
            GM.MyData.itemBox = save.itemBox;
            GM.MyData.potalStone = save.potalStone;
			wantedPerson = save.wantedPerson;
			floorRecored = save.floorRecored;
            success = true;

			removeTempData();
        }catch(System.FormatException e){
            Debug.Log(e.ToString());
            success = false;
			removeTempData();
        }catch(System.Exception e){
            Debug.Log(e.ToString());
            success = false;
			removeTempData();
        }
        //ファイル復元成功・失敗

				    if (success){
						restartDungeon();
                    }
	}

	public void removeTempData(){
		Debug.Log("REMOVE");
    		if (PlayerPrefs.HasKey("TEMPGAME"))
        	{
            	PlayerPrefs.DeleteKey("TEMPGAME");
        	}
	}


	public void restartDungeon(){
		Debug.Log("RESTART");
		// Rebuilds a run from loaded data: exp refills as pending, HP survives statusCorrection
		// and the floor is generated in state 1.
		mainConttoller.menuPanel.SetActive(false);
		mainConttoller.BottomBannerShow(false);
        addExpTemp = (int)exp;
		exp = 0;
        addGoldTemp = 0;
        addBloodTemp = 0;
        dungeonStates = 1;
		
        HUD.transform.FindChild("backpacknum").GetComponent<Text>().text = getItem.Count.ToString();
        HUD.transform.FindChild("floor").GetComponent<Text>().text = "B" + (floorLevel + 1);
        HUD.transform.FindChild("bloodBar/level").GetComponent<Text>().text = level.ToString();
        int tempHP = playerStatus.hp;
        statusCorrection();
        playerStatus.hp = tempHP;
		
        for (int i = 0; i < 10; i++)
        {
            magicBook[i] = GM.MyData.checkItemKind(10 + i);
        }
		
		bosshpBar.SetActive(false);

        checkAndGenerateDungeon();
	}
	
#endregion

	public void sendUnityAnalytics(string place)
	{
		Debug.Log("---------------------SEND  " + place + " " + playerScript.x.ToString());
		// Sends an analytics event with the player's position.
		Analytics.CustomEvent(place, new Dictionary<string, object>
			                    {
			                        {"x", playerScript.x},
			                        {"y", playerScript.y}
			                    });
	}
}
