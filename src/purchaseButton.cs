/*
 * Holds a product id and an index; when clicked, it passes both to the purchase object given in
 * initialize. initialize must run before any click, since it sets PurchaseObj and attaches the
 * listener.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class purchaseButton : MonoBehaviour {
	public int myid;
	purchase PurchaseObj;
	string ProductId;


		// Use this for initialization
		void Start () {
		
			
		
		}
		public void initialize(int id,purchase P,string ProductId){
			this.ProductId = ProductId;
			PurchaseObj = P;
			myid = id;
			Button b = gameObject.GetComponent<Button> ();
				b.onClick.AddListener (() => {
			clickBuy ();
			});
		}


	public void clickBuy()
	{
		PurchaseObj.clickPurchase (myid,ProductId );
	}

}
