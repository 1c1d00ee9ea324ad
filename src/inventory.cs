/*
 * Runs the inventory screen: a scrollable grid of the player's items filtered by tab, a status
 * panel with equipped totals and the change a selected item would make, and dialogs to equip,
 * unequip, lock, sell and sort. showInventory must run first, since it fetches the gameController
 * and main references that most other methods use and that closeInventory clears. The list is
 * built by makeList and rebuilt by reListItems after any change to GM.MyData.items. A selection
 * lives in nowSelected as an index into the full items list, and each grid box is named after that
 * same index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class inventory : MonoBehaviour {
	private main mainRef;
	/// <summary>
	/// Holds GC.nowPlaying while the inventory is open; closeInventory puts it back.
	/// </summary>
	private bool nowPlaingTmp;

	private gameController GC;
	/// <summary>
	/// Index into GM.MyData.items of the highlighted item, or -1 for none. It is always an index
	/// into the full list, not a position within the current tab.
	/// </summary>
	private int nowSelected;
	public GameObject heroCam;
	public GameObject statusPanel;
	public GameObject dialoguePanel;
	/// <summary>
	/// Stat totals of all equipped items, filled by setStatus and used as the baseline by
	/// setStatusDif and setEquipDialogue.
	/// </summary>
	int equip_hp;
	int equip_critical;
	int equip_attack;
	int equip_deffence;

	private Animator animatorArm;
	private Animator animatorShield;

	/// <summary>
	/// Stat totals as they would be if the selected item replaced whatever is equipped in its slot.
	/// setStatusDif fills them, and setEquipDialogue reads them later.
	/// </summary>
	private int sel_hp;
	private int sel_critical;
	private int sel_attack;
	private int sel_deffence;

	public void showInventory(){
		GC = GameObject.Find ("gameController").GetComponent<gameController>();
		mainRef = GameObject.Find ("main").GetComponent<main> ();

		base.transform.FindChild ("title").gameObject.GetComponent<Text> ().text = GM.message [167];

		base.transform.FindChild ("sortBtn/Text").gameObject.GetComponent<Text> ().text = GM.message [168];
		base.transform.FindChild ("sellAll/Text").gameObject.GetComponent<Text> ().text = GM.message [170];

		GC.playSE (1);
		setStatus ();
		// Pauses play while the screen is open and keeps the old flag for closeInventory.
		nowPlaingTmp = GC.nowPlaying;
		GC.nowPlaying = false;
		mainRef.BottomBannerShow2 (false);

		mainRef.setRectSize ("frontCanvas/inventory/lists/Mask", 960f, GM.ScreenHeight - 299f, 960f, GM.ScreenHeight - 750f);
		mainRef.setRectSize ("frontCanvas/inventory/lists/listBack", 896f, GM.ScreenHeight - 246f, 896f, GM.ScreenHeight - 710f);

		// Provisional height only; clickTab at the end calls makeList, which sets the final height
		// from the visible item count.
		base.transform.FindChild ("lists/Mask/GridGroup").GetComponent<RectTransform> ().sizeDelta =  new Vector2(900,(GM.MyData.items.Count / 4 * 230) + 200);
		base.transform.FindChild ("lists/Mask/GridGroup").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (25, 0);
	
		animatorArm = null;
		animatorShield = null;
		gameObject.SetActive (true);
		heroCam.SetActive (true);
		heroCam.transform.FindChild ("hero").gameObject.SetActive (true);
		heroCam.transform.FindChild ("mon").gameObject.SetActive (false);
		heroCam.transform.FindChild ("endhero").gameObject.SetActive (false);
		heroCam.transform.FindChild ("Camera").transform.localPosition = new Vector3(0, 0.82f, -3.7f);
		heroCam.transform.FindChild ("Camera").transform.rotation = Quaternion.Euler (0, 0, 0);

		// Tab 0 shows every item, resets the selection to -1 and builds the grid.
		clickTab (0);
	}

	/// <summary>
	/// Refreshes the hero model and the status panel from the equip flags, then the selection diff.
	/// Each slot is first cleared to its empty look, then filled for each equipped item, using the
	/// slot named "equip" plus getInventoryKind.
	/// </summary>
	public void setStatus(){
		//装備してる武器盾鎧の見た目をセットする
		setArm();
		setShield();
		//ステータスをセットする
		//装備してるアイテムを表示
		for (int i = 1; i <= 3;i++){
			statusPanel.transform.FindChild ("equip" + i + "/effect").gameObject.SetActive (false);
			statusPanel.transform.FindChild ("equip" + i + "/Image").gameObject.SetActive (false);
			statusPanel.transform.FindChild ("equip" + i + "/option").gameObject.SetActive (false);
			statusPanel.transform.FindChild ("equip" + i + "/equiptext").gameObject.SetActive (true);
			statusPanel.transform.FindChild ("equip" + i + "/ename").GetComponent<Text>().text = string.Empty;
		}
		for (int i = 0; i < GM.MyData.items.Count;i++){
			if (GM.MyData.items [i].equip > 0) {
				GM.MyData.items [i].setItemImage (statusPanel.transform.FindChild ("equip" + GM.MyData.items [i].getInventoryKind()).transform);
				statusPanel.transform.FindChild ("equip" + GM.MyData.items [i].getInventoryKind() + "/equiptext").gameObject.SetActive (false);

				statusPanel.transform.FindChild ("equip" + GM.MyData.items [i].getInventoryKind() + "/ename").GetComponent<Text>().text = GM.MyData.items [i].getName ();
			}
		}

		equip_hp = 0;
		equip_critical = 0;
		equip_attack = 0;
		equip_deffence = 0;
		for (int i = 0; i < GM.MyData.items.Count;i++){
			if (GM.MyData.items [i].equip > 0) {
				equip_hp		+= GM.MyData.items [i].getHp ();
				equip_critical	+= GM.MyData.items [i].getCritical ();
				equip_attack	+= GM.MyData.items [i].getAttack ();
				equip_deffence	+= GM.MyData.items [i].getDeffence ();
			}
		}

		statusPanel.transform.FindChild ("sttx0").GetComponent<Text> ().text = equip_attack.ToString ();
		statusPanel.transform.FindChild ("sttx1").GetComponent<Text> ().text = equip_deffence.ToString ();
		// Shown HP is a base of 101 plus equipped HP plus a drinking bonus; for example 30
		// equipped HP and a bonus of 5 give 136.
		statusPanel.transform.FindChild ("sttx2").GetComponent<Text> ().text = (101 + equip_hp + GM.MyData.drinkingParam[2]).ToString ();		
		statusPanel.transform.FindChild ("sttx3").GetComponent<Text> ().text = equip_critical.ToString ();
		// Each of the three terms is scaled by 10: 2 + 3 + 1 gives 60.
		statusPanel.transform.FindChild ("sttx4").GetComponent<Text> ().text = (GM.MyData.drinkingParam[0] * 10 + GM.MAXBLOODTIME * 10 + GM.MyData.extendBlood * 10).ToString ();
		setStatusDif ();
	}

	/// <summary>
	/// Compares current totals with the totals if the selected item were worn instead. It starts
	/// from the selected item's stats and adds every equipped item of another slot, so the current
	/// item in that slot drops out. For example, a worn sword with 10 attack and a selected sword
	/// with 15 attack give +5. Selecting the worn item itself gives 0, which diffTx shows as blank.
	/// </summary>
	public void setStatusDif(){
		if (nowSelected != -1) {
			// Needs the selected item box to exist in the grid, so it must run after makeList.
			base.transform.FindChild ("lists/Mask/GridGroup/itembox" + nowSelected + "/selectEquip").gameObject.SetActive (true);

			sel_hp = GM.MyData.items [nowSelected].getHp();
			sel_critical = GM.MyData.items [nowSelected].getCritical();
			sel_attack = GM.MyData.items [nowSelected].getAttack();
			sel_deffence = GM.MyData.items [nowSelected].getDeffence();

			for (int i = 0; i < GM.MyData.items.Count;i++){
				if (GM.MyData.items [i].equip > 0 && GM.MyData.items[i].getInventoryKind() != GM.MyData.items [nowSelected].getInventoryKind()) {
					sel_hp			+= GM.MyData.items [i].getHp ();
					sel_critical	+= GM.MyData.items [i].getCritical ();
					sel_attack		+= GM.MyData.items [i].getAttack ();
					sel_deffence	+= GM.MyData.items [i].getDeffence ();
				} 
			}
			statusPanel.transform.FindChild ("tosttx0").GetComponent<Text> ().text = diffTx (sel_attack - equip_attack);
			statusPanel.transform.FindChild ("tosttx1").GetComponent<Text> ().text = diffTx (sel_deffence - equip_deffence);
			statusPanel.transform.FindChild ("tosttx2").GetComponent<Text> ().text = diffTx (sel_hp - equip_hp);
			statusPanel.transform.FindChild ("tosttx3").GetComponent<Text> ().text = diffTx (sel_critical - equip_critical);

		} else {
			statusPanel.transform.FindChild ("tosttx0").GetComponent<Text> ().text = string.Empty;
			statusPanel.transform.FindChild ("tosttx1").GetComponent<Text> ().text = string.Empty;
			statusPanel.transform.FindChild ("tosttx2").GetComponent<Text> ().text = string.Empty;
			statusPanel.transform.FindChild ("tosttx3").GetComponent<Text> ().text = string.Empty;
		}
	}

	/// <summary>
	/// Blank for zero, blue with a leading plus for gains, red for losses; the minus sign comes
	/// from ToString.
	/// </summary>
	private string diffTx(int num){
		if (num == 0) {
			return string.Empty;
		} else if (num > 0) {
			return "<color=#2b92fc>+"+num.ToString()+"</color>";
		} else {
			return "<color=#f2191e>" + num.ToString () + "</color>";
		}
	}

	/// <summary>
	/// Loads prefab "players/arm" plus (rank + 1) of the first item whose equip is 1, or "arm0"
	/// when none is equipped. The old arm child is destroyed first so only one stays under the
	/// body.
	/// </summary>
	public void setArm(){
		int type = 0;
		for (int i = 0; i < GM.MyData.items.Count;i++){
			if (GM.MyData.items [i].equip == 1) {
				type = GM.MyData.items[i].rank + 1;
				break;
			}
		}
		//剣をセット
		if (heroCam.transform.FindChild ("hero/body/arm"))
			Destroy(heroCam.transform.FindChild ("hero/body/arm").gameObject);
		
		GameObject arm = Instantiate((Resources.Load("players/arm" + type)),new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		arm.transform.parent = heroCam.transform.FindChild ("hero/body/").transform;
		arm.name = "arm";
		arm.transform.localPosition = new Vector3(0.13f, 0.25f, 0);
		arm.transform.localRotation = Quaternion.Euler(270, 180, 180);
		animatorArm = arm.GetComponent<Animator>();
	}
	/// <summary>
	/// Same approach for equip value 2. A shield is created only when one is worn, and the left arm
	/// prefab is chosen to match: left_arm1 with a shield, left_arm0 without.
	/// </summary>
	public void setShield(){

		int type = 0;
		for (int i = 0; i < GM.MyData.items.Count;i++){
			if (GM.MyData.items [i].equip == 2) {
				type = GM.MyData.items[i].rank + 1;
				break;
			}
		}
		if (heroCam.transform.FindChild ("hero/body/shield"))
			Destroy(heroCam.transform.FindChild ("hero/body/shield").gameObject);

		if (heroCam.transform.FindChild ("hero/body/leftarm"))
			Destroy(heroCam.transform.FindChild ("hero/body/leftarm").gameObject);

		if (type != 0) {
			GameObject shield = Instantiate ((Resources.Load ("players/shield" + type)), new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;
			shield.transform.parent = heroCam.transform.FindChild ("hero/body").transform;
			shield.name = "shield";
			shield.transform.localPosition = new Vector3 (-0.157f, 0.1771653f, 0.1377953f);
			shield.transform.localRotation = Quaternion.Euler (-90, 0, 0);
			animatorShield = shield.GetComponent<Animator> ();
		}
		GameObject leftarm = Instantiate((Resources.Load("players/left_arm" + ((type == 0)?0:1))),new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		leftarm.transform.parent = heroCam.transform.FindChild ("hero/body").transform;
		leftarm.transform.localScale = new Vector3(1, 1, 1);
		leftarm.transform.localPosition = new Vector3(0.00f, 0.00f, (0.00f));
		leftarm.transform.localRotation = Quaternion.Euler(0, 0, 0);
		leftarm.name = "leftarm";
	}
	public void showInventory_box(){
		//ボックスを開く
		base.transform.FindChild ("title").GetComponent<Text>().text = "INVENTORY <color=white>" + GM.MyData.items.Count + "/" +   (GM.MAXITEM + GM.MyData.EXTENDITEM ) +"</color>";
		// Clears the selection before showInventory, whose setStatus call reads nowSelected.
		nowSelected = -1;
		showInventory ();

	}

	/// <summary>
	/// 0 = all items, 1 to 3 = one equipment slot by getInventoryKind, 4 = items whose kind is 4 or
	/// more.
	/// </summary>
	private int nowSelectedTab;


	/// <summary>
	/// Creates one itembox prefab per item that passes the tab filter. The loop runs to capacity,
	/// but only indexes below the item count produce boxes. Each box is named "itembox" plus its
	/// index in the full list, so clickItem, clickEquip and setStatusDif can find it by path.
	/// </summary>
	public void makeList(){
		//アイテムリストの作成
		//nowSelectedTab 0.全部　1~3　装備 4.それ以外


		base.transform.FindChild ("box/nowcount").gameObject.GetComponent<Text> ().text = GM.MyData.items.Count.ToString ();
		base.transform.FindChild ("box/maxcount").gameObject.GetComponent<Text> ().text = (GM.MAXITEM + GM.MyData.EXTENDITEM).ToString ();

		GameObject addObj = (GameObject)Resources.Load ("UIparts/itembox");
		GameObject addList;
		int count = 0;
		for (int i = 0; i < GM.MAXITEM + GM.MyData.EXTENDITEM; i++) {
			if (i < GM.MyData.items.Count) {
				// Items of kind 4 or more also show on tab 0 and tab 4.
				if (GM.MyData.items [i].getInventoryKind () == nowSelectedTab || nowSelectedTab == 0 || (nowSelectedTab == 4 && GM.MyData.items [i].kind >= 4)) {
					count++;
					addList = (GameObject)Instantiate (addObj, new Vector3 (0, 0, 0),
					                       Quaternion.identity);
					addList.transform.parent = base.transform.FindChild ("lists/Mask/GridGroup").gameObject.transform;
					addList.transform.localScale = new Vector3 (1, 1, 1);
					addList.name = "itembox" + i;

					//アイテム設置
					GM.MyData.items [i].setItemImage (addList.transform);

					if (GM.MyData.items [i].equip > 0) {
						addList.transform.FindChild ("select").gameObject.SetActive (true);
						addList.transform.FindChild ("E").gameObject.SetActive (true);
					}

					if (GM.MyData.items [i].kind < 4) { //装備か武器アイテムの説明文を書く
						addList.transform.FindChild ("selectEquip/eqitem").gameObject.SetActive (true);
						addList.transform.FindChild ("selectEquip/eqitem/name").GetComponent<Text> ().text = GM.MyData.items [i].getName ();
						addList.transform.FindChild ("selectEquip/eqitem/Tx").GetComponent<Text> ().text = GM.MyData.items [i].getParam ();
						for (int k = 0; k < 4; k++) {
							addList.transform.FindChild ("selectEquip/eqitem/st" + k).gameObject.SetActive (false);
						}
						addList.transform.FindChild ("selectEquip/eqitem/st" + GM.MyData.items [i].kind).gameObject.SetActive (true);
						// Stars up to the rarity are opaque and the rest are faded: rarity 3
						// lights stars 1 to 3 and dims 4 and 5.
						for (int k = 1; k <= 5; k++) {
							if (k > GM.MyData.items [i].rare) {
								addList.transform.FindChild ("selectEquip/eqitem/star" + k).GetComponent<Image> ().color = new Color (1, 1, 1, 0.3f);
							} else {
								addList.transform.FindChild ("selectEquip/eqitem/star" + k).GetComponent<Image> ().color = new Color (1, 1, 1, 1);
							}
						}
						addList.transform.FindChild ("selectEquip/eqitem/name").GetComponent<Text> ().text = GM.MyData.items [i].getName ();

					} else {
						addList.transform.FindChild ("selectEquip/desc").gameObject.SetActive (true);
						addList.transform.FindChild ("selectEquip/desc").GetComponent<Text> ().text = GM.MyData.items [i].getName () ;
					}
					if (GM.MyData.items [i].numItem) {
						addList.transform.FindChild ("num").GetComponent<Text> ().text = GM.MyData.items [i].num.ToString ();
						addList.transform.FindChild ("num").gameObject.SetActive (true);
					}

					//ポインタ設定
					addList.SendMessage ("initialize", i);
				}
			}
		}
		//行数をカウントする
		base.transform.FindChild ("lists/Mask/GridGroup").GetComponent<RectTransform> ().sizeDelta =  new Vector2(900,Mathf.Ceil((float)count/4) * 220 + 50);

	}
	/// <summary>
	/// The first tap moves the highlight and updates the diff; a second tap on the same item opens
	/// its dialog.
	/// </summary>
	public void clickItem(int id){
		GC.playSE (3);
		if (nowSelected == id) {
			openDialogue ();
		} else {
			if (nowSelected != -1) {
				base.transform.FindChild ("lists/Mask/GridGroup/itembox" + nowSelected + "/selectEquip").gameObject.SetActive (false);
			}
			base.transform.FindChild ("lists/Mask/GridGroup/itembox" + id+ "/selectEquip").gameObject.SetActive (true);
			nowSelected = id;
			setStatusDif ();
			//ステータスをセットしなおす
		}
	}

	/// <summary>
	/// After confirmation, the item equipped in the same slot (found by searchEquip) is unequipped
	/// and its box unmarked. Then the selected item gets equip set to its slot kind, which is the
	/// value setArm and setShield look for.
	/// </summary>
	public void clickEquip(){
		//同じ装備を一度脱いでから再度つける
		mainRef.mainDialog.view(delegate(bool success){
			if (success) {
				int kind = GM.MyData.items [nowSelected].getInventoryKind ();
				int idx = GM.MyData.searchEquip (kind);
				if (idx != -1) {
					base.transform.FindChild ("lists/Mask/GridGroup/itembox" + idx + "/select").gameObject.SetActive (false);
					base.transform.FindChild ("lists/Mask/GridGroup/itembox" + idx + "/E").gameObject.SetActive (false);
					GM.MyData.items [idx].equip = 0;
				}
				base.transform.FindChild ("lists/Mask/GridGroup/itembox" + nowSelected + "/select").gameObject.SetActive (true);
				base.transform.FindChild ("lists/Mask/GridGroup/itembox" + nowSelected + "/E").gameObject.SetActive (true);
				GM.MyData.items [nowSelected].equip = kind;
				GC.playSE (34);
				setStatus ();
				closeDialogue ();
			} else {
				GC.playSE (1);
			}
		}
		,GM.message[7]);
	}

	/// <summary>
	/// Stackable items go through a quantity picker; the rest are sold one at a time.
	/// </summary>
	public void clickSell(){
		GC.playSE (1);
		if (GM.MyData.items [nowSelected].numItem) {
			sellMulti();
		} else {
			sellOne();
		}
	}
	private void sellMulti(){
		// The callback gets the chosen count, or -1 on cancel. The picker's range is 1 to the
		// stack size, so selling the whole stack removes the entry and clears the selection, while
		// a smaller count only lowers num. Example: a price of 20 with 3 sold adds 60 gold.
		mainRef.mainDialog.viewNumber(delegate(int success){
			if(success != -1){
				GC.playSE(2);
				GM.MyData.gold += GM.MyData.items [nowSelected].getSellPrice() * success;
				mainRef.mainMessage.view(GM.message[131]);
				if(GM.MyData.items[nowSelected].num == success){
					GM.MyData.items.Remove (GM.MyData.items[nowSelected]);
					nowSelected = -1;
					reListItems();
					closeDialogue();
				}else{
					GM.MyData.items[nowSelected].num -= success;
					reListItems();
				}
			}else{
				GC.playSE(1);
			}
		}
		,GM.message[130] + "\n<color=yellow>" + GM.MyData.items [nowSelected].getName () + "\n</color><color=red>" + GM.MyData.items [nowSelected].getSellPrice () + " GOLD/1</color>"
		,GM.message[3],GM.message[9],1,GM.MyData.items[nowSelected].num, GM.MyData.items[nowSelected].getSellPrice());
	}
	private void sellOne(){
		// A locked item opens no dialog, so nothing is sold.
		if (!GM.MyData.items [nowSelected].locked) {
			mainRef.mainDialog.view(delegate(bool success) {
				if (success) {
					GC.playSE (2);
					GM.MyData.gold += GM.MyData.items [nowSelected].getSellPrice ();
					GM.MyData.items.Remove (GM.MyData.items [nowSelected]);
					nowSelected = -1; 
					reListItems ();
					closeDialogue ();
				} else {
					GC.playSE (1);
				}
			}
			, GM.message [128] + "\n<color=yellow>" + GM.MyData.items [nowSelected].getName () + "\n</color><color=red>" + GM.MyData.items [nowSelected].getSellPrice () + " GOLD</color>");
		}
	}
	/// <summary>
	/// Rebuilds the grid from the current list, then the status. makeList must come first because
	/// setStatusDif looks up the selected box.
	/// </summary>
	private void reListItems(){
		deleteList ();
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
		makeList();
		setStatus();
	}

	public void removeEquip(){
		mainRef.mainDialog.view(delegate(bool success){
			if (success) {
				GM.MyData.items [nowSelected].equip = 0;
				GC.playSE (34);
				nowSelected = -1;
				reListItems ();
				closeDialogue ();
			} else {
				GC.playSE (1);
			}
		}
		,GM.message[2]);
		// Runs right after the dialog opens, before any answer. On confirm, the callback refreshes
		// everything again through reListItems.
		setStatus ();
	}

	public void clickTab(int tabID){
		nowSelected = -1;
		nowSelectedTab = tabID;
		// Five tabs, 0 to 4. The active tab's button is disabled to mark it, and the scroll
		// position is reset.
		for (int i = 0; i <= 4; i++) {
			base.transform.FindChild ("lists/tab" + i).GetComponent<Button> ().interactable = true;
		}
		base.transform.FindChild ("lists/tab" + nowSelectedTab).GetComponent<Button> ().interactable = false;
		deleteList ();
		makeList ();
		base.transform.FindChild ("lists/Mask/GridGroup").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (25, 0);
	}

	/// <summary>
	/// Applies the new equipment to the in-game player and restores the paused flag. The order
	/// matters because mainRef and GC are cleared here, so showInventory must run again before any
	/// other method is used.
	/// </summary>
	public void closeInventory(){
		heroCam.SetActive (false);
		//装備してる武器盾鎧の見た目をセットする
		GC.playerScript.setArm();
		GC.playerScript.setShield();
		mainRef.setStatus ();
		mainRef.BottomBannerShow2 (true);
		GC.nowPlaying = nowPlaingTmp;
		mainRef = null;
		GC.playSE (1);
		GC = null;
		deleteList (); 
		gameObject.SetActive (false); 
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
	}
	/*
	 * リストの削除
	 * */
	private void deleteList(){
		foreach (Transform child in base.transform.FindChild ("lists/Mask/GridGroup").gameObject.transform) {
			foreach (Transform child2 in child.transform) {
				Destroy(child2.gameObject);
			}
			Destroy(child.gameObject);
		}
	}

	int orderX; 
	int orderY; 
	/// <summary>
	/// Comparison for List.Sort. Kinds 0 to 3 are remapped by (kind + 2) &amp; 3, so kind 2 sorts
	/// first, then 3, 0 and 1; kinds 4 and above keep their value and come after. Ties are broken
	/// by rank, then level. List.Sort is unstable, so items that compare equal may swap places.
	/// </summary>
	private int compareItem(item x, item y) { 
		orderX = x.kind < 4 ? (x.kind + 2) & 3 : x.kind;
		orderY = y.kind < 4 ? (y.kind + 2) & 3 : y.kind;
	if (orderX > orderY) 
			return 1; 
		else if (orderX < orderY) 
			return -1; 
		else if(x.rank > y.rank)
			return 1; 
		else if(x.rank < y.rank)
			return -1; 
		else if(x.level > y.level)
			return 1; 
		else if(x.level < y.level)
			return -1; 
		else
			return 0;   // Return 0 on equal x and y values     
	}
	/*
	 * 整理
	 * */
	public void sort(){
		GC.playSE (1);
		mainRef.mainDialog.view(delegate(bool success){
			if (success) {
				GC.playSE (1);
				// Reorders the whole list in place, which changes the indexes the box names are
				// built from, so the grid is rebuilt.
				GM.MyData.items.Sort(compareItem);
				reListItems();
			} else {
				GC.playSE (1);
			}
		}
		,GM.message[169]);
	}
	/* 
	 * 全部売る
	 * */
	public void sellAll(){
		GC.playSE (1);

		mainRef.mainDialog.view(delegate(bool success){
			if (success) {
				GC.playSE(1);
				int cnt = 0;
				for (int i = 0; i < GM.MyData.items.Count;i++){
					// Sells only unlocked, unequipped items of kind below 4; stackable and other
					// kinds 4 and above stay.
					if(!GM.MyData.items[i].locked && GM.MyData.items[i].kind < 4 && GM.MyData.items[i].equip == 0){
						GM.MyData.gold += GM.MyData.items [i].getSellPrice ();
						// Running total of gold gained, shown in the closing message.
						cnt +=  GM.MyData.items[i].getSellPrice ();
						GM.MyData.items.Remove (GM.MyData.items[i]);
						// Stepping back keeps the element that slid into slot i after Remove from
						// being skipped.
						i--;
					}
				}
				nowSelected = -1;
				reListItems();
				base.transform.FindChild ("lists/Mask/GridGroup").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (25, 0);
				mainRef.mainMessage.view(GM.message[131] +"\n<color=yellow>"+ cnt + "G</color>");
			} else {
				GC.playSE (1);
			}
		}
		,GM.message[171]);
	}
	/// <summary>
	/// Kinds 0 to 3 use the equipment panel "eq"; higher kinds use the plain "detail" panel.
	/// </summary>
	public void openDialogue(){
		if (GM.MyData.items [nowSelected].kind <= 3) {
			setEquipDialogue();
			dialoguePanel.transform.FindChild ("eq").gameObject.SetActive (true);
			dialoguePanel.transform.FindChild ("detail").gameObject.SetActive (false);
		} else {
			setOther ();
			dialoguePanel.transform.FindChild ("eq").gameObject.SetActive (false);
			dialoguePanel.transform.FindChild ("detail").gameObject.SetActive (true);
		}
		dialoguePanel.SetActive (true);
	}

	private void setOther(){
		GM.MyData.items [nowSelected].setItemImageSimple (dialoguePanel.transform.FindChild ("detail").transform);
		dialoguePanel.transform.FindChild ("detail/name").GetComponent<Text> ().text = GM.MyData.items [nowSelected].getName ();
		dialoguePanel.transform.FindChild ("detail/desc").GetComponent<Text> ().text = GM.MyData.items [nowSelected].getDescription ();
		dialoguePanel.transform.FindChild ("detail/sell/Text").GetComponent<Text> ().text = GM.message[3] + "\n"+GM.MyData.items[nowSelected].getSellPrice()+ "G";
	}

	/// <summary>
	/// Shows Unequip for a worn item and Equip otherwise. It also fills name, parameters, stars and
	/// sell price.
	/// </summary>
	private void setEquipDialogue(){
		if (GM.MyData.items [nowSelected].equip > 0) {
			dialoguePanel.transform.FindChild ("eq/equipoff/Text").GetComponent<Text> ().text = GM.message[4];
			dialoguePanel.transform.FindChild ("eq/equip").gameObject.SetActive (false);
			dialoguePanel.transform.FindChild ("eq/equipoff").gameObject.SetActive (true);
		} else {
			dialoguePanel.transform.FindChild ("eq/equip").gameObject.SetActive (true);
			dialoguePanel.transform.FindChild ("eq/equipoff").gameObject.SetActive (false);
		}
		lockSet ();
		GM.MyData.items [nowSelected].setItemImage (dialoguePanel.transform.FindChild ("eq").transform);
		dialoguePanel.transform.FindChild ("eq/name").GetComponent<Text> ().text = GM.MyData.items [nowSelected].getName ();
		dialoguePanel.transform.FindChild ("eq/Tx").GetComponent<Text> ().text = GM.MyData.items [nowSelected].getParam ();

		string diff = string.Empty;
		// Shows only the stat for this kind: 2 is attack, 3 defence, 1 HP, 0 critical. It reuses
		// the sel_ values from the setStatusDif call clickItem made when this item was selected.
		switch(GM.MyData.items [nowSelected].kind){
		case 2:
			diff = diffTx(sel_attack - equip_attack);
			break;
		case 3:
			diff = diffTx(sel_deffence - equip_deffence);
			break;
		case 1:
			diff = diffTx(sel_hp - equip_hp);
			break;
		case 0:
			diff = diffTx(sel_critical - equip_critical);
			break;
		}
		dialoguePanel.transform.FindChild ("eq/Tx2").GetComponent<Text> ().text = diff;

		for (int k = 0; k < 4; k++) {
			dialoguePanel.transform.FindChild ("eq/st" + k).gameObject.SetActive (false);
		}
		dialoguePanel.transform.FindChild ("eq/st" + GM.MyData.items [nowSelected].kind).gameObject.SetActive (true);
		for (int k = 1; k <= 5; k++) {
			if (k > GM.MyData.items [nowSelected].rare) {
				dialoguePanel.transform.FindChild ("eq/star" + k).GetComponent<Image> ().color = new Color (1, 1, 1, 0.3f);
			} else {
				dialoguePanel.transform.FindChild ("eq/star" + k).GetComponent<Image> ().color = new Color (1, 1, 1, 1);
			}
		}
		dialoguePanel.transform.FindChild ("eq/sell/Text").GetComponent<Text> ().text = GM.message[3] + "\n"+GM.MyData.items[nowSelected].getSellPrice()+ "G";
		
		dialoguePanel.transform.FindChild ("eq/equip/Text").GetComponent<Text> ().text = GM.message[1];
	}
	/// <summary>
	/// Clears the locked flag; clickUnlock below sets it. lockSet then swaps the button shown.
	/// </summary>
	public void clicklock(){
		GM.MyData.items [nowSelected].locked = false;
		lockSet ();
	}
	public void clickUnlock(){
		GM.MyData.items [nowSelected].locked = true;
		lockSet ();
	}
	/// <summary>
	/// A locked item shows lockBtn2; an unlocked one shows lockBtn1.
	/// </summary>
	private void lockSet(){
		if (GM.MyData.items [nowSelected].locked == true) {
			dialoguePanel.transform.FindChild ("eq/lockBtn1").gameObject.SetActive (false);
			dialoguePanel.transform.FindChild ("eq/lockBtn2").gameObject.SetActive (true);
		} else {
			dialoguePanel.transform.FindChild ("eq/lockBtn1").gameObject.SetActive (true);
			dialoguePanel.transform.FindChild ("eq/lockBtn2").gameObject.SetActive (false);
		}
	}
	public void closeDialogue(){
		dialoguePanel.SetActive (false);
	}
}
