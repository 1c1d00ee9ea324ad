// Stands in for the app store's billing (in-app purchase) plug-in: a purchase is never paid here, so it always
// answers unpaid, with no receipt. Only a test may make it answer paid, by setting PaidByTest from test code;
// nothing else (no key, setting, date or start option) does.
using System;
using UnityEngine;

public class BillingResult
{
	public string productId;
	public bool paid;
	public string receipt;
	public string json;
	public string signature;
}

public static class Billing
{
	// Set by tests only.
	public static bool PaidByTest;

	static int orders;

	// Buys one product and reports the store's answer to done.
	public static void Purchase (string productId, Action<BillingResult> done)
	{
		BillingResult result = new BillingResult { productId = productId, paid = PaidByTest };
		if (result.paid) {
			orders++;
			result.json = "{\"orderId\":\"test." + orders + "\",\"productId\":\"" + productId + "\"}";
			result.receipt = result.json;
			result.signature = "test";
		}
		Debug.Log("Billing: " + productId + (result.paid ? " paid (test)" : " not paid"));
		done(result);
	}
}
