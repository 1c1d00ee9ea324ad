/*
 * Shows the gold shop with one button per product and pauses the game while it is open. A tap buys
 * the product through Billing, then posts the store's receipt to GM.CHECK_PURCHASE, and the gold
 * is added and saved only if the server's answer passes checkPurchase. productId, productGold and
 * productPrice are parallel arrays indexed by the button's number. nowPurchasing blocks a second
 * purchase and the Fire2 close until the current one ends in success or in purchaseFailed.
 * showPurchaseGold must run first, since it is what looks up GC and mainRef.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using MsgPack;

public class purchase : MonoBehaviour {

	//商品ID
	string[] productId = new string[] {
		"gold_1000",
		"gold_5500",
		"gold_12000"
	};

	//購入ゴールド
	int[] productGold = new int[] {
		1000,
		5500,
		12000
	};

	//価格表示
	string[] productPrice = new string[] {
		"$0.99",
		"$4.99",
		"$9.99"
	};

	main mainRef;
	private gameController GC;
	//購入処理中
	private bool nowPurchasing;

	void Update () {
		// Fire2 closes the panel, but not while a purchase is waiting for the store or the server.
		if (Input.GetButtonUp ("Fire2") && !nowPurchasing) {
			closePurchase ();
		}
	}

	/*===========================================================*/
	/*                      表示処理
	/*===========================================================*/
	//ゴールド購入画面表示
	public void showPurchaseGold () {
		GC = GameObject.Find ("gameController").GetComponent<gameController> ();
		mainRef = GameObject.Find ("main").GetComponent<main> ();
		nowPurchasing = false;
		gameObject.SetActive (true);
		mainRef.BottomBannerShow2 (false);

		// Old buttons are cleared first, so reopening the panel does not leave a second set
		// behind.
		deleteList ();
		GameObject obj = (GameObject)Resources.Load ("UIparts/goods");
		for (int i = 0; i < productId.Length; i++) {
			GameObject objBottun = (GameObject)Instantiate (obj, new Vector3 (0.0f, 0.0f, 0.0f), Quaternion.identity);
			objBottun.transform.parent = transform.FindChild ("Mask/GridGroup").gameObject.transform;
			objBottun.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			objBottun.name = "goods" + i;
			objBottun.transform.FindChild ("name").GetComponent<Text> ().text = productGold [i].ToString () + GM.message [192];
			objBottun.transform.FindChild ("price").GetComponent<Text> ().text = productPrice [i];
			// The button keeps its index i, which checkPurchase later uses to look up the gold in
			// productGold.
			objBottun.GetComponent<purchaseButton> ().initialize (i, this, productId [i]);
		}
		GC.pauseGame (true);
		GC.stopMonster = true;
	}

	//購入ボタン ストアで買ってからサーバーでレシートを確認する
	public void clickPurchase (int id, string productId) {
		if (nowPurchasing) {
			return;
		}
		nowPurchasing = true;
		GC.playSE (1);
		// Whatever the store answers, the callback either starts the receipt check or clears
		// nowPurchasing through purchaseFailed.
		Billing.Purchase (productId, (BillingResult result) => {
			if (result.paid) {
				StartCoroutine (checkPurchase (id, result));
			} else {
				purchaseFailed ();
			}
		});
	}

	IEnumerator checkPurchase (int id, BillingResult result) {
		purchaseClass receipt = new purchaseClass ();
		receipt.receipt = result.receipt;
		receipt.json = result.json;
		receipt.signature = result.signature;
		// The gold amount travels with the receipt; for button 1 it is 5500.
		receipt.gold = productGold [id];

		IEnumerator request = GM.request.POST (GM.CHECK_PURCHASE, receipt);
		yield return StartCoroutine (request);
		purchaseClass answer = new ObjectPacker ().Unpack<purchaseClass> ((byte[])request.Current);

		if (answer.checkPurchase ()) {
			GM.MyData.gold += productGold [id];
			GM.MyData.save ();
			GC.playSE (24);
			GameObject taf = (GameObject)Instantiate ((GameObject)Resources.Load ("UIparts/buyGolds"), new Vector3 (0, 0, 0), Quaternion.identity);
			taf.transform.parent = transform;
			taf.GetComponent<buyGolds> ().setPosition ("+" + productGold [id] + GM.message [192]);
			mainRef.setStatus ();
			mainRef.mainMessage.view (GM.message [15]);
			// nowPurchasing is cleared only here or in purchaseFailed, so another purchase can
			// start only after one of them runs.
			nowPurchasing = false;
		} else {
			purchaseFailed ();
		}
	}

	//買えなかった
	void purchaseFailed () {
		GC.playSE (7);
		mainRef.mainMessage.view (GM.message [251]);
		nowPurchasing = false;
	}

	void closePurchase () {
		mainRef.BottomBannerShow2 (true);
		mainRef.setStatus ();
		GC.pauseGame (false);
		GC.stopMonster = false;
		GC.playSE (1);
		// Closing always sets nowPlaying to true, whatever it was when the panel opened.
		GC.nowPlaying = true;
		deleteList ();
		gameObject.SetActive (false);
	}

	//リスト削除（ボタン）
	private void deleteList () {
		foreach (Transform child in transform.FindChild("Mask/GridGroup").gameObject.transform) {
			Destroy (child.gameObject);
		}
	}
}
