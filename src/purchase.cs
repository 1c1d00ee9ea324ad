using UnityEngine;

public class purchase : MonoBehaviour {

	public void showPurchaseGold () { }
	public void clickPurchase (int id, string productId) { }
}
