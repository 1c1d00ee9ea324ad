/*
 * Shows a scrolling quest board in one of two modes: kind 0 lists quests the player can take, and
 * any other kind lists quests already taken but not yet completed, which can be turned in.
 * showQuestBoard sets the mode, then startBoard finds the shared controllers, pauses play by
 * clearing GC.nowPlaying, and starts loadQuest. loadQuest fetches and unpacks the quest master
 * list, syncs the saved quests against it with questCleaner, and builds the rows. Each row
 * receives its quest id through initialize, and clickQuest routes that id to clickGetQuest or
 * clickMyQuest by mode; both rebuild the rows after a change. close writes back the saved play
 * flag and drops the list, the rows and the references.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class questBoard : MonoBehaviour {
	
	private main mainRef;
	/// <summary>
	/// Value of GC.nowPlaying when the board opened; close writes it back, so the board returns
	/// play to the state it found it in.
	/// </summary>
	private bool nowPlaingTmp;
	private gameController GC;
	/// <summary>
	/// 0 selects the take-a-quest list and any other value the report list; read by loadQuest and
	/// clickQuest.
	/// </summary>
	private int boardKind;
	/// <summary>
	/// Master quest entries unpacked in loadQuest and searched by getQuestByID. close sets this to
	/// null, so it is only usable again after loadQuest has run.
	/// </summary>
	private List<quest> questData = new List<quest>();

	
	void Update () {
		// Releasing Fire2 closes the board; Update only runs while the object is active.
		if(Input.GetButtonUp("Fire2")){
			close();
		}
	}
	
	public void  showQuestBoard (int kind){
		boardKind = kind;
		if(kind == 0){
			transform.FindChild("title").GetComponent<Text>().text = 	GM.message[195];
		}else{
			transform.FindChild("title").GetComponent<Text>().text = 	GM.message[200];			
		}
		startBoard();
		// mainRef is assigned inside startBoard, so this call must come after it, because close
		// sets mainRef to null.
		mainRef.BottomBannerShow2(false);
	}
	
	
	public void  startBoard (){
		GC = GameObject.Find("gameController").GetComponent<gameController>();
		mainRef = GameObject.Find("main").GetComponent<main>(); //mainスクリプトを取り出しています
		mainRef.setRectSize("frontCanvas/questboard/Mask",	960, 695  ,960, GM.ScreenHeight  - 360);
		mainRef.setRectSize("frontCanvas/questboard/listBack",896, 754 ,896, GM.ScreenHeight  - 320);
		transform.FindChild("Mask/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(25, 0);
		GC.playSE(1);
		// The flag is saved before it is cleared, so that close can restore it.
		nowPlaingTmp = GC.nowPlaying;
		GC.nowPlaying = false;
		gameObject.SetActive(true);  
		
		// The rows are built asynchronously, so nothing is listed until the request finishes.
		StartCoroutine(loadQuest());

	}
	

	IEnumerator  loadQuest (){
		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
		
		// send request
		IEnumerator tempRequest = GM.request.getData(GM.QUEST_LIST + GM.LANGUAGE , "bin/quest.bytes");
		// Waits for the request coroutine; its last yielded value, read through Current, is the
		// byte payload unpacked below.
		yield return StartCoroutine(tempRequest);
		
		questData = packer.Unpack<List<quest>> ((byte[])tempRequest.Current);
		// Saved quests are synced before rows are built, so progress targets match the master
		// data.
		questCleaner();
		
		if(boardKind == 0){
			makeList();
		}else{
			makeReportList();
		}
	}
	/// <summary>
	/// Brings every saved quest in line with the master list. Target counts, and for achieveKind 0
	/// quests the target monster, are copied from the master entry. Quests missing from the master
	/// are removed.
	/// </summary>
	public  void  questCleaner (){
		foreach(questSave checkingQ in 	GM.MyData.myQuest){
			quest masterQ = getQuestByID( checkingQ.id );
			if(masterQ != null){
				//　クエストの達成数が更新されていた場合はmastrデータを参照して修正する
				if( checkingQ.achieveNumber != masterQ.achieveNumber){
					checkingQ.achieveNumber = masterQ.achieveNumber;
				}
				//退治クエスト用
				if(masterQ.achieveKind == 0 && checkingQ.monsterID != masterQ.achieveParam){
					checkingQ.monsterID = masterQ.achieveParam;
				}
			}else{
				//クエストマスターから消えていた場合はクエストを削除する
				GM.MyData.removeQuest( checkingQ.id);
			}
		}
	}
	private void  makeReportList (){
		GameObject temp;
		GameObject  UIParts = (GameObject)Resources.Load("UIparts/LibQuest"); 
		int i = 0;
		// When countNonComplete is 0, only the notice is shown and i stays 0, so the grid height
		// becomes 0.
		if(GM.MyData.countNonComplete() == 0){
			transform.FindChild("none").GetComponent<Text>().text = GM.message[204];
			transform.FindChild("none").gameObject.SetActive(true);
		}else{
			transform.FindChild("none").gameObject.SetActive(false);
			foreach(questSave myQuestData in GM.MyData.myQuest){
				//　マスターに無いクエストはリストにも出さない
				quest checkQuest = getQuestByID(myQuestData.id);
				if(checkQuest == null){
					GM.MyData.removeQuest(myQuestData.id);
				}
				
				// Completed quests get no row; i counts rows for the grid height.
				if(checkQuest != null && !myQuestData.complete){
					temp = (GameObject)Instantiate(UIParts, new Vector3(0, 0, 0),Quaternion.identity);
					temp.transform.parent = transform.FindChild("Mask/GridGroup").gameObject.transform;
					temp.transform.localScale = new Vector3(1f, 1f, 1f);
					temp.name = "quest"+ myQuestData.id;
					// The star starts hidden and is lit only when the target is reached.
					temp.transform.FindChild("star").gameObject.SetActive(false);
					//内容
					if(checkQuest != null){
						string questTx = string.Empty;
						//カウント
						temp.transform.FindChild("count").gameObject.SetActive(true);
						switch(checkQuest.achieveKind){
						case 0:
							questTx= GM.message[184];
							questTx = questTx.Replace("*",GC.monsterLibraryData[checkQuest.achieveParam].name);
							questTx = questTx.Replace("#",checkQuest.achieveNumber.ToString() );
							// Hunt progress is the saved count against the target, e.g. 3/5; the
							// star and tint appear once the count reaches achieveNumber.
							temp.transform.FindChild("count").GetComponent<Text>().text = myQuestData.count +"/" +checkQuest.achieveNumber;
							if(myQuestData.count >= checkQuest.achieveNumber){
								temp.transform.FindChild("star").gameObject.SetActive(true);
								temp.GetComponent<Image>().color = new Color(0.94921875f , 0.875f, 0.6171875f, 1);
							}
							break;
						case 1:
							questTx= GM.message[185];
							// Delivery item ids in achieveParam are offset by 100 into questItem,
							// so 103 reads entry 3.
							questTx = questTx.Replace("*",GM.questItem[checkQuest.achieveParam -100].name);
							questTx = questTx.Replace("#",checkQuest.achieveNumber.ToString() );
							int havingNum = GM.MyData.checkItemNum(checkQuest.achieveParam);
							int getNum = checkBackPackItem(checkQuest.achieveParam);

							// Shows held items over the target, then in red the matching entries
							// in GC.getItem. With 2 held, 1 in GC.getItem and a target of 3, it
							// reads 2/3(1), and the star lights because 2+1 reaches 3.
							temp.transform.FindChild("count").GetComponent<Text>().text = havingNum + "/" +checkQuest.achieveNumber + "<color=red>(" +getNum +")</color>";
							if(havingNum + getNum >= checkQuest.achieveNumber){
								temp.transform.FindChild("star").gameObject.SetActive(true);
								temp.GetComponent<Image>().color = new Color(0.94921875f , 0.875f, 0.6171875f, 1);
							}	
							break;
						}
						temp.transform.FindChild("name").GetComponent<Text>().text = questTx;
						temp.transform.FindChild("award").GetComponent<Text>().text = GM.message[186];
						temp.transform.FindChild("tx").GetComponent<Text>().text = awardText( checkQuest );
						//　クリックメソッドにクエストＩＤを送る
						temp.SendMessage("initialize", checkQuest.id );
						i= i+1;	
					}
				}

			}
		}
		// Each row takes 220 units, so 4 rows give a grid 880 high.
		transform.FindChild("Mask/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2(900,i*220   );
	}
	
	/// <summary>
	/// Counts the GC.getItem entries whose kind equals id, one per entry.
	/// </summary>
	public  int checkBackPackItem (int id){
		int resutle = 0;
		for(int i =0; i < GC.getItem.Count; i++){
			if(GC.getItem[i].kind == id){
				 resutle ++;
			}
		}
		return resutle;
	}

	/// <summary>
	/// Turns in a saved quest. If it is done, inventory room is checked for gem rewards; then a
	/// confirmation is shown, and the reward is applied in its callback.
	/// </summary>
	private void  clickMyQuest (int id){
		if (checkQuestDone(id)){
			quest q = getQuestByID(id);
			
			bool checkStone = true;
			int gemKind = 0;
			int gemLevel = 0;
			int num = 0;
			// Reward kinds 9 to 20 are gems, covering 3 kinds of 4 levels. Kind 14 gives gemKind
			// (14-9)/4 = 1 and gemLevel (14-9)%4 = 1.
			if(q.rewardKind >= 9 && q.rewardKind <= 20){
				gemKind = (q.rewardKind - 9) / 4;	// 宝石の種類の特定
				gemLevel = (q.rewardKind - 9) % 4;
				num = GM.MyData.checkJemNum( gemKind , gemLevel);
				// A gem already held needs no new slot; otherwise one slot is needed. With 0 free
				// slots and no matching gem the result is -1, which blocks the turn-in.
				if(GM.MyData.getInventorySpace() - ((num > 0 ) ? 0 : 1) < 0){
					checkStone = false;
				}				
			}

			if(!checkStone){
				mainRef.mainMessage.view(GM.message[210]);
			}else{
				mainRef.mainDialog.view(delegate(bool success) {	
					if( success){	
						GC.playSE(5);
						// Marked complete before the rebuild, so the new report list leaves this
						// quest out.
						GM.MyData.getMyQuestById(id).complete = true;
						string messageStr = GM.message[203];
						if(q.achieveKind == 1){
							// Delivery quests take achieveNumber items from the held stack; a -1
							// from getIDfromItemKind skips the removal.
							int itemID = GM.MyData.getIDfromItemKind(q.achieveParam);
							if( itemID != -1){
								GM.MyData.reduceItem(itemID,q.achieveNumber );
							}
							messageStr = GM.message[205];
							messageStr = messageStr.Replace("*",GM.questItem[q.achieveParam -100].name);
							messageStr = messageStr.Replace("#",q.achieveNumber.ToString() );	
						}
						string rewardMessage = string.Empty;
						switch(q.rewardKind ){
						case 1:
							GM.MyData.maxConsumeItem[0] = GM.MyData.maxConsumeItem[0] + q.rewardParam;
							rewardMessage = (GM.message[187] + " +" + q.rewardParam.ToString());
							break;
						case 2:
							GM.MyData.maxConsumeItem[1] = GM.MyData.maxConsumeItem[1] + q.rewardParam;
							rewardMessage = (GM.message[188] + " +" + q.rewardParam.ToString());
							break;
						case 3:
							GM.MyData.maxConsumeItem[2] = GM.MyData.maxConsumeItem[2] + q.rewardParam;
							rewardMessage = (GM.message[189] + " +" + q.rewardParam.ToString());
							break;
						case 4:
							GM.MyData.maxConsumeItem[3] = GM.MyData.maxConsumeItem[3] + q.rewardParam;
							rewardMessage = (GM.message[190] + " +" + q.rewardParam.ToString());
							break;
						case 5:
							GM.MyData.maxConsumeItem[4] = GM.MyData.maxConsumeItem[4] + q.rewardParam;
							rewardMessage = (GM.message[191] + " +" + q.rewardParam.ToString());
							break;
						case 6:
							GM.MyData.gold = GM.MyData.gold + q.rewardParam;
							rewardMessage = (q.rewardParam.ToString() + GM.message[192]);
							break;
						case 7:
							GM.MyData.EXTENDITEM = GM.MyData.EXTENDITEM + q.rewardParam;
							rewardMessage = ( GM.message[193] + " +" + q.rewardParam.ToString());
							break;
						case 8:
							// Integer division: a rewardParam of 25 adds 2, while the message
							// shows +25.
							GM.MyData.extendBlood = GM.MyData.extendBlood + (q.rewardParam / 10);
							rewardMessage = (GM.message[194] + " +" + q.rewardParam.ToString());
							break;
						default:
							// This branch uses gemKind and gemLevel from above, which stay 0
							// unless rewardKind was 9 to 20.
							for(int i = 0; i < q.rewardParam; i++){
								GM.MyData.getItem(new item(20 + gemKind, gemLevel));
							}

							item tempItem = new item(20 + gemKind, gemLevel);
							rewardMessage =  tempItem.getName() + " +" + q.rewardParam.ToString();

							break;
						}
						mainRef.mainMessage.view(messageStr + "\n<color=yellow>" + rewardMessage + "</color>");

						// Refreshes status and rebuilds the report list, so the turned-in quest
						// disappears.
						mainRef.setStatus();
						deleteList();
						makeReportList();
					}else{
						GC.playSE(1);
					}
				}, GM.message[202]);
			}

		}else{
			//クエスト未達成
			mainRef.mainMessage.view(GM.message[201]);
		}
	}

	/// <summary>
	/// Hunt quests compare the saved kill count. Delivery quests count only items held in MyData,
	/// not entries in GC.getItem. Any other achieveKind returns false.
	/// </summary>
	public bool checkQuestDone(int id){
		quest q = getQuestByID(id);
		questSave tempSave = GM.MyData.getMyQuestById(id);
		switch(q.achieveKind){
		case 0:
			if(tempSave.count >= q.achieveNumber){
				return true;
			}
			break;
		case 1:
			if(GM.MyData.checkItemNum(q.achieveParam) >= q.achieveNumber){
				return true;
			}
			break;
		}
		return false;
	}

	/// <summary>
	/// Builds the take-a-quest list from questData. A quest is kept when its unlock rule passes and
	/// checkQuest does not report its id as already saved.
	/// </summary>
	private void  makeList (){

		List<quest> onSale = new List<quest>();

		GameObject temp;
		GameObject UIParts = (GameObject)Resources.Load("UIparts/LibQuest"); 
		
		foreach(quest onceChecking in questData){
			bool passed = false;
			// kind selects the unlock rule tested against param: 0 always passes, 1 needs a
			// cleared dungeon id of at least param, 2 needs quest param complete, and 3 needs item
			// param held. 4 and unknown kinds never pass.
			switch(onceChecking.kind){
			case 0://常時公開
				passed = true;
				break;
			case 1://ダンジョンクリア
				if(GM.MyData.getClearedDungeonID( 1 ) >= onceChecking.param){
					passed = true;
				}
				break;
			case 2://クエスト進行
				if(GM.MyData.checkQuestComplete(onceChecking.param) ){
					passed = true;
				}
				break;
			case 3://アイテム所持
				if( GM.MyData.checkItemNum(onceChecking.param) > 0){
					passed = true;
				}
				break;
				
			case 4://果て
				break;
			}
			if(passed && !GM.MyData.checkQuest(onceChecking.id) ){
				// The placeholder is replaced at once, so onSale holds the questData objects
				// themselves.
				onSale.Add(new quest());
				onSale[onSale.Count - 1] = onceChecking;
			}
		}
		
		int i = 0;
		if(onSale.Count == 0){
			transform.FindChild("none").GetComponent<Text>().text = GM.message[198];
			transform.FindChild("none").gameObject.SetActive(true);
		}else{
			transform.FindChild("none").gameObject.SetActive(false);
			
			foreach(quest thisQuest in onSale){
				temp = (GameObject)Instantiate(UIParts, new Vector3(0, 0, 0),Quaternion.identity);
				temp.transform.parent = transform.FindChild("Mask/GridGroup").gameObject.transform;
				temp.transform.localScale = new Vector3(1f, 1f, 1f);
				temp.name = "quest"+ thisQuest.id;
				//内容
				string questTx = string.Empty;
				switch(thisQuest.achieveKind){
				case 0:
					questTx= GM.message[184];
					questTx = questTx.Replace("*",GC.monsterLibraryData[thisQuest.achieveParam].name);
					questTx = questTx.Replace("#",thisQuest.achieveNumber.ToString() );
					break;
				case 1:
					questTx= GM.message[185];
					questTx = questTx.Replace("*",GM.questItem[thisQuest.achieveParam -100].name);
					questTx = questTx.Replace("#",thisQuest.achieveNumber.ToString() );
					break;
				}
				temp.transform.FindChild("name").GetComponent<Text>().text = questTx;
				temp.transform.FindChild("tx").GetComponent<Text>().text = awardText( thisQuest );
				temp.transform.FindChild("award").GetComponent<Text>().text = GM.message[186];
				temp.transform.FindChild("star").gameObject.SetActive(false);
				temp.transform.FindChild("count").gameObject.SetActive(false);
				//　クリックメソッドにクエストＩＤを送る
				temp.SendMessage("initialize", thisQuest.id );
				i++;	
			}
		}
		// One extra 220 unit row is added, so 3 quests give 880.
		transform.FindChild("Mask/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2(900,i*220 + 220  );

	}

	/// <summary>
	/// After confirmation, adds a quest to the saved list, but only while open quests number fewer
	/// than GM.MAXQUEST.
	/// </summary>
	private void  clickGetQuest ( int id){
		if( GM.MyData.countNonComplete() < GM.MAXQUEST){
			mainRef.mainDialog.view(delegate(bool success) {	
				if( success){	
					GC.playSE(3);
					//　すでに同じクエストが支給されていないかは確認済みなのでそのまま渡す
					quest q = getQuestByID(id);
					switch(q.achieveKind){
					case 0:
						GM.MyData.myQuest.Add( new questSave( id, q.achieveParam , q.achieveNumber));
						break;
					default://　アイテム納品くえすとは対象モンスターをー１にしておくことで引っ掛からないようにする
						GM.MyData.myQuest.Add( new questSave( id ,-1 , q.achieveNumber));
						break;
					}
					// The rebuild drops the quest just taken, because makeList skips ids that
					// checkQuest reports.
					deleteList();
					makeList();
				}else{
					GC.playSE(1);
				}
			}, GM.message[196]);
		}else{
			mainRef.mainMessage.view(GM.message[197]);
		}
	}

	/// <summary>
	/// Routes a row's quest id by boardKind, to taking a quest or to turning one in.
	/// </summary>
	public void  clickQuest ( int id){
		if(boardKind == 0){
			clickGetQuest(id);
		}else{
			clickMyQuest(id);
		}
	}

	/// <summary>
	/// Linear search of questData; returns null when the id is not in the master list.
	/// </summary>
	public quest getQuestByID(int id){
		foreach(quest temp in questData){
			if(temp.id == id){
				return temp;
			}
		}
		return null;
	}
	/// <summary>
	/// Reverses startBoard: it shows the banner, restores the play flag, drops the data and rows,
	/// then unloads unused assets. mainRef and GC end up null, so startBoard must run before this
	/// object uses them again.
	/// </summary>
	public  void  close (){ 
		mainRef.BottomBannerShow2(true);
		GC.nowPlaying = nowPlaingTmp;
		mainRef = null;
		GC.playSE(1);
		questData.Clear();
		questData = null;
		GC = null;
		deleteList();
		gameObject.SetActive(false);
		//アセットキャッシュのクリア
		Resources.UnloadUnusedAssets();
		System.GC.Collect(); 
	}
	private void  deleteList (){
		// Destroys each row and its children; Unity carries out Destroy at the end of the frame.
		foreach (Transform child in transform.FindChild("Mask/GridGroup").gameObject.transform) {
			foreach (Transform childE in child.transform) {
				GameObject.Destroy(childE.gameObject);
			}
			GameObject.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Formats a reward. Kind 6 reads as gold. Kinds 9 to 20 combine a gem name from message 207
	/// onward with a level name from message 154 onward. Other kinds read message 186 plus the
	/// kind, so kind 3 reads message 189 followed by +param.
	/// </summary>
	public string awardText( quest q){
		string returnString = string.Empty;
		if(q.rewardKind == 6){
			returnString = q.rewardParam  + " " + GM.message[192];
		}else if(q.rewardKind >= 9 && q.rewardKind <= 20){
			returnString = GM.message[207 + (q.rewardKind - 9 )/ 4] + GM.message[154 + (q.rewardKind - 9 ) % 4] + " x" + q.rewardParam;
		}else{
			returnString = GM.message[187 + q.rewardKind -1] + " +" + q.rewardParam;
		}
		return returnString;
	}
}
