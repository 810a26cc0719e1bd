// Stand-in for the Google Play in-app billing plugin behind AndroidPurchase (a store service):
// there is no store here, so every purchase answers "cancelled" (not paid) unless a test's own
// call sets Paid.
using System;
using System.Collections.Generic;

public static class GooglePlayBilling
{
	public static bool Paid;

	private static HashSet<string> owned = new HashSet<string>();

	/// <summary>
	/// True when paid: the receipt and the order id of the purchase come back.
	/// An item already owned (not yet consumed) cannot be bought again.
	/// </summary>
	public static bool Purchase(string productId, string payload, out string receipt, out string transactionId)
	{
		receipt = null;
		transactionId = null;
		if (!Paid || owned.Contains(productId)) return false;
		owned.Add(productId);
		transactionId = "GPA." + Guid.NewGuid().ToString("N");
		receipt = MiniJSON.Json.Serialize(new Dictionary<string, object> {
			{ "orderId", transactionId }, { "productId", productId }, { "developerPayload", payload }
		});
		return true;
	}

	public static bool Consume(string productId)
	{
		return owned.Remove(productId);
	}
}
