/*
 * Runs an in-game shop overlay with four modes: equipment and gems with category tabs (kind 0), a
 * capacity upgrade shop (kind 3), and a consumable item shop (any other kind, with kind 2 scaling
 * prices by floor). showItemShop pauses the game, saves the playing flag and builds the right list
 * of button objects under Mask/GridGroup. Buy handlers confirm through mainRef.mainDialog, take
 * gold from GM.MyData, and rebuild the list through deleteList and a make method. closeItemshop
 * undoes the pause, restores the saved flag and nulls GC and mainRef, so no other method may run
 * after it until showItemShop is called again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class itemShop : MonoBehaviour
{


	// Update is called once per frame
	void Update ()
	{
		// Releasing the cancel button closes the shop; the return stops setAdTime from running
		// after closeItemshop has nulled GC.
		if (Input.GetButtonUp ("Fire2")) {
			closeItemshop ();
			return;
		}
		//アドジェムタイマー
		if (shopKind == 0) {
			// The ad cooldown countdown is refreshed every frame, but only in the equipment shop.
			setAdTime ();
		}
	}

	/// <summary>
	/// Equipment and gem stock; built by makeItems, shrunk as equipment is bought, and indexed by
	/// the id each goods button is initialized with.
	/// </summary>
	public List<item> goods = new List<item> ();

	/// <summary>
	/// Whether each of the two ad gem slots is off cooldown; setAdTime uses it to change a button's
	/// look only when the state flips.
	/// </summary>
	bool[] AdActive = new bool[2];

	main mainRef;

	/// <summary>
	/// Holds GC.nowPlaying while the shop is open so closeItemshop can put it back.
	/// </summary>
	private bool nowPlaingTmp;
	private gameController GC;

	private int nowSelected;

	private int shopKind;

	long tmdiff;

	/// <summary>
	/// Price of the next +1 cap raise for consumable slots 0 to 4, indexed by how many raises that
	/// slot has already bought; 17 steps.
	/// </summary>
	int[] capaItemPrice = new int[] {
		500,
		500,
		800,
		1000,
		1500,
		3000,
		5000,
		8000,
		15000,
		30000,
		50000,
		60000,
		80000,
		100000,
		200000,
		300000,
		500000
	};

	/// <summary>
	/// Price of the next +5 inventory extension, indexed by the purchase count of slot 5; 13 steps.
	/// </summary>
	int[] capaPrice = new int[] {
		1000,
		3000,
		5000,
		10000,
		20000,
		30000,
		50000,
		80000,
		120000,
		150000,
		200000,
		350000,
		500000
	};


	/// <summary>
	/// Indices 0 to 5 are single items and 6 to 10 are packs that fill a stock to its cap;
	/// itemPrice, itemNum and the goodsItem images share this indexing.
	/// </summary>
	string[] itemName = new string[] {
		"TOWNPOTAL STONE",
		"BOX",
		"ALLOW",
		"BOM",
		"POTION",
		"BLOOD\nPOTION",
		"ALLOW PACK",
		"BOM PACK",
		"POTION PACK",
		"B-POTION PACK",
		"BOX PACK"
	};

	/// <summary>
	/// Pack prices start at 0 and are filled in by makeListItem from the matching unit price.
	/// </summary>
	int[] itemPrice = new int[] {
		100,
		50,
		15,
		30,
		50,
		50,
		0,
		0,
		0,
		0,
		0
	};

	int[] itemNum = new int[] {
		1,
		1,
		1,
		1,
		1,
		1,
		0,
		0,
		0,
		0,
		0
	};

	/// <summary>
	/// Ad slot (0 or 1) whose reward is in progress; set in weponBuy and read by getReward.
	/// </summary>
	private int awdID;

	/// <summary>
	/// The two gems offered for watching a rewarded video, rolled by makeItems.
	/// </summary>
	item[] adJem = new item[2];

	int nowSelectedTab = 0;

	/*===========================================================*/
	/*                      表示処理
	/*===========================================================*/
	//商店表示処理
	public void showItemShop (int shopKind)
	{
		GC = GameObject.Find ("gameController").GetComponent<gameController> ();
		mainRef = GameObject.Find ("main").GetComponent<main> ();
		if (shopKind == 3) {
			// Kind 3 (capacity shop) gets its own title; every other kind uses the shared shop
			// title.
			transform.FindChild ("title").gameObject.GetComponent<Text> ().text = GM.message [240];
		} else {
			transform.FindChild ("title").gameObject.GetComponent<Text> ().text = GM.message [166];
		}
		this.shopKind = shopKind;
		// Stock is regenerated on open only in debug mode; otherwise goods keeps what the last
		// makeItems call produced.
		if (GM.DEBUG) {
			makeItems ();
		}
		nowPlaingTmp = GC.nowPlaying;
		GC.nowPlaying = false;
		gameObject.SetActive (true);

		mainRef.BottomBannerShow2 (false);
		mainRef.setRectSize ("frontCanvas/itemShop/Mask", GM.ScreenWidth, GM.ScreenHeight - 332.0f, 960.0f, GM.ScreenHeight - 440.0f);
		mainRef.setRectSize ("frontCanvas/itemShop/listBack", GM.ScreenWidth - 70.0f, GM.ScreenHeight - 299.0f, 896.0f, GM.ScreenHeight - 400.0f);

		transform.FindChild ("soldout").GetComponent<Text> ().text = GM.message [174];
		transform.FindChild ("Mask/GridGroup").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (10.0f, 0);
		setGold ();
		if (shopKind == 0) {
			// Only the equipment shop shows the five category tabs; clickTab(0) builds its first
			// list.
			for (int i = 0; i < 5; i++) {
				transform.FindChild ("tab" + i).gameObject.SetActive (true);
			}
			clickTab (0);
		} else if (shopKind == 3) {
			for (int i = 0; i < 5; i++) {
				transform.FindChild ("tab" + i).gameObject.SetActive (false);
			}
			makeCapashop ();
		} else {
			for (int i = 0; i < 5; i++) {
				transform.FindChild ("tab" + i).gameObject.SetActive (false);
			}
			makeListItem ();
		}
		GC.pauseGame (true);
		GC.stopMonster = true;
	}

	void setAdTime ()
	{
		if (nowSelectedTab == 0) {
			for (int i = 0; i < 2; i++) {
				// Seconds since the slot's last ad reward; once it reaches GM.CHARGETIME the slot
				// becomes usable.
				tmdiff = timeUtil.getUnixTime (DateTime.Now) - GM.MyData.AdTime[i];
				if (tmdiff >= GM.CHARGETIME) {
					if (AdActive [i] == false) {
						AdActive [i] = true;
						transform.FindChild ("Mask/GridGroup/goodsAd" + i + "/fade").GetComponent<Image> ().color = new Color (0, 0, 0, 0);
						transform.FindChild ("Mask/GridGroup/goodsAd" + i + "/time").gameObject.SetActive (false);
					}
				} else {
					if (AdActive [i] == true) {
						transform.FindChild ("Mask/GridGroup/goodsAd" + i + "/fade").GetComponent<Image> ().color = new Color (0, 0, 0, 0.6f);
						AdActive [i] = false;
					}
					transform.FindChild ("Mask/GridGroup/goodsAd" + i + "/time").gameObject.SetActive (true);
					// Remaining time is split into minutes and seconds for the label, e.g. 125 s
					// left gives 2 and 5 before zeroText formats each part.
					transform.FindChild ("Mask/GridGroup/goodsAd" + i + "/time").GetComponent<Text> ().text = GC.zeroText ((int)((GM.CHARGETIME - tmdiff) / 60), 2) + ":" + GC.zeroText ((int)((GM.CHARGETIME - tmdiff) % 60), 2);
				}
			}
		}
	}

	//武器商店リスト作り
	public void makeListWapon ()
	{
		// New buttons are about to be created, so both flags are cleared; the setAdTime call below
		// then sees a state change and styles the fresh ad buttons.
		AdActive [0] = AdActive [1] = false;
		int hp = 0, cl = 0, at = 0, df = 0;

		// Totals each stat over all equipped items so every listed item can show its gain or loss
		// against the current equipment.
		for (int i = 0; i < GM.MyData.items.Count; i++) {
			if (GM.MyData.items [i].equip > 0) {
				hp += GM.MyData.items [i].getHp ();
				cl += GM.MyData.items [i].getCritical ();
				at += GM.MyData.items [i].getAttack ();
				df += GM.MyData.items [i].getDeffence ();
			}
		}


		transform.FindChild ("Mask/GridGroup").GetComponent<GridLayoutGroup> ().cellSize = new Vector2 (440.0f, 220.0f);
		GameObject obj = (GameObject)Resources.Load ("UIparts/goods");

		int num = 0;
		if (nowSelectedTab == 0) {
			// The "all" tab starts with the two ad gem buttons, initialized with -1 and -2 so
			// weponBuy can tell them apart from goods indices.
			for (int i = 0; i < 2; i++) {
				GameObject objBottun = (GameObject)Instantiate ((GameObject)Resources.Load ("UIparts/goodsAD"), new Vector3 (0.0f, 0.0f, 0.0f), Quaternion.identity);
				objBottun.transform.parent = transform.FindChild ("Mask/GridGroup").gameObject.transform;
				objBottun.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
				objBottun.name = "goodsAd" + i;
				objBottun.transform.FindChild ("name").GetComponent<Text> ().text = adJem [i].getName ().ToString ();
				objBottun.transform.FindChild ("price").GetComponent<Text> ().text = GM.message [212];
				adJem [i].setItemImage (objBottun.transform);
				objBottun.SendMessage ("initialize", (i + 1) * -1);
				num++;
			}
			setAdTime ();
		}

		for (int i = 0; i < goods.Count; i++) {
			// Tab 0 lists everything, tab 4 also takes any kind of 4 or higher, and other tabs
			// list items whose inventory kind matches the tab.
			if (goods [i].getInventoryKind () == nowSelectedTab || nowSelectedTab == 0 || (nowSelectedTab == 4 && goods [i].kind >= 4)) {
				num++;
				GameObject objBottun = (GameObject)Instantiate (obj, new Vector3 (0.0f, 0.0f, 0.0f), Quaternion.identity);
				objBottun.transform.parent = transform.FindChild ("Mask/GridGroup").gameObject.transform;
				objBottun.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
				objBottun.name = "goods" + i;
				objBottun.SendMessage ("initialize", i);
				if (goods [i].isGem () == true) {
					objBottun.transform.FindChild ("diff").gameObject.SetActive (false);
					objBottun.transform.FindChild ("Tx").gameObject.SetActive (false);
				} else {
					objBottun.transform.FindChild ("Tx").GetComponent<Text> ().text = goods [i].getParamForShop ();
					objBottun.transform.FindChild ("st" + goods [i].kind).gameObject.SetActive (true);
					int Diff = 0;
					// Each equipment kind is compared with the matching equipped total: kind 0
					// with critical, 1 with HP, 2 with attack, 3 with defence.
					switch (goods [i].kind) {
					case 0:
						Diff = goods [i].getParamInt (-1) - cl;
						break;
					case 1:
						Diff = goods [i].getParamInt (-1) - hp;
						break;
					case 2:
						Diff = goods [i].getParamInt (-1) - at;
						break;
					case 3:
						Diff = goods [i].getParamInt (-1) - df;
						break;
					}
					objBottun.transform.FindChild ("diff").GetComponent<Text> ().text = diffTx (Diff);
					objBottun.transform.FindChild ("st" + goods [i].kind).gameObject.SetActive (true);
				}
				// Stars above the item's rarity are dimmed to 30 percent alpha, e.g. rare 3 dims
				// stars 4 and 5.
				for (int s = 1; s <= 5; s++) {
					if (s > goods [i].rare) {
						objBottun.transform.FindChild ("star" + s).GetComponent<Image> ().color = new Color (1.0f, 1.0f, 1.0f, 0.3f);
					}
				}
				objBottun.transform.FindChild ("name").GetComponent<Text> ().text = goods [i].getName ().ToString ();

				objBottun.transform.FindChild ("price").GetComponent<Text> ().text = goods [i].getPrice ().ToString() + "G";
				goods [i].setItemImage (objBottun.transform);
			}
		}
		if (num == 0) {
			transform.FindChild ("soldout").gameObject.SetActive (true);
		} else {
			transform.FindChild ("soldout").gameObject.SetActive (false);
		}
		// Two buttons per row at 240 units each: 5 buttons give ceil(2.5) = 3 rows, a height of
		// 720.
		mainRef.setRectSize ("frontCanvas/itemShop/Mask/GridGroup", 1350, Mathf.CeilToInt (num / 2f) * 240, 900, Mathf.CeilToInt (num / 2f) * 240);
	}

	/// <summary>
	/// Formats a stat difference as rich text: positive in blue with a plus sign, e.g. 3 gives
	/// "(+3)", negative in red, and zero as an empty string.
	/// </summary>
	private string diffTx (int num)
	{
		if (num == 0) {
			return string.Empty;
		}
		if (num > 0) {
			return "<color=#2b92fc>(+" + num.ToString () + ")</color>";
		}
		return "<color=#f2191e>(" + num.ToString () + ")</color>";
	}

	public void clickTab (int tabID)
	{
		// Clears the selection, re-enables every tab and disables only the chosen one, then
		// replaces the list and scrolls it back to the top.
		nowSelected = -1;
		nowSelectedTab = tabID;
		for (int i = 0; i <= 4; i++) {
			transform.FindChild ("tab" + i).GetComponent<Button> ().interactable = true;
		}
		transform.FindChild ("tab" + nowSelectedTab).GetComponent<Button> ().interactable = false;
		deleteList ();
		makeListWapon ();

		transform.FindChild ("Mask/GridGroup").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (10, 0);

	}

	//キャパシティーショップ作成
	public void makeCapashop ()
	{

		GameObject obj = (GameObject)Resources.Load ("UIparts/capaItem");
		transform.FindChild ("soldout").gameObject.SetActive (false);

		int num = 0;
		// Six upgrade rows: 0 to 4 raise each consumable cap by one and 5 extends the inventory by
		// five.
		for (int i = 0; i < 6; i++) {
			GameObject objBottun = (GameObject)Instantiate (obj, new Vector3 (0.0f, 0.0f, 0.0f), Quaternion.identity);
			objBottun.transform.parent = transform.FindChild ("Mask/GridGroup").gameObject.transform;
			objBottun.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			objBottun.name = "goods" + i;
			objBottun.transform.FindChild ("icon" + i).gameObject.SetActive (true);



			if (i == 5) {

				objBottun.transform.FindChild ("name").GetComponent<Text> ().text = GM.message [239] + " +5";
				objBottun.transform.FindChild ("max").GetComponent<Text> ().text = "(" + (GM.MAXITEM + GM.MyData.EXTENDITEM).ToString () + ")";
				// The purchase count indexes the price table; when it reaches the table's length
				// the row shows message 174 instead of a price and initialize is not sent.
				if (GM.MyData.maxConsumeItemBuy [i] < capaPrice.Length) {

					objBottun.transform.FindChild ("price").GetComponent<Text> ().text = capaPrice [GM.MyData.maxConsumeItemBuy [i]].ToString () + "G";
					objBottun.SendMessage ("initialize", i);
				} else {
					objBottun.transform.FindChild ("price").GetComponent<Text> ().text = GM.message [174];
				}
			} else {


				objBottun.transform.FindChild ("name").GetComponent<Text> ().text = GM.message [238] + " +1";
				objBottun.transform.FindChild ("max").GetComponent<Text> ().text = "(" + GM.MyData.maxConsumeItem [i].ToString () + ")";
				if (GM.MyData.maxConsumeItemBuy [i] < capaItemPrice.Length) {
					objBottun.transform.FindChild ("price").GetComponent<Text> ().text = capaItemPrice [GM.MyData.maxConsumeItemBuy [i]].ToString () + "G";
					objBottun.SendMessage ("initialize", i);
				} else {
					objBottun.transform.FindChild ("price").GetComponent<Text> ().text = GM.message [174];
				}

			}

			num++;
		}
		mainRef.setRectSize ("frontCanvas/itemShop/Mask/GridGroup", 1350, Mathf.CeilToInt (num / 2f) * 230, 900, Mathf.CeilToInt (num / 2f) * 230);
		transform.FindChild ("Mask/GridGroup").GetComponent<GridLayoutGroup> ().cellSize = new Vector2 (440.0f, 220.0f);

	}

	/// <summary>
	/// The price is read again inside the confirmation callback, so it matches the purchase count
	/// at the moment the player agrees.
	/// </summary>
	public void capaBuy (int id)
	{
		GC.playSE (1);
		mainRef.mainDialog.view (delegate(bool success) {
			if (success) {

				int price = 0;

				if (id == 5) {
					price = capaPrice [GM.MyData.maxConsumeItemBuy [id]];
				} else {
					price = capaItemPrice [GM.MyData.maxConsumeItemBuy [id]];
				}
				if (price <= GM.MyData.gold) {
					GC.playSE (2);
					if (id == 5) {
						
						GM.MyData.gold -= this.capaPrice [GM.MyData.maxConsumeItemBuy [id]];
						GM.MyData.EXTENDITEM += 5;
					} else {
						GM.MyData.gold -= capaItemPrice [GM.MyData.maxConsumeItemBuy [id]];
						GM.MyData.maxConsumeItem [id]++;


					}
					// Increasing the count moves the next purchase of this slot to the next,
					// higher price step.
					GM.MyData.maxConsumeItemBuy [id]++;
					reListCapa ();
					mainRef.mainMessage.view (GM.message [15]);
					setGold ();

				} else {
					GC.playSE (7);
					mainRef.mainMessage.view (GM.message [5]);
					// On insufficient gold btnClick is reset on the dialog, as in every other buy
					// path.
					mainRef.mainDialog.btnClick = false;
				}
			}

		}, GM.message [241]);

	}


	void reListCapa ()
	{
		deleteList ();

		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
		makeCapashop ();
	}


	//アイテム商店リスト作り
	public void makeListItem ()
	{
		// Single items are offered only while below their cap; the portal stone has a fixed cap of
		// one.
		itemNum [0] = GM.MyData.potalStone >= 1 ? 0 : 1;
		itemNum [1] = GM.MyData.itemBox >= GM.MyData.maxConsumeItem [4] ? 0 : 1;
		itemNum [2] = GM.MyData.itemArrow >= GM.MyData.maxConsumeItem [0] ? 0 : 1;
		itemNum [3] = GM.MyData.itemBom >= GM.MyData.maxConsumeItem [1] ? 0 : 1;
		itemNum [4] = GM.MyData.itemPotion >= GM.MyData.maxConsumeItem [2] ? 0 : 1;
		itemNum [5] = GM.MyData.itemBloodPotion >= GM.MyData.maxConsumeItem [3] ? 0 : 1;

		// Each pack fills its stock to the cap, e.g. arrow cap 10 with 4 held gives a pack of 6
		// priced 15 × 6 = 90.
		itemNum [6] = GM.MyData.maxConsumeItem [0] - GM.MyData.itemArrow;
		itemNum [7] = GM.MyData.maxConsumeItem [1] - GM.MyData.itemBom;
		itemNum [8] = GM.MyData.maxConsumeItem [2] - GM.MyData.itemPotion;
		itemNum [9] = GM.MyData.maxConsumeItem [3] - GM.MyData.itemBloodPotion;
		itemNum [10] = GM.MyData.maxConsumeItem [4] - GM.MyData.itemBox;

		itemPrice [6] = itemPrice [2] * itemNum [6];
		itemPrice [7] = itemPrice [3] * itemNum [7];
		itemPrice [8] = itemPrice [4] * itemNum [8];
		itemPrice [9] = itemPrice [5] * itemNum [9];
		itemPrice [10] = itemPrice [1] * itemNum [10];

		// A pack of exactly one is dropped because the single item row already sells that unit;
		// counts of zero or less are skipped by the loop below.
		for (int i = 6; i <= 10; i++) {
			if (itemNum [i] == 1) {
				itemNum [i] = 0;
			}
		}

		GameObject obj = (GameObject)Resources.Load ("UIparts/goodsItem");
		int num = 0;
		for (int i = 0; i < itemPrice.Length; i++) {
			if (itemNum [i] > 0) {
				GameObject objButton = (GameObject)Instantiate (obj, new Vector3 (0.0f, 0.0f, 0.0f), Quaternion.identity);
				objButton.transform.parent = transform.FindChild ("Mask/GridGroup").gameObject.transform;
				objButton.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
				objButton.name = "goods" + i;
				objButton.SendMessage ("initialize", i);
				objButton.transform.FindChild ("name").GetComponent<Text> ().text = itemName [i];
				objButton.transform.FindChild ("Image" + i).gameObject.SetActive (true);
				objButton.transform.FindChild ("price").GetComponent<Text> ().text = getItemPrice (i) + "G";
				objButton.transform.FindChild ("num").GetComponent<Text> ().text = itemNum [i].ToString ();
				num++;
			}
		}
		if (num == 0) {
			transform.FindChild ("soldout").gameObject.SetActive (true);
		} else {
			transform.FindChild ("soldout").gameObject.SetActive (false);
		}
		mainRef.setRectSize ("frontCanvas/itemShop/Mask/GridGroup", 1350, Mathf.CeilToInt (num / 2f) * 240, 900, Mathf.CeilToInt (num / 2f) * 240);
		transform.FindChild ("Mask/GridGroup").GetComponent<GridLayoutGroup> ().cellSize = new Vector2 (440.0f, 220.0f);

	}

	private int getItemPrice (int i)
	{
		if (shopKind == 2) {
			Debug.Log ("ITEM X " + (Mathf.Floor ((GC.floorLevel + 1f) / 10f) + 1f));
			// Dungeon shop prices grow by one multiple every ten floors: floorLevel 24 gives
			// floor(25 / 10 + 1) = 3, three times the base price.
			return (int)(itemPrice [i] * Mathf.Floor ((GC.floorLevel + 1f) / 10f + 1f));
		} else {
			return itemPrice [i];
		}
	}

	public void clickBuy (int id)
	{
		// The equipment shop uses weponBuy, which also handles ad slots; all other kinds go to
		// itemBuy.
		if (shopKind == 0) {
			weponBuy (id);
		} else {
			itemBuy (id);
		}
	}

	public void getReward ()
	{
		// The gem is granted only when GC.awardRetry is set, but the slot's cooldown restarts
		// either way.
		if (GC.awardRetry == true) {
			GM.MyData.getItem (new item (adJem [awdID].kind, adJem [awdID].level));
			mainRef.mainMessage.view (GM.message [213]);
		}
		GM.MyData.AdTime [awdID] = timeUtil.getUnixTime (DateTime.Now);
	}

	//ウエポンショップ
	public void weponBuy (int id)
	{
		GC.playSE (1);
		if (id < 0) {
			// Converts the ad button id back to a slot: -1 gives 0, -2 gives 1.
			awdID = id * -1 - 1;
			if (AdActive [awdID] == true) {
				if (Supersonic.Agent.isRewardedVideoAvailable ()) {
					// Gem kinds start at 20, so the offset kind is used for the stack check; if a
					// matching gem is already held it needs no new inventory slot.
					int n = GM.MyData.checkJemNum (adJem [awdID].kind - 20, adJem [awdID].level);
					if (GM.MyData.getInventorySpace () - (n > 0 ? 0 : 1) < 0) {
						mainRef.mainMessage.view (GM.message [129]);
					} else {
						mainRef.mainDialog.view (delegate(bool success) {
							if (success) {
								mainRef.showReward ("Item_Store");
							}

						}, GM.message [20]);
					}

				} else {
					mainRef.mainMessage.view (GM.message [30]);
				}
				setAdTime ();
			}
		} else {

			mainRef.mainDialog.view (delegate(bool success) {
				if (success) {
					if (goods [id].getPrice () <= GM.MyData.gold) {
						// Stackable items already in the inventory need no free slot; anything
						// else needs one.
						int weponSpace = goods [id].numItem && GM.MyData.checkItemNum (goods [id].kind) > 0 ? 0 : 1;
						if (GM.MyData.getInventorySpace () - weponSpace < 0) {
							mainRef.mainMessage.view (GM.message [129]);
						} else {
							GM.MyData.gold -= goods [id].getPrice ();
							GC.playSE (2);
							GM.MyData.getItem (goods [id]);
							// Equipment is unique stock and leaves the list; gems stay on sale and
							// the list is not rebuilt.
							if (goods [id].isGem () != true) {
								goods.Remove (goods [id]);
								reListGoods ();
								mainRef.mainMessage.view (GM.message [14]);
							} else {
								mainRef.mainMessage.view (GM.message [15]);
							}
							setGold ();
						}
					} else {
						GC.playSE (7);
						mainRef.mainMessage.view (GM.message [5]);
						mainRef.mainDialog.btnClick = false;
					}
				}

			}, GM.message [132] + "\n\n[ " + goods [id].getName () + " ]\n<color=yellow>" + goods [id].getPrice () + "G</color>");
		}
	}


	public void itemBuy (int id)
	{
		GC.playSE (1);
		mainRef.mainDialog.view (delegate(bool success) {
			if (success) {
				if (getItemPrice (id) <= GM.MyData.gold) {
					GM.MyData.gold -= getItemPrice (id);
					GC.playSE (2);
					// Single items and their packs add to the same counter; the portal stone is
					// set to one, not added.
					switch (id) {
					case 0:
						GM.MyData.potalStone = 1;
						break;
					case 1:
					case 10:
						GM.MyData.itemBox += itemNum [id];
						break;
					case 2:
					case 6:
						GM.MyData.itemArrow += itemNum [id];
						break;
					case 3:
					case 7:
						GM.MyData.itemBom += itemNum [id];
						break;
					case 4:
					case 8:
						GM.MyData.itemPotion += itemNum [id];
						break;
					case 5:
					case 9:
						GM.MyData.itemBloodPotion += itemNum [id];
						break;

					}
					reListGoodsItem ();
					// Kind 1 and other kinds show different confirmation messages after a
					// purchase.
					if (shopKind == 1) {
						mainRef.mainMessage.view (GM.message [15]);
					} else {
						mainRef.mainMessage.view (GM.message [16]);
					}
					setGold ();
				} else {
					GC.playSE (7);
					mainRef.mainMessage.view (GM.message [5]);
					mainRef.mainDialog.btnClick = false;
				}
			}
		}, GM.message [132] + "\n\n[ " + itemName [id] + " ] x " + itemNum [id] + "\n" + "<color=yellow>" + getItemPrice (id) + "G</color>");
	}
	//武器呼びなおし
	void reListGoods ()
	{
		deleteList ();

		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
		makeListWapon ();
	}

	void reListGoodsItem ()
	{
		deleteList ();
		System.GC.Collect ();
		makeListItem ();
	}

	void setGold ()
	{
	}

	//品物を作る
	public void makeItems ()
	{
		// Rebuilds the stock from progress: the highest floor sets the ad gem level and the
		// cleared dungeon id sets which equipment ranks are sold.
		goods.Clear ();
		GC = GameObject.Find ("gameController").GetComponent<gameController> ();
		int maxFloor = GM.MyData.getConfig (8, 0);
		int iRank = 0;
		Debug.Log ("到達階数" + maxFloor);
		// Random.Range with integers excludes its upper bound, so floor 100 or more rolls ranks 0
		// to 3 and below floor 20 the rank stays 0.
		if (maxFloor >= 100) {
			iRank = UnityEngine.Random.Range (0, 4);
		} else if (maxFloor >= 60) {
			iRank = UnityEngine.Random.Range (0, 3);
		} else if (maxFloor >= 20) {
			iRank = UnityEngine.Random.Range (0, 2);
		}
		if (adJem == null) {
			adJem = new item[2];
		}
		// Kinds 20 to 22 are the three gem types.
		adJem [0] = new item (UnityEngine.Random.Range (20, 23), iRank);
		adJem [1] = new item (UnityEngine.Random.Range (20, 23), iRank);

		int clearedID = GM.MyData.getClearedDungeonID (1);
		Debug.Log ("a" + clearedID + "  " + GM.MyData.getClearedDungeonID (1));
		// Rank i is stocked once clearedID reaches rankFloor[i]; ranks 0 and 1 need only -1, so
		// clearedID 12 stocks ranks 0 to 3, sixteen pieces across kinds 0 to 3.
		int[] rankFloor = new int[] {
			-1,
			-1,
			5,
			10,
			20,
			25,
			40,
			50,
			60,
			70,
			80,
			90
		};
		for (int i = 0; i < rankFloor.Length; i++) {
			if (clearedID >= rankFloor [i]) {
				goods.Add (new item (0, i));
				goods.Add (new item (1, i));
				goods.Add (new item (2, i));
				goods.Add (new item (3, i));
			}
		}

		// Every gem kind is always stocked at levels 0 to 3, twelve entries.
		for (int i = 0; i < 3; i++) {
			for (int j = 0; j < 4; j++) {
				goods.Add (new item (20 + i, j));
			}
		}

		goods.Sort (new System.Comparison<item> (compareItem));
	}

	/// <summary>
	/// Scratch fields shared by compareItem calls.
	/// </summary>
	int orderX, orderY;

	/// <summary>
	/// Orders by remapped kind, then rank, then level; kinds 0 to 3 map through (kind + 2) &amp; 3
	/// to 2, 3, 0, 1, so kind 2 sorts first and 1 last, and kinds of 4 or more keep their value and
	/// follow.
	/// </summary>
	private int compareItem (item x, item y)
	{
		orderX = x.kind < 4 ? (x.kind + 2) & 3 : x.kind;
		orderY = y.kind < 4 ? (y.kind + 2) & 3 : y.kind;
		if (orderX > orderY) {
			return 1;
		} else if (orderX < orderY) {
			return -1;
		}
		if (x.rank > y.rank) {
			return 1;
		} else if (x.rank < y.rank) {
			return -1;
		}
		if (x.level > y.level) {
			return 1;
		} else if (x.level < y.level) {
			return -1;
		}
		return 0;
	}

	//商店閉じる
	public void closeItemshop ()
	{
		mainRef.BottomBannerShow2 (true);
		// The dungeon shop refreshes the in-game item counts; the other kinds refresh the status
		// display.
		if (shopKind == 2) {
			GC.setItemsText ();
		} else {
			mainRef.setStatus ();
		}
		GC.pauseGame (false);
		GC.stopMonster = false;
		GC.playSE (1);
		GC.nowPlaying = nowPlaingTmp;
		// References are dropped after their last use here; Update's early return relies on
		// nothing else running once the shop is inactive.
		mainRef = null;
		GC = null;
		deleteList ();
		gameObject.SetActive (false);
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
	}

	//リスト削除（ボタン）
	private void deleteList ()
	{
		// Removes every button under the grid along with its direct children.
		foreach (Transform child in transform.FindChild("Mask/GridGroup").gameObject.transform) {

			// In the equipment shop each button's Image and effect sprites are cleared before the
			// button is destroyed.
			if (shopKind == 0) {
				child.transform.FindChild ("Image").GetComponent<Image> ().sprite = null;
				child.transform.FindChild ("effect").GetComponent<Image> ().sprite = null;
			}


			foreach (Transform grandChild in child.transform) {
				Destroy (grandChild.gameObject);
			}
			Destroy (child.gameObject);
		}

	}
}
