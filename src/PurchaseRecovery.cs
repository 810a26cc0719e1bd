/*
 * Walks the master crystal product list and, for each product with an unconsumed store purchase,
 * sends that purchase to the server and waits for the reply. The store purchase is consumed when
 * the server accepted it or had no matching payload. It runs as a coroutine; the purchase object
 * is initialized first and released after the loop.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 支払いは済んだがサーバーでクリスタルになっていない購入（購入の途中で通信が切れた等）を，
/// ストアに残っている未消費の購入からやり直して仕上げる
/// </summary>
public class PurchaseRecovery : MonoBehaviour
{
	public IEnumerator CheckRecovery()
	{
		PurchaseBase purchase = new AndroidPurchase();
		purchase.Initialize();
		foreach (DataShopCrystal dsc in Common.masterData.ShopCrystalList)
		{
			if (!purchase.FindUnconsumed(dsc.productIdA)) continue;

			int id = Common.instance.gameAPI.BuyCrystalForAndroid(dsc.shopId, purchase.Receipt, purchase.TransactionID);
			while (Common.instance.gameAPI.IsLoading)
			{
				yield return 0;
			}
			// 反映できたもの，サーバーに支払い ID がない (NOT_PAYLOAD) ものは購入の画面と同じく
			// 消費してストアから消す．それ以外の失敗は残して次の機会にやり直す
			GameAPIResult.ResultCode rc = Common.instance.gameAPI.PopResultCode(id);
			if (rc == GameAPIResult.ResultCode.SUCCESS || rc == GameAPIResult.ResultCode.SHOP_BUY_CRYSTAL_NOT_PAYLOAD)
			{
				purchase.ConsumeProduct(dsc.productIdA);
				while (purchase.ConsumeState == PurchaseBase.State.Busy)
				{
					yield return 0;
				}
			}
		}
		purchase.Release();
	}
}
