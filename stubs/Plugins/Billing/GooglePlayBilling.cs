// Stand-in for the Google Play in-app billing plugin behind AndroidPurchase (a store service):
// there is no store here, so every purchase answers "cancelled" (not paid) unless a test's own
// call sets Paid.
using System;
using System.Collections.Generic;

public static class GooglePlayBilling
{
	public static bool Paid;

	// paid and not yet consumed: product id -> { receipt, order id }
	private static Dictionary<string, string[]> owned = new Dictionary<string, string[]>();

	/// <summary>
	/// True when paid: the receipt and the order id of the purchase come back.
	/// An item already owned (not yet consumed) cannot be bought again.
	/// </summary>
	public static bool Purchase(string productId, string payload, out string receipt, out string transactionId)
	{
		receipt = null;
		transactionId = null;
		if (!Paid || owned.ContainsKey(productId)) return false;
		transactionId = "GPA." + Guid.NewGuid().ToString("N");
		receipt = MiniJSON.Json.Serialize(new Dictionary<string, object> {
			{ "orderId", transactionId }, { "productId", productId }, { "developerPayload", payload }
		});
		owned[productId] = new string[] { receipt, transactionId };
		return true;
	}

	/// <summary>
	/// The store's list of owned purchases: true when the item was paid and not yet consumed,
	/// with its receipt and order id.
	/// </summary>
	public static bool GetPurchase(string productId, out string receipt, out string transactionId)
	{
		string[] p;
		bool found = owned.TryGetValue(productId, out p);
		receipt = found ? p[0] : null;
		transactionId = found ? p[1] : null;
		return found;
	}

	public static bool Consume(string productId)
	{
		return owned.Remove(productId);
	}
}
