/*
 * Wraps Google Play billing behind PurchaseBase and reports each result through PurchaseState,
 * ConsumeState, Receipt and TransactionID, which the caller reads after the call.
 * RequestProductData stores the product IDs that may be bought, and PurchaseProduct reaches
 * GooglePlayBilling only for an ID in that list. Initialize and Release empty the list, so
 * RequestProductData has to come after Initialize.
 */
using System;

/// <summary>
/// Google Play の課金
/// </summary>
public class AndroidPurchase : PurchaseBase
{
	private string[] products = new string[0];

	public override void Initialize()
	{
		this.products = new string[0];
		this.PurchaseState = State.Success;
		this.ConsumeState = State.Success;
	}

	public override void Release()
	{
		this.products = new string[0];
	}

	// 購入できる商品 ID
	public override void RequestProductData(string[] productIds)
	{
		this.products = productIds;
	}

	public override void PurchaseProduct(string productId, string payload)
	{
		this.PurchaseState = State.Busy;
		this.Receipt = null;
		this.TransactionID = null;
		// An ID not in the list ends in Error, with Receipt and TransactionID left null.
		if (Array.IndexOf(this.products, productId) < 0)
		{
			this.PurchaseState = State.Error;
			return;
		}
		string receipt, transactionId;
		bool paid = GooglePlayBilling.Purchase(productId, payload, out receipt, out transactionId);
		this.Receipt = receipt;
		this.TransactionID = transactionId;
		// A purchase the store does not complete is reported as Cancel, not Error.
		this.PurchaseState = paid ? State.Success : State.Cancel;
	}

	public override bool FindUnconsumed(string productId)
	{
		string receipt, transactionId;
		bool found = GooglePlayBilling.GetPurchase(productId, out receipt, out transactionId);
		this.Receipt = receipt;
		this.TransactionID = transactionId;
		return found;
	}

	public override void ConsumeProduct(string productId)
	{
		this.ConsumeState = State.Busy;
		this.ConsumeState = GooglePlayBilling.Consume(productId) ? State.Success : State.Error;
	}
}
