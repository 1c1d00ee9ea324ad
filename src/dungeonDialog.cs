/*
 * Shows a dungeon's details and ranking boards before a run, then either starts the dungeon or
 * returns to play. show stores the dungeon parameters, pauses the controller and calls open, whose
 * 0.15 second fade ends in openFinish starting loadRanking. loadRanking fetches the player's own
 * ranks and the shared lists, unpacks both with MsgPack, builds the this-week board and only then
 * sets dataLoadOK, which the three tab handlers need before they rebuild the board. clickOK hands
 * the stored parameters to startGenarateDungeon, while close resumes the paused game; both clear
 * the built rows and drop their controller references.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class dungeonDialog : MonoBehaviour
{
	private main mainRef;
	/// <summary>
	/// Looked up by name in show and set to null by clickOK and closeFinish, so any method using it
	/// needs show to have run since the last close.
	/// </summary>
	private gameController GC;
	private int nowSelected;
	private CanvasGroup canvasGroup;

	/** ダンジョン情報 **/
	private int dungeonID;
	/// <summary>
	/// These values are stored by show and passed unchanged to startGenarateDungeon when the player
	/// accepts.
	/// </summary>
	private int genid;
	/// <summary>
	/// Read from GC.getGoal in show and used only for the floor label.
	/// </summary>
	private int goal;
	private int dropRule;
	private int initTime;
	private int erank;
	/// <summary>
	/// Holds the player's own this-week, last-week and all-time entries once loadRanking replaces
	/// it with the unpacked response.
	/// </summary>
	[SerializeField]ranking myRankList=new ranking();
	[SerializeField]rankingList rankList=new rankingList();
	/// <summary>
	/// Reset to false by show; while false the tab handlers do nothing, and it stays false if
	/// either request fails.
	/// </summary>
	private bool dataLoadOK;	//全ての情報がロード終わってたらセーフ.

	private void Update()
	{
		// Fire1 accepts and Fire2 closes; the Fire1 shortcut is off while GM.DEBUG is set, leaving
		// clickOK to the button.
		if(Input.GetButtonUp("Fire1") && !GM.DEBUG)clickOK();
		if(Input.GetButtonUp("Fire2"))close();
	}
	// ------------------------------------ Show message ----

	public void show(int dungeonID, int genid,  int dropRule, int initTime,int erank, string name, string desc)
	{
		//情報のセット
		this.dungeonID = dungeonID;
		this.genid = genid;
		this.dropRule = dropRule;
		this.initTime = initTime;
		this.erank = erank;

		// Cleared before the fade starts so tab clicks are ignored until loadRanking completes
		// again.
		dataLoadOK=false;
		if(GM.DEBUG){
			transform.FindChild ("DebugLevel").gameObject.SetActive (true);
			transform.FindChild ("DebugFloor").gameObject.SetActive (true);
			// clickOK reads these as the start level and as the floor minus one, so the defaults
			// match the normal start of level 1, floor 0.
			transform.FindChild ("DebugLevel").GetComponent<UnityEngine.UI.InputField> ().text="1";
			transform.FindChild ("DebugFloor").GetComponent<UnityEngine.UI.InputField> ().text="1";
		}

		GC = GameObject.Find("gameController").GetComponent<gameController>();
		mainRef = GameObject.Find("main").GetComponent<main>();

		GC.playSE(1);

		// Updates and monsters stay halted until closeFinish; clickOK instead hands control to
		// dungeon generation.
		GC.nowPlaying = false; //こうしんとめちゃう。
		GC.stopMonster = true;

		//ゴール
		goal = GC.getGoal();

		//ID 
		transform.FindChild ("box/kuro/title").GetComponent<UnityEngine.UI.Text>().text= name; //名前
		string clear = " - ";

		if (GM.MyData.getClearedDungeonID (dungeonID) != -1) {
			clear = "B" + (GM.MyData.getClearedDungeonID (dungeonID) + 1).ToString ();
		}
		string clearFloor =" B"+goal.ToString()+" ";
		// A goal of 999999 shows GM.message[60] instead of a floor number; otherwise a goal of 30
		// gives " B30 ".
		if (goal == 999999) {
			clearFloor = GM.message [60]; //無限
		}
		transform.FindChild ("box/kuro/floor").GetComponent<UnityEngine.UI.Text>().text=" "+GM.message[152]+clearFloor; //----- クリアフロア制覇

		//mes chage
		transform.FindChild ("box/loading").gameObject.SetActive(true);
		transform.FindChild ("box/weeklyrank/Text").GetComponent<UnityEngine.UI.Text>().text=GM.message[148]; //今週
		transform.FindChild ("box/lastweekrank/Text").GetComponent<UnityEngine.UI.Text>().text=GM.message[135]; //先週
		transform.FindChild ("box/allrank/Text").GetComponent<UnityEngine.UI.Text>().text=GM.message[149]; //すべて
		transform.FindChild ("box/OK/Text").GetComponent<UnityEngine.UI.Text>().text=GM.message[150]; //挑戦
		// The grid stays hidden and the loading indicator shown until makeRankingList fills the
		// grid.
		transform.FindChild ("box/ranking/GridGroup").gameObject.SetActive(false);

		//勘違い防止
		transform.FindChild ("box/weeklyrank").GetComponent<UnityEngine.UI.Button>().interactable=false;
		transform.FindChild ("box/lastweekrank").GetComponent<UnityEngine.UI.Button>().interactable=true;
		transform.FindChild ("box/allrank").GetComponent<UnityEngine.UI.Button>().interactable=true;

		open ();
	}

	/**
	 * ランキングデータのロード
	 **/
	private IEnumerator loadRanking(){
		// Waits 0.1 seconds before the first request.
		yield return new WaitForSeconds (0.1f);
		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
		IEnumerator tempRequest = null;

		//debug
		Debug.Log("------------------ LOAD START");

		requestToken rq=new requestToken();
		Debug.Log("requesttolen = "+rq.identifier);

		//myranking
		tempRequest = GM.request.POSTnoRetryAndResponce(GM.GET_RANKING+dungeonID,new requestToken());
		// Each request runs as a nested coroutine; once it ends, Current holds the response bytes,
		// and null is taken as failure.
		yield return StartCoroutine(tempRequest);
		if(tempRequest.Current == null)
		{
			Debug.Log("------------------ tempRequest Load error");
			yield return null;
			// Leaving here keeps dataLoadOK false and the loading indicator visible, so the tabs
			// do nothing.
			yield break;
		}
		Debug.Log("tempRequest :"+tempRequest);
		myRankList = packer.Unpack<ranking>((byte[])tempRequest.Current);
		//allranking
		tempRequest = GM.request.GET_RANKING_LIST(GM.RANKING_LIST+dungeonID);
		yield return StartCoroutine(tempRequest);
		if(tempRequest.Current == null)
		{
			yield return null;
			yield break;
		}
		// Fills the three shared lists that makeRankingList reads.
		rankList = packer.Unpack<rankingList>((byte[])tempRequest.Current);
		Debug.Log("------------------ LOAD rankList "+rankList.totalRankingList.Count);

		//リストの生成
		makeRankingList (0);

		//データロード終わり
		dataLoadOK = true;
		yield return null;

	}
	//指定したランキングを表示する
	public void makeRankingList(int id){
		// An id of 0, 1 or 2 selects this week, last week or all time; any other id keeps the
		// empty list and default rankingData, so only the player's row is built.
		List<rankingData> ranking = new List<rankingData>();
		rankingData rankMe = new rankingData ();

		switch (id) {
		case 0:
			ranking = rankList.thisWeeklyRankingList;
			rankMe = myRankList.thisWeekRank;
			break;
		case 1:
			ranking = rankList.lastWeeklyRankingList;
			rankMe = myRankList.lastWeekRank;
			break;
		case 2:
			ranking = rankList.totalRankingList;
			rankMe = myRankList.totalRank;
			break;
		}

		//-------------------------------------自分の
		transform.FindChild ("box/ranking/GridGroup").GetComponent<RectTransform> ().anchoredPosition=new Vector2(0,0);
		GameObject rankingMePanel = (GameObject)Instantiate((GameObject)Resources.Load("UIparts/rankingListMe"),new Vector3(0, 0, 0),Quaternion.identity);
		rankingMePanel.transform.parent = transform.FindChild("box/ranking/GridGroup").gameObject.transform;
		rankingMePanel.transform.localScale=new Vector3(1,1,1);
		// The player's row sits at y 0, and shared rows start 110 below it.
		rankingMePanel.GetComponent<RectTransform> ().anchoredPosition=new Vector2(360,0);
		rankingMePanel.name="myData";
		rankingMePanel.transform.FindChild ("name").GetComponent<UnityEngine.UI.Text> ().text = GM.MyData.userName;
		//フロア情報がない場合は表示しないようにする
		if (rankMe != null) {
			rankingMePanel.transform.FindChild ("floor").GetComponent<UnityEngine.UI.Text> ().text = "B" + rankMe.floor.ToString ();
			rankingMePanel.transform.FindChild ("rank").GetComponent<UnityEngine.UI.Text> ().text = rankMe.rank.ToString ();
			rankingMePanel.transform.FindChild ("score").GetComponent<UnityEngine.UI.Text> ().text = "(" + rankMe.score.ToString () + ")";
		}else{
			rankingMePanel.transform.FindChild ("floor").GetComponent<UnityEngine.UI.Text> ().text = "　-";
			rankingMePanel.transform.FindChild ("rank").GetComponent<UnityEngine.UI.Text> ().text = "-";
			rankingMePanel.transform.FindChild ("score").GetComponent<UnityEngine.UI.Text> ().text = "(-)";
		}
		//-------------------------------------みんなの
		if (ranking != null) {
			//ランキングの要素を生成
			int n = 0;
			GameObject rankingPanel = (GameObject)Resources.Load ("UIparts/rankingList");
			foreach (rankingData data in ranking) {
				GameObject rPanel = (GameObject)Instantiate (rankingPanel, new Vector3 (0, 0, 0), Quaternion.identity);
				rPanel.transform.parent = transform.FindChild ("box/ranking/GridGroup").gameObject.transform;
				rPanel.transform.localScale = new Vector3 (1, 1, 1);
				// Rows are spaced 82 apart: n 0, 1 and 2 land at y -110, -192 and -274.
				rPanel.GetComponent<RectTransform> ().anchoredPosition = new Vector2(360,(n*-82)-110);

				rPanel.transform.FindChild ("name").GetComponent<UnityEngine.UI.Text> ().text = data.userName;	//なまえ
				rPanel.transform.FindChild ("floor").GetComponent<UnityEngine.UI.Text> ().text = "B" + data.floor.ToString ();	//フロア
				rPanel.transform.FindChild ("rank").GetComponent<UnityEngine.UI.Text> ().text = data.rank.ToString ();	//順位
				rPanel.transform.FindChild ("score").GetComponent<UnityEngine.UI.Text> ().text = "(" + data.score.ToString () + ")";	//score

				//とくべつな奴
				if (n % 2 == 1) {
					rPanel.GetComponent<UnityEngine.UI.Image> ().color = new Color(0, 0, 0);
				}
				// The first three rows turn on child r1, r2 or r3.
				if (n < 3) {
					//特別な1,2,3のオブジェをオン....
					rPanel.transform.FindChild ("r"+(n+1)).gameObject.SetActive (true);
				}

				n++;
			}//foreach
			// The height covers every row plus the 110 top gap; three rows give 3*82+110 = 356.
			transform.FindChild ("box/ranking/GridGroup").GetComponent<RectTransform> ().sizeDelta = new Vector2 (600, (ranking.Count * 82)+110);	//サイズを変える
			//表示
			transform.FindChild ("box/ranking/GridGroup").gameObject.SetActive (true);
			// Only a non-null list shows the grid and hides the loading indicator.
			transform.FindChild ("box/loading").gameObject.SetActive(false);
		}


	}
	// OKOKボタンをクリック
	public void clickOK(){
		GC.playSE(1);
		// Rows are destroyed before the dialog hides, so the next show starts with an empty grid.
		deleteList ();	//リスト削除

		// Deactivating stops Update from handling more input; the rest of this method still runs.
		gameObject.SetActive(false);
		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		//必要な情報のリセット
		GC.resetOpening ();
		mainRef.BottomBannerShow(false);

		//使い残したLEANを全部キャンセルするのだ！
		LeanTween.cancelAll (false);
		System.GC.Collect();

		int topLevel=1;
		int topFloor = 0;

		//--------- 初期レベルの指定. -----
		if (GM.DEBUG) {
			// int.Parse throws on non-numeric text, which stops this method before
			// startGenarateDungeon.
			topLevel=int.Parse( transform.FindChild("DebugLevel").GetComponent<UnityEngine.UI.InputField>().text );
			// The floor field is one-based and becomes the zero-based topFloor, so "3" gives 2.
			topFloor = int.Parse( transform.FindChild("DebugFloor").GetComponent<UnityEngine.UI.InputField>().text )-1;
		}

		GC.startGenarateDungeon(dungeonID,genid,dropRule,initTime,erank,topLevel,topFloor);

		// References are dropped after the handoff; show looks them up again next time.
		mainRef=null;
		GC=null;
	}

	//1つめのランキングボタン
	public void clickWeekly(){
		// Each tab disables its own button, clears the grid and rebuilds from the stored lists
		// without a new request.
		if (dataLoadOK) {
			transform.FindChild ("box/weeklyrank").GetComponent<UnityEngine.UI.Button>().interactable=false;
			transform.FindChild ("box/lastweekrank").GetComponent<UnityEngine.UI.Button>().interactable=true;
			transform.FindChild ("box/allrank").GetComponent<UnityEngine.UI.Button>().interactable=true;
			deleteList ();	//リスト削除
			makeRankingList (0);
		} 
	}
	public void clickLastWeek(){
		if (dataLoadOK) {
			transform.FindChild ("box/weeklyrank").GetComponent<UnityEngine.UI.Button>().interactable=true;
			transform.FindChild ("box/lastweekrank").GetComponent<UnityEngine.UI.Button>().interactable=false;
			transform.FindChild ("box/allrank").GetComponent<UnityEngine.UI.Button>().interactable=true;
			deleteList ();	//リスト削除
			makeRankingList (1);
		}
	}
	public void clickAll(){
		if (dataLoadOK) {
			transform.FindChild ("box/weeklyrank").GetComponent<UnityEngine.UI.Button>().interactable=true;
			transform.FindChild ("box/lastweekrank").GetComponent<UnityEngine.UI.Button>().interactable=true;
			transform.FindChild ("box/allrank").GetComponent<UnityEngine.UI.Button>().interactable=false;
			deleteList ();	//リスト削除
			makeRankingList (2);
		}
	}
	//ダイアログウィンド表示
	public void open(){
		// Alpha starts at 0 and tweens to 1; the ranking load begins only from openFinish, after
		// the fade.
		canvasGroup = this.gameObject.GetComponent<CanvasGroup>();
		canvasGroup.alpha=0;
		this.gameObject.SetActive(true);
		LeanTween.value(gameObject,0,1,0.15f).setOnUpdate((float val)=> {//--------- (callback)
			canvasGroup.alpha = val;
		}).setOnComplete(openFinish);	//おわったら呼ばれるvoid
	}

	public void openFinish(){
		StartCoroutine (loadRanking ());
	}
		
	public void closeAnime(){
	}
	//閉じるボタンをクリック
	public void close(){
		closeFinish ();
	}
	//ショートカットのために
	public void closeFinish(){
		GC.playSE(1);
		// Reverses the pause set in show; these calls must come before GC is cleared below.
		GC.nowPlaying = true; //こうしん始めちゃう。　
		GC.stopMonster = false;

		mainRef=null;
		GC=null;
		deleteList ();	//リスト削除
		
		this.gameObject.SetActive(false);
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	//ランキングを全部削除
	private void deleteList(){
		// Destroy takes effect at the end of the frame, so rows removed here can still sit in the
		// grid while makeRankingList adds new ones in the same call.
		foreach (Transform child in transform.FindChild("box/ranking/GridGroup").gameObject.transform) {
			foreach (Transform child2 in child.transform) {
				Destroy (child2.gameObject);
			}
			Destroy (child.gameObject);
		}
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	private void UpdateHandler(float value) {
		canvasGroup.alpha = value;
	}
}
