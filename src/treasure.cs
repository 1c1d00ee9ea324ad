/*
 * Shows the entries waiting in GC.getItem as rows that can be taken into the player's items or
 * sold for gold, one at a time or all at once. Entries are not removed while the panel is open:
 * taking or selling one sets active to false. Because of this, the list index, used as the row
 * name suffix and passed to each row's initialize, stays valid across rebuilds. Opening saves and
 * clears GC.nowPlaying. closePanel runs once nothing is active or after take-all or sell-all; it
 * restores the flag, empties GC.getItem and calls GC.returnToTown.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class treasure : MonoBehaviour {
	private main mainRef;
	/// <summary>
	/// Play flag saved on open and restored by closePanel.
	/// </summary>
	private bool nowPlaingTmp;
	private gameController GC;
	private int nowSelected;
	private GameObject detailPanel;
	private int inventryKind;
	private int equipedItem;
	private int equipedItem_other;
	private int equipedItem_other2;
	
	public void  showTreasure (){
		GC = GameObject.Find("gameController").GetComponent<gameController>();
		mainRef = GameObject.Find("main").GetComponent<main>(); //mainスクリプトを取り出しています
		GC.playSE(1);
		nowPlaingTmp = GC.nowPlaying;
		GC.nowPlaying = false;
		gameObject.SetActive(true);
		transform.FindChild("Mask").GetComponent<RectTransform>().sizeDelta = new Vector2(960, GM.ScreenHeight - 560);
		// The grid height counts every entry, active or not: 4 entries give 4*230+200 = 1120.
		transform.FindChild("Mask/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2(900,GC.getItem.Count*230 + 200  );
		makeList();
	}
	

	
	public void makeList(){
		GameObject temp;
		GameObject  UIParts = (GameObject)Resources.Load("UIparts/treasureItem"); 
		// Inactive entries keep their index but get no row.
		for(int i =0; i < GC.getItem.Count ; i++){
			if(GC.getItem[i].active){
				temp = (GameObject)Instantiate(UIParts, new Vector3(0, 0, 0),Quaternion.identity);
				temp.transform.parent = transform.FindChild("Mask/GridGroup").gameObject.transform;
				temp.transform.localScale = new Vector3(1f, 1f, 1f);
				temp.name = "itembox"+i;
				for(int starScount = 0 ; starScount < 4; starScount++){
					temp.transform.FindChild("st"+starScount).gameObject.SetActive(false);
				}
				// Kinds below 4 show getParam text and light the matching st marker; other kinds
				// hide the text.
				if(GC.getItem[i].kind < 4){
					temp.transform.FindChild("Tx").GetComponent<Text>().text = GC.getItem[i].getParam();
					temp.transform.FindChild("st" + GC.getItem[i].kind).gameObject.SetActive(true);
				}else{
					temp.transform.FindChild("Tx").gameObject.SetActive(false);
				}
				temp.transform.FindChild("getitem/Text").GetComponent<Text>().text = GM.message[243];
				temp.transform.FindChild("sell/Text").GetComponent<Text>().text = GM.message[3];
				temp.transform.FindChild("sell/price").GetComponent<Text>().text = GC.getItem[i].getSellPrice() + "G";
				
				// Stars above rare are dimmed to 30% alpha, so rare 3 dims star4 and star5.
				for(int starScount = 1 ; starScount <= 5; starScount++){
					if(starScount > GC.getItem[i].rare){
						temp.transform.FindChild("star" +starScount).GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.3f);
					}else{
						temp.transform.FindChild("star" +starScount).GetComponent<Image>().color = 	new Color(1f, 1f, 1f, 1f);
					}
				}
				
				
				GC.getItem[i].setItemImage(temp.transform);
				temp.transform.FindChild("name").GetComponent<Text>().text = GC.getItem[i].getName();

				//　クリックメソッドにindexを送る
				temp.SendMessage("initialize", i);
			}
		}
	}
	
	/// <summary>
	/// Asks to sell entry id and shows its price. On yes, gold rises by that price and the entry is
	/// deactivated. The panel then closes if nothing remains active, and rebuilds otherwise.
	/// </summary>
	public void clickSell(int id){
		GC.playSE(1);
		
			mainRef.mainDialog.view(delegate(bool success) {
				if( success){
					GC.playSE(2);
					GM.MyData.gold = GM.MyData.gold + GC.getItem[ id ].getSellPrice() ;
					transform.FindChild("Mask/GridGroup/itembox" + id).gameObject.SetActive(false);
					GC.getItem[id].active = false;
					if(activeCount() == 0){
						closePanel();
					}else{
						reListItems();
					}
				}else{
					GC.playSE(7);
				}
			}, GM.message[128] + "\n\n<color=yellow>[ " + GC.getItem[ id ].getSellPrice() +  "G ]</color>");
	}

	public void clickGet(int id){
		GC.playSE(1);
		// One new slot is needed unless the item stacks (numItem) and a stack is already held.
		// With 0 free slots, an owned stackable item is still accepted.
		int checkSpace = 1;
		if(GC.getItem[id].numItem){
			if( GM.MyData.checkItemNum( GC.getItem[id] ) >0){
				checkSpace = 0;
			}
		}
			
		if(GM.MyData.getInventorySpace() - checkSpace < 0){
			mainRef.mainMessage.view(GM.message[129]);
		}else{
			transform.FindChild("Mask/GridGroup/itembox" + id).gameObject.SetActive(false);
			GC.getItem[id].active = false;
			GM.MyData.getItem(GC.getItem[id] );
			if(activeCount() == 0 ){
				closePanel();
			}else{
				reListItems();
			}
		}
	}

	/// <summary>
	/// Counts the active entries; 0 makes the callers close the panel.
	/// </summary>
	public int activeCount(){
		int i= 0;

		for(int index = 0; index < GC.getItem.Count;index++){
			if(GC.getItem[index].active){
				i++;
			}
		}
		return i;
	}

	/// <summary>
	/// Between removing the rows and building them again, unused assets are unloaded and a garbage
	/// collection is forced.
	/// </summary>
	private void reListItems(){
		deleteList();
		//アセットキャッシュのクリア
		Resources.UnloadUnusedAssets();
		System.GC.Collect(); 
		
	  	makeList();
	}

	public void allGetClick(){
		GC.playSE(1);
		Debug.Log("COUNTGETITEM:" + countGetItem() + "  , items:" + GM.MyData.items.Count + " ,capa:" + (GM.MAXITEM  + GM.MyData.EXTENDITEM));
		mainRef.mainDialog.view(delegate(bool success) {
			if( success){
				//  アイテムボックス内のアイテム数が上限を超えようとしているかをチェック
				if(countGetItem() + GM.MyData.items.Count > (GM.MAXITEM  + GM.MyData.EXTENDITEM)){
					mainRef.mainMessage.view(GM.message[129]);
					GC.playSE(1);
				}else{
					for(int i =0 ; i < GC.getItem.Count; i++){
						if(GC.getItem[i].active){
							GM.MyData.getItem(GC.getItem[i]);
						}
					}	
					closePanel();
				}
			}else{
				GC.playSE(7);
			}
		}, GM.message[133]);
	}
	
	
	/// <summary>
	/// Counts the new inventory slots that taking all active entries would need. Each non-stacking
	/// entry counts 1; each stacking kind and level pair counts once, and only when none is held.
	/// Two active stacking entries of one unheld kind and level count 1.
	/// </summary>
	public int countGetItem(){
		List<item> temp = new List<item>();

		int i = 0;
		foreach(item itemA in GC.getItem){
			if(itemA.active){
			
				if(itemA.numItem){
					bool listed = false;
					foreach(item itemB in temp){
						if(itemB.kind == itemA.kind && itemB.level == itemA.level){
							listed = true;
							break;
						}
					}
					if(!listed){
						temp.Add(new item(itemA.kind , itemA.level));
						if(GM.MyData.checkItemNum(itemA) == 0){
							i = i + 1;
						}
					}
				}else{
					i = i + 1;
				}
			}
		}
		Debug.Log("ゲット数 " + i);
		return i;
	}

	public void allSellClick(){
		GC.playSE(1);
		// The total is summed before the dialog, and the callback adds this captured value.
		int totalGold = 0;
		for(int i = 0; i < GC.getItem.Count; i++){
			if(GC.getItem[i].active){
				totalGold = totalGold + GC.getItem[ i ].getSellPrice() ;
			}
		}
		
			mainRef.mainDialog.view(delegate(bool success) {
				if( success){
					// No entry is deactivated here, since closePanel clears GC.getItem.
					GM.MyData.gold = GM.MyData.gold + totalGold;
					closePanel();
				}else{
					GC.playSE(7);
				}
			}, GM.message[134] + "\n\n<color=yellow>[ " + totalGold + "G ]</color>");
	}

	/// <summary>
	/// The calls on GC must precede the final GC = null. GC.getItem is emptied before returnToTown.
	/// </summary>
	public void closePanel(){
		deleteList();
		GC.nowPlaying = nowPlaingTmp;
		detailPanel = null;
		mainRef = null;
		GC.playSE(1);
		deleteList();
		gameObject.SetActive(false);
		//アセットキャッシュのクリア
		Resources.UnloadUnusedAssets();
		System.GC.Collect(); 
		GC.getItem.Clear();
		GC.returnToTown();
		GC = null;
	}
	
	
	
	private void deleteList(){
		foreach (Transform child in transform.FindChild("Mask/GridGroup").gameObject.transform) {
			foreach (Transform childE in child.transform) {
				GameObject.Destroy(childE.gameObject);
			}
			GameObject.Destroy(child.gameObject);
		}
	}
}
