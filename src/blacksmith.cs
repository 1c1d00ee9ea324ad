/*
 * Runs an upgrade screen for the player's equipped gear. show pauses play and caches the
 * gameController and main references, so it must run before upgrade or close. setNext fills up to
 * three slots, arm1 to arm3, from GM.MyData. upgrade spends gold and jem items after a confirm
 * dialog to raise one item's level, then calls setNext again so the shown costs follow the new
 * level. Costs come from three parallel tables indexed by the item's current level, and close
 * restores the play state that show found.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class blacksmith : MonoBehaviour {

	private main mainRef;
	private bool nowPlaingTmp;
	private gameController GC;
	/// <summary>
	/// The gold cost of upgrading from level n is price[n]; for example, a level 8 item costs
	/// 3000G.
	/// </summary>
	private int[] price = {100,200,300,400,500, 800,1500,2000,3000,5000, 8000,15000,30000,50000,80000,  0};
	/// <summary>
	/// jem gives the grade of jem item needed at each level and jemn gives how many. A level 8 item
	/// needs 3 of grade 1, of the jem kind that matches its slot.
	/// </summary>
	private int[] jem =   {0,0,0,0,0,         1,1,1,1,2,              2,2,3,3,3,                        0,0,0};
	private int[] jemn =  {1,1,1,2,2,         1,1,2,3,1,              1,2,1,1,2,                        1,1,1};

	void Update() {
		// Fire2 closes the screen whenever it is active, the same as the close button.
		if (Input.GetButtonUp("Fire2")) {
			close();
		}
	}

	void Awake() {
		transform.FindChild("title").GetComponent<Text>().text      =  GM.message[28];
		transform.FindChild("Mask/Grid/arm1/hituyou/DONE/Text").GetComponent<Text>().text      =  GM.message[29];
		transform.FindChild("Mask/Grid/arm2/hituyou/DONE/Text").GetComponent<Text>().text      =  GM.message[29];
		transform.FindChild("Mask/Grid/arm3/hituyou/DONE/Text").GetComponent<Text>().text      =  GM.message[29];
		transform.FindChild("Mask/Grid/arm1/end").GetComponent<Text>().text      =  GM.message[24];
		transform.FindChild("Mask/Grid/arm2/end").GetComponent<Text>().text      =  GM.message[24];
		transform.FindChild("Mask/Grid/arm3/end").GetComponent<Text>().text      =  GM.message[24];
	}

	public void show() {
		GC = GameObject.Find("gameController").GetComponent<gameController>();
		this.mainRef = GameObject.Find("main").GetComponent<main>();
		this.gameObject.SetActive(true);
		GC.playSE(1);
		nowPlaingTmp = GC.nowPlaying;
		// Play is paused and monsters are stopped for as long as the screen is open; close undoes
		// these settings.
		GC.nowPlaying = false;

		transform.FindChild("Mask/Grid/arm1/soldout").GetComponent<Text>().text = GM.message[175];
		transform.FindChild("Mask/Grid/arm2/soldout").GetComponent<Text>().text = GM.message[175];
		transform.FindChild("Mask/Grid/arm3/soldout").GetComponent<Text>().text = GM.message[175];
		setNext();
		GC.pauseGame(true);
		GC.stopMonster = true;
		// The mask height is ScreenHeight minus 300; for example, a ScreenHeight of 1280 gives
		// 980.
		transform.FindChild("Mask").GetComponent<RectTransform>().sizeDelta = new Vector2(960.0f,GM.ScreenHeight-300.0f);
	}

	public void setNext() {
		setGold();
		// Every slot starts in the sold-out state, so a slot with no equipped item stays that way.
		for(int i=1;i<=3;i++) {
			transform.FindChild("Mask/Grid/arm"+i+"/item/option").gameObject.SetActive(false);
			transform.FindChild("Mask/Grid/arm"+i+"/item/Image").gameObject.SetActive(false);
			transform.FindChild("Mask/Grid/arm"+i+"/soldout").gameObject.SetActive(true);
			transform.FindChild("Mask/Grid/arm"+i+"/hituyou").gameObject.SetActive(false);
			transform.FindChild("Mask/Grid/arm"+i+"/item").gameObject.SetActive(false);
		}
		for(int i=0;i<GM.MyData.items.Count;i++) {
			// Any equip value above 0 counts as equipped. getInventoryKind picks the slot (1 to
			// 3), and that value minus 1 is the jem kind.
			if(GM.MyData.items[i].equip>0) {
				int slot = GM.MyData.items[i].getInventoryKind();
				transform.FindChild("Mask/Grid/arm"+slot+"/soldout").gameObject.SetActive(false);
				transform.FindChild("Mask/Grid/arm"+slot+"/hituyou").GetComponent<Text>().text      =  GM.message[228];
				transform.FindChild("Mask/Grid/arm"+slot+"/hituyou").gameObject.SetActive(true);
				transform.FindChild("Mask/Grid/arm"+slot+"/item").gameObject.SetActive(true);
				// At level 15 or higher, the end label replaces the cost panel.
				if(GM.MyData.items[i].level >= 15) {
					transform.FindChild("Mask/Grid/arm"+slot+"/hituyou").gameObject.SetActive(false);
					transform.FindChild("Mask/Grid/arm"+slot+"/end").gameObject.SetActive(true);
				} else {
					transform.FindChild("Mask/Grid/arm"+slot+"/hituyou").gameObject.SetActive(true);
					transform.FindChild("Mask/Grid/arm"+slot+"/end").gameObject.SetActive(false);
				}
				transform.FindChild("Mask/Grid/arm"+slot+"/hituyou/price").GetComponent<Text>().text = price[GM.MyData.items[i].level].ToString()+"G";
				transform.FindChild("Mask/Grid/arm"+slot+"/hituyou/image").GetComponent<Image>().sprite = (Sprite)Resources.Load("Items/gem"+(slot-1)+"_"+jem[GM.MyData.items[i].level].ToString(),typeof(Sprite));
				// DONE is enabled only when enough jems of the needed grade are held; gold is
				// checked later, in upgrade. The count reads need(have), with have in red when
				// short, for example 3(1).
				if(jemn[GM.MyData.items[i].level]<=GM.MyData.checkJemNum(slot-1,jem[GM.MyData.items[i].level])) {
					transform.FindChild("Mask/Grid/arm"+slot+"/hituyou/num").GetComponent<Text>().text = jemn[GM.MyData.items[i].level].ToString()+"("+GM.MyData.checkJemNum(slot-1,jem[GM.MyData.items[i].level]).ToString()+")";
					transform.FindChild("Mask/Grid/arm"+slot+"/hituyou/DONE").GetComponent<Button>().interactable = true;
					transform.FindChild("Mask/Grid/arm"+slot+"/hituyou/DONE/Text").GetComponent<Text>().color = new Color(1.0f,1.0f,1.0f);
				} else {
					transform.FindChild("Mask/Grid/arm"+slot+"/hituyou/num").GetComponent<Text>().text =  jemn[GM.MyData.items[i].level].ToString()+"(<color=RED>"+GM.MyData.checkJemNum(slot-1,jem[GM.MyData.items[i].level]).ToString()+"</color>)";
					transform.FindChild("Mask/Grid/arm"+slot+"/hituyou/DONE").GetComponent<Button>().interactable = false;
					transform.FindChild("Mask/Grid/arm"+slot+"/hituyou/DONE/Text").GetComponent<Text>().color = new Color(0.2f,0.2f,0.2f);
				}
				GM.MyData.items[i].setItemImage(transform.FindChild("Mask/Grid/arm"+slot+"/item/").transform);
				transform.FindChild("Mask/Grid/arm"+slot+"/item/Tx").GetComponent<Text>().text = GM.MyData.items[i].getParam();
				transform.FindChild("Mask/Grid/arm"+slot+"/hituyou/Tx2").GetComponent<Text>().text = GM.MyData.items[i].getParamNext();
				transform.FindChild("Mask/Grid/arm"+slot+"/item/name").GetComponent<Text>().text  = GM.MyData.items[i].getName();
				// For equip 3, arm3 shows only the st child named by the item's kind, 0 or 1.
				if(GM.MyData.items[i].equip==3) {
					transform.FindChild("Mask/Grid/arm3/item/st1").gameObject.SetActive(false);
					transform.FindChild("Mask/Grid/arm3/item/st0").gameObject.SetActive(false);
					transform.FindChild("Mask/Grid/arm3/item/st"+GM.MyData.items[i].kind).gameObject.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// sw is a 0-based slot index. The target is the first item whose equip equals sw+1, and sw is
	/// also the jem kind that is checked and spent. Nothing happens if no item has that equip
	/// value.
	/// </summary>
	public void upgrade(int sw) {
		int itemid = -1;
		for(int i=0;i<GM.MyData.items.Count;i++) {
			if(GM.MyData.items[i].equip==sw+1) {
				itemid = i;
				break;
			}
		} Debug.Log(itemid);

		if(itemid!=-1) {
			// Gold and jem counts are both checked before asking. If either falls short, a message
			// is shown and nothing changes.
			if(GM.MyData.gold>=price[GM.MyData.items[itemid].level] && GM.MyData.checkJemNum(sw,jem[GM.MyData.items[itemid].level])>=jemn[GM.MyData.items[itemid].level]) {
				// Costs are taken only inside the callback, after the player confirms; cancelling
				// just plays a sound.
				this.mainRef.mainDialog.view((bool success) => {
					if(success) {
						GC.playSE(2);
						GM.MyData.gold -= price[GM.MyData.items[itemid].level];
						int id = GM.MyData.checkJem(sw,jem[GM.MyData.items[itemid].level]);
						// The stack found by checkJem is removed when the cost uses it up exactly
						// and reduced otherwise; for example, holding 3 and paying 2 leaves 1.
						if(GM.MyData.items[id].num-jemn[GM.MyData.items[itemid].level]==0) {
							GM.MyData.items.Remove(GM.MyData.items[id]);
							if(id<itemid) itemid--;
						} else {
							GM.MyData.items[id].num-=jemn[GM.MyData.items[itemid].level];
						}
						GM.MyData.items[itemid].level++;
						setNext();
					} else {
						GC.playSE(1);
					}
				},GM.message[17]);
			} else {
				this.mainRef.mainMessage.view(GM.message[44]);
			}
		}
	}

	private void setGold() {
	}

	/// <summary>
	/// Restores the play state that show found, drops the cached references and hides the screen,
	/// then unloads unused assets and forces a garbage collection.
	/// </summary>
	public void close() {
		mainRef.setStatus();
		GC.pauseGame(false);
		GC.stopMonster = false;
		GC.playSE(1);
		GC.nowPlaying = nowPlaingTmp;
		mainRef = null;
		GC = null;
		this.gameObject.SetActive(false);
		Resources.UnloadUnusedAssets();
		System.GC.Collect ();
	}
}
