/*
 * Runs a three-tab library panel listing saved quests, defeated monsters and magic items, plus a
 * detail view for one monster. showLibrary must run first: it looks up GC and mainRef, stores
 * GC.nowPlaying in nowPlaingTmp, pauses play and opens tab 0. clickTab clears the grid and builds
 * one list; the quest tab loads quest definitions in a coroutine, reconciles the saved quests
 * against them, then draws rows. closeLibrary restores the saved flags and drops the references
 * that showLibrary set. clickMonsterLibItem puts a model under heroCam's "mon" node and fills the
 * detail panel; closeMonsterDetail destroys that model again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class library : MonoBehaviour {
	
	/// <summary>
	/// Set in showLibrary and nulled in closeLibrary, so every other method needs the library to be
	/// open.
	/// </summary>
	private main mainRef;
	/// <summary>
	/// Quest definitions unpacked in loadQuest; it stays empty until that coroutine finishes, and
	/// getQuestByID searches only this list.
	/// </summary>
	List<quest> questData = new List<quest>();
	
	/// <summary>
	/// Holds GC.nowPlaying as it was on opening, so closeLibrary can put it back.
	/// </summary>
	private bool nowPlaingTmp;
	private gameController GC;
	
	public GameObject monsterDetail;
	public GameObject heroCam;
	
	/// <summary>
	/// Index of the current tab; its button is the one left non-interactable.
	/// </summary>
	private int nowSelectedTab;
	
	public void showLibrary() {
		GC = GameObject.Find("gameController").GetComponent<gameController>();
		mainRef = GameObject.Find("main").GetComponent<main>();
		
		mainRef.BottomBannerShow2(false);
		
		mainRef.setRectSize("frontCanvas/library/Mask",960, 580, 960, GM.ScreenHeight- 440);
		mainRef.setRectSize("frontCanvas/library/listBack",896, 660, 896, GM.ScreenHeight- 400);
		
		transform.FindChild("Mask/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(25f,0);
		
		transform.FindChild("tab0/tx").GetComponent<Text>().text = GM.message[182];
		transform.FindChild("tab1/tx").GetComponent<Text>().text = GM.message[183];
		transform.FindChild("tab2/tx").GetComponent<Text>().text = GM.message[181];
		
		GC.checkDefeatMonster();
		GC.playSE(1);
		// The value is saved before it is cleared; in the other order, closeLibrary would restore
		// false.
		nowPlaingTmp = GC.nowPlaying;
		GC.nowPlaying = false;
		gameObject.SetActive (true);
		
		clickTab(0);
		
		// closeLibrary clears pause and stopMonster again.
		GC.pause = true;
		GC.stopMonster = true;

	}
	
	/// <summary>
	/// Loops over a ToArray copy, so removeQuest can delete entries during the loop. Saved quests
	/// copy achieveNumber and, for kind 0, monsterID from their definition; a saved quest with no
	/// definition is removed. This makes it depend on questData: if questData is empty, every saved
	/// quest is removed.
	/// </summary>
	public void questCleaner() {
		foreach (questSave qd in GM.MyData.myQuest.ToArray()) {
			
			quest tempQuest = getQuestByID(qd.id);
            if (tempQuest != null)
            {
                if (qd.achieveNumber != tempQuest.achieveNumber)
                {
                    qd.achieveNumber = tempQuest.achieveNumber;
                }

                if (tempQuest.achieveKind == 0)
                {
                    if (qd.monsterID != tempQuest.achieveParam)
                    {
                        qd.monsterID = tempQuest.achieveParam;
                    }
                }
            } else {
                GM.MyData.removeQuest(qd.id);
            }
		}
	}
	
	public void clickTab(int tabID) {

		nowSelectedTab = tabID;
		// All three buttons are enabled first, then only the selected one is disabled.
		for (int i = 0; i < 3; i ++) {
			transform.FindChild("tab" + i).GetComponent<Button>().interactable = true;
		}
		transform.FindChild("tab" + nowSelectedTab).GetComponent<Button>().interactable = false;
		// Stops a pending loadQuest so it cannot fill the list after another tab has been picked.
		StopAllCoroutines();
		deleteList();
		transform.FindChild("Mask/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(25f,0);
		
		// Only tab IDs 0 to 2 build a list.
		switch(tabID) {
			case 0:
				StartCoroutine(loadQuest());
				break;
			case 1:
				monsterLivrary();
				break;
			case 2:
				magicLibrary();
				break;
		}
		
	}
	
	
	public void closeLibrary() {
		// GC is still used here and in the next lines, before it is set to null below.
		GC.nowPlaying = nowPlaingTmp;
		mainRef.BottomBannerShow2(true);
		mainRef = null;
		GC.playSE(1);
		GC.pause = false;
		GC.stopMonster = false;
		questData.Clear();
		questData = null;
		GC = null;
		deleteList();
		
		gameObject.SetActive (false);
		
		// Runs after the rows are destroyed and the references are dropped.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	
	
	#region questLogic
	
	
	/// <summary>
	/// Destroys each grid row and that row's direct children. Unity defers Destroy to the end of
	/// the frame, so the loop can run over the transform while removing from it.
	/// </summary>
	private void deleteList() {
		foreach(Transform child0 in transform.FindChild("Mask/GridGroup").gameObject.transform) {
			foreach(Transform child in child0.transform) {
				Destroy(child.gameObject);
			}
			Destroy(child0.gameObject);
		}
	}
	
	
	private IEnumerator loadQuest() {

		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
		// getData is run as a nested coroutine; when it ends, its Current is cast to a byte array
		// and unpacked as the quest list.
		IEnumerator iterator = GM.request.getData(GM.QUEST_LIST+GM.LANGUAGE, "bin/quest.bytes");
		
		yield return StartCoroutine(iterator);
		questData = packer.Unpack<List<quest>>((byte[])iterator.Current);
		
		// Cleaning must come after unpacking, since it looks up definitions in questData.
		questCleaner();
		
		questView();
		
	}
	
	
	/// <summary>
	/// Adds one row for each incomplete saved quest that has a definition, and counts completed
	/// quests in i. Example: 3 completed, 10 saved and 40 definitions give "3/10(40) 7%", since
	/// 3/40*100 = 7.5 is cut to 7. The grid height is (10-3)*220 = 1540, which is 220 for each
	/// incomplete quest.
	/// </summary>
	public void questView() {
		GameObject tempBox;
		GameObject tempListDisplayObj = (GameObject)Resources.Load("UIparts/LibQuest");
		
		transform.FindChild("Mask/GridGroup").GetComponent<GridLayoutGroup>().cellSize = new Vector2(850f,200f);
		
		int i = 0;
		foreach (questSave qu in GM.MyData.myQuest) {
			// Completed quests get no row; they are only counted.
			if (!qu.complete) {
				quest tmpQuest = getQuestByID(qu.id);
				
				if (tmpQuest != null) {
					tempBox = (GameObject)Instantiate(tempListDisplayObj, new Vector3(0, 0, 0), Quaternion.identity);
					tempBox.transform.parent = transform.FindChild("Mask/GridGroup").gameObject.transform;
					tempBox.transform.localScale = new Vector3(1,1,1);
					tempBox.name = "quest" + qu.id;
					
					tempBox.transform.FindChild("star").gameObject.SetActive(false);
					
					string questTx = string.Empty;
					tempBox.transform.FindChild("count").gameObject.SetActive(true);
					// For any achieveKind other than 0 or 1, the name text stays empty.
					switch (tmpQuest.achieveKind) {
						// "*" is replaced by the monster name indexed by achieveParam and "#" by
						// the target. The row shows count/target, and once the count reaches the
						// target it gets a star and a gold tint.
						case 0:	//モンスター討伐
							questTx = GM.message[184];
							questTx = questTx.Replace("*", GC.monsterLibraryData[tmpQuest.achieveParam].name) ;
							questTx = questTx.Replace("#", tmpQuest.achieveNumber.ToString());
							tempBox.transform.FindChild("count").GetComponent<Text>().text = qu.count + "/" +  tmpQuest.achieveNumber;
							if (qu.count >= tmpQuest.achieveNumber) {
								tempBox.transform.FindChild("star").gameObject.SetActive(true);
								tempBox.GetComponent<Image>().color = new Color(242f/255f, 223f/255f, 158f/255f);
							}
							break;
						case 1:	//アイテム自力獲得
							questTx = GM.message[185];
							// Item IDs are offset by 100 into GM.questItem; for example, param 103
							// reads questItem[3].
							questTx = questTx.Replace("*", GM.questItem[tmpQuest.achieveParam - 100].name) ;
							questTx = questTx.Replace("#", tmpQuest.achieveNumber.ToString());
							int tempNum = GM.MyData.checkItemNum(tmpQuest.achieveParam);
							int backPackNum = checkBackPackItem(tmpQuest.achieveParam);
							tempBox.transform.FindChild("count").GetComponent<Text>().text = tempNum + "/" + tmpQuest.achieveNumber + "<color=red>(" + backPackNum + ")</color>";
							// Held and backpack items count together. With 2 held, 1 in the
							// backpack and a target of 3, the row reads "2/3(1)" and gets the
							// star.
							if (tempNum + backPackNum >= tmpQuest.achieveNumber) {
								tempBox.transform.FindChild("star").gameObject.SetActive(true);
								tempBox.GetComponent<Image>().color = new Color(242f/255f, 223f/255f, 158f/255f);
							}
							break;
					}
					tempBox.transform.FindChild("name").GetComponent<Text>().text = questTx;
					tempBox.transform.FindChild("tx").GetComponent<Text>().text = GC.questBoard.GetComponent<questBoard>().awardText(tmpQuest);
					tempBox.transform.FindChild("award").GetComponent<Text>().text = GM.message[186];
					
					// Passes the quest id to the row prefab's components.
					tempBox.SendMessage("initializeMylist", tmpQuest.id);
				}else {
                    //該当のクエストが存在しないので、消してしまいます
                    GM.MyData.removeQuest(qu.id);
                }

			}else {
				i++;
			}
			
		}
		transform.FindChild("info").GetComponent<Text>().text = i + "/" + GM.MyData.myQuest.Count + "(" + questData.Count + ") <color=yellow>" + ((int) ((float) i / questData.Count * 100)).ToString() + "%</color>";
		transform.FindChild("Mask/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2(900, (GM.MyData.myQuest.Count - i) * 220);
		
	}
	
	
	
	public void clickQuest(int id) {
		// Asks for confirmation. On yes, the saved quest is removed and the list is rebuilt from
		// scratch; on no, only a sound plays.
		mainRef.mainDialog.view(delegate(bool success){
			if (success) {
				GC.playSE(3);
				GM.MyData.removeQuest(id);
				deleteList();
				questView();
			} else {
				GC.playSE(1);
			}
		}, GM.message[199]);
	}
	
	/// <summary>
	/// Linear search that returns the first definition with this id, or null if there is none.
	/// </summary>
	public quest getQuestByID(int id) {
		foreach(quest q in questData) {
			if (q.id == id) {
				return q;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Counts the entries in GC.getItem whose kind equals id. This is kept apart from the
	/// checkItemNum total.
	/// </summary>
	public int checkBackPackItem(int id) {
		int ret = 0;
		for (int i = 0; i < GC.getItem.Count; i++) {
			if (GC.getItem[i].kind == id) {
				ret ++;
			}
		}
		return ret;
	}
	#endregion
	
	
	
	#region magic

	/// <summary>
	/// Adds a row for each item in GM.MyData.items where isMagic is true, and measures progress
	/// against a fixed 9. Four magic items give "4/9 44%". The height of rec*220+220 leaves room
	/// for one extra row.
	/// </summary>
	public void magicLibrary() {

		transform.FindChild("Mask/GridGroup").GetComponent<GridLayoutGroup>().cellSize = new Vector2(850f,200f);

		GameObject tempBox;
		
		GameObject tempListDisplayObj = (GameObject)Resources.Load("UIparts/LibMagic");
		int rec = 0;
		for (int i = 0; i < GM.MyData.items.Count; i++) {
			if (GM.MyData.items[i].isMagic()) {
				tempBox = (GameObject)Instantiate(tempListDisplayObj, new Vector3(0, 0, 0), Quaternion.identity);
				tempBox.transform.parent = transform.FindChild("Mask/GridGroup").gameObject.transform;
				tempBox.transform.localScale = new Vector3(1,1,1);
				tempBox.transform.FindChild("name").GetComponent<Text>().text = GM.MyData.items[i].getName();
				tempBox.transform.FindChild("tx").GetComponent<Text>().text = GM.MyData.items[i].getDescription();
				
				GM.MyData.items[i].setItemImageSimple(tempBox.transform);
				rec ++;
			}
		}
		transform.FindChild("info").GetComponent<Text>().text = rec + "/" + "9" +" <color=yellow>" + ((int) ((float) rec / 9 * 100)).ToString() + "%</color>";
		transform.FindChild("Mask/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2(900, rec * 220 + 220);


	}
	#endregion
	
	#region monsterLibrary

	/// <summary>
	/// Pairs a monster id with its sort key so the list can be ordered by sortID.
	/// </summary>
	public class sortMon {
		public int id;
		public int sortid;
		public sortMon(int id, int sortid) {
			this.id = id;
			this.sortid = sortid;
		}
	}

	/// <summary>
	/// Entries with sortID 999 are left out, and the rest are sorted by sortID. sm.id indexes both
	/// monsterLibraryData and defeatedMonterCount, so ids have to match list positions. Monsters
	/// that have been defeated show their count and name and are initialized; the others show a
	/// grey "?????". With 12 listed and 5 defeated, the info reads "5/12 41%" and the height is
	/// 12*140+120 = 1800.
	/// </summary>
	public void monsterLivrary() {
		GameObject tempBox;
		
		GameObject tempListDisplayObj = (GameObject)Resources.Load("UIparts/LibMonsterItem");
		
		transform.FindChild("Mask/GridGroup").GetComponent<GridLayoutGroup>().cellSize = new Vector2(850f,120f);
		
		
		List<sortMon> tempList = new List<sortMon>();
		
		foreach (monsterLibrary ml in GC.monsterLibraryData) {
			if (ml.sortID != 999) {
				tempList.Add(new sortMon(ml.id, ml.sortID));
			}
		}
		
		// List.Sort is not stable, so entries with equal sortID can appear in any order.
		tempList.Sort(compareItem);
		
		int n = 0;
		int rec = 0;
		foreach (sortMon sm in tempList) {
			Debug.Log(n + ": " + sm.id + " " + GC.monsterLibraryData[sm.id].name + ":" + GM.MyData.defeatedMonterCount[sm.id]);
			tempBox = (GameObject)Instantiate(tempListDisplayObj, new Vector3(0, 0, 0), Quaternion.identity);
			tempBox.transform.parent = transform.FindChild("Mask/GridGroup").gameObject.transform;
			tempBox.transform.localScale = new Vector3(1,1,1);
			tempBox.name = "monsterLib" + sm.id;
			if (GM.MyData.defeatedMonterCount[sm.id] > 0) {
				tempBox.transform.FindChild("num").GetComponent<Text>().text = GM.MyData.defeatedMonterCount[sm.id].ToString();
				tempBox.transform.FindChild("name").GetComponent<Text>().text = GC.monsterLibraryData[sm.id].name;
				tempBox.transform.FindChild("tx").GetComponent<Text>().text = GM.message[177];
				tempBox.SendMessage("initialize", sm.id);
				rec ++;
			}else {
				tempBox.transform.FindChild("name").GetComponent<Text>().text = "?????";
				tempBox.transform.FindChild("name").GetComponent<Text>().color = new Color(0.4f, 0.4f, 0.4f);
				tempBox.transform.FindChild("num").GetComponent<Text>().text = string.Empty;
				tempBox.transform.FindChild("tx").GetComponent<Text>().text = string.Empty;
			}
			n ++;
		}
		
		transform.FindChild("info").GetComponent<Text>().text = rec + "/" + n +" <color=yellow>" + ((int) ((float) rec / n * 100)).ToString() + "%</color>";
		transform.FindChild("Mask/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2(900, n * 140 + 120);


	}
	
	/// <summary>
	/// Orders entries by sortid only, smallest first.
	/// </summary>
	int compareItem(sortMon x, sortMon y) {
		if( x.sortid > y.sortid ) return 1;
		if( x.sortid < y.sortid ) return -1;
		return 0;
	}
	
	
	/// <summary>
	/// Hides the hero models, places the camera, and loads the monster prefab.
	/// </summary>
	public void clickMonsterLibItem(int id) {
		heroCam.SetActive(true);
		heroCam.transform.FindChild("hero").gameObject.SetActive(false);
		heroCam.transform.FindChild("endhero").gameObject.SetActive(false);
		heroCam.transform.FindChild("Camera").transform.localPosition = new Vector3(0, 1.7f, -3.7f);
		heroCam.transform.FindChild("Camera").transform.rotation = Quaternion.Euler(14,0,0);
		
		heroCam.transform.FindChild("mon").gameObject.SetActive(true);
		
		GameObject tempMonster;
		float adjustScale;
		float offsetY = 0;
		
		
		// An objectID of 100 or more loads a boss prefab numbered objectID-100; for example, 102
		// loads "boss/boss2".
		if (GC.monsterLibraryData[id].objectID >= 100) {	// boss
			tempMonster = (GameObject)Instantiate(Resources.Load("boss/boss" + (GC.monsterLibraryData[id].objectID - 100).ToString()), new Vector3(0, 0.1f, 0), Quaternion.identity);
			offsetY = tempMonster.GetComponent<bossController>().libOffsetY;
			// Scales the model toward a height of 2.8. Any factor above 1.5 is set to 1: a height
			// of 1.4 gives 2.0, which becomes 1, while a height of 2 keeps 1.4.
			adjustScale = 2.8f / tempMonster.GetComponent<bossController>().height;
			tempMonster.name = "libmon";
		}else {
			tempMonster = (GameObject)Instantiate(Resources.Load("monsters/mon" + GC.monsterLibraryData[id].objectID), new Vector3(0, 0.1f, 0), Quaternion.identity);
			adjustScale = 2.8f / tempMonster.GetComponent<monsterController>().Height;
			offsetY = tempMonster.GetComponent<monsterController>().libOffsetY;
			tempMonster.name = "libmon";
		}
		
		tempMonster.transform.parent =  heroCam.transform.FindChild("mon").transform;
		tempMonster.transform.localPosition = new Vector3(0, offsetY, 0);
		
		if (adjustScale > 1.5f) {
			adjustScale = 1f;
		}
		
		
		tempMonster.transform.localScale = new Vector3(adjustScale,adjustScale ,adjustScale);

		Debug.Log(GC.monsterLibraryData[id].id + "  " + GC.monsterLibraryData[id].name);
		// This runs before the monsterController is removed from the displayed copy.
		if (GC.monsterLibraryData[id].id == 9) {
			tempMonster.GetComponent<monsterController>().vanishingFalse();
		}
		Destroy(tempMonster.GetComponent<monsterController>());
		
		GameObject tempWaku = transform.FindChild("monsterDetail/detail").gameObject;
		
		tempWaku.transform.FindChild("floortx").GetComponent<Text>().text = GM.message[178];
		tempWaku.transform.FindChild("states").GetComponent<Text>().text = GM.message[179];
		tempWaku.transform.FindChild("droptx").GetComponent<Text>().text = GM.message[180];
		
		
		tempWaku.transform.FindChild("name").GetComponent<Text>().text = GC.monsterLibraryData[id].name;
		// A floorMin of 0 shows "?". Equal bounds show one floor, such as "B5"; otherwise a range
		// such as "B3-B7" is shown.
		if (GC.monsterLibraryData[id].floorMin != 0) {
			if (GC.monsterLibraryData[id].floorMin == GC.monsterLibraryData[id].floorMax) {
				tempWaku.transform.FindChild("floor").GetComponent<Text>().text = "B" + GC.monsterLibraryData[id].floorMin.ToString();
			}else {
				tempWaku.transform.FindChild("floor").GetComponent<Text>().text = "B" + GC.monsterLibraryData[id].floorMin.ToString() + "-B" + GC.monsterLibraryData[id].floorMax.ToString();
			}
		}else {
			tempWaku.transform.FindChild("floor").GetComponent<Text>().text = "?";
		}

		
		// Only objectIDs 13, 19, 20, 21 and 29 show the poison marker.
		switch (GC.monsterLibraryData[id].objectID) {
		case 19:
		case 20:
		case 21:
		case 13:
		case 29:
			tempWaku.transform.FindChild("poison").gameObject.SetActive(true);
			break;
		default:
			tempWaku.transform.FindChild("poison").gameObject.SetActive(false);
			break;
		}
		
		tempWaku.transform.FindChild("HP").GetComponent<Text>().text = "<color=black>HP</color> " + GC.monsterLibraryData[id].maxhp.ToString();
		tempWaku.transform.FindChild("DEF").GetComponent<Text>().text = "<color=black>DEF</color> " + GC.monsterLibraryData[id].minDefence.ToString() + "-" +GC.monsterLibraryData[id].maxDefence.ToString();
		tempWaku.transform.FindChild("EXP").GetComponent<Text>().text = "<color=black>EXP</color> " + GC.monsterLibraryData[id].blood.ToString();
		tempWaku.transform.FindChild("AT").GetComponent<Text>().text = "<color=black>ATK</color> " +GC.monsterLibraryData[id].minAttack.ToString() + "-" + GC.monsterLibraryData[id].maxAttack.ToString();
		
		// A drop slot is shown only for a nonzero item id. Its name and "Items/drop_" sprite are
		// read from questItem at id-100.
		if (GC.monsterLibraryData[id].item[0] != 0) {
			tempWaku.transform.FindChild("wakuitem1").gameObject.SetActive(true);
			tempWaku.transform.FindChild("wakuitem1/itemname").GetComponent<Text>().text = GM.questItem[GC.monsterLibraryData[id].item[0] - 100].name;
			tempWaku.transform.FindChild("wakuitem1/item").GetComponent<Image>().sprite = Resources.Load("Items/drop_" + GM.questItem[GC.monsterLibraryData[id].item[0] - 100].imageNumber, typeof(Sprite)) as Sprite;
		}else {
			tempWaku.transform.FindChild("wakuitem1").gameObject.SetActive(false);
		}
		if (GC.monsterLibraryData[id].item[1] != 0) {
			tempWaku.transform.FindChild("wakuitem2").gameObject.SetActive(true);
			tempWaku.transform.FindChild("wakuitem2/itemname").GetComponent<Text>().text = GM.questItem[GC.monsterLibraryData[id].item[1] - 100].name;
			tempWaku.transform.FindChild("wakuitem2/item").GetComponent<Image>().sprite = Resources.Load("Items/drop_" + GM.questItem[GC.monsterLibraryData[id].item[1] - 100].imageNumber, typeof(Sprite)) as Sprite;
		}else {
			tempWaku.transform.FindChild("wakuitem2").gameObject.SetActive(false);
		}
		
		monsterDetail.SetActive(true);
	}
	/// <summary>
	/// Destroys every child of the "mon" node and hides the panel; heroCam itself stays active.
	/// </summary>
	public void closeMonsterDetail() {
		foreach(Transform child in heroCam.transform.FindChild("mon").transform) {
			Destroy(child.gameObject);
		}
		monsterDetail.SetActive(false);
		
	}

	#endregion

}
