// Stands in for the billing plugins: the StoreKit wrapper (StoreKit<T>, StoreKitProduct) and the
// Amazon IAP manager (AmazonIAPManager, AmazonReceipt). Products are listed with a placeholder
// price; every purchase answers unpaid (onPurchaseFailed) on a later frame; restores find nothing;
// Amazon events are never raised. StoreKit<T> is generic only because the transaction class lives
// in the scripts (src/StoreKitTransaction.cs): the scripts close it as `StoreKit : StoreKit<StoreKitTransaction>`.
using System;
using System.Collections.Generic;
using StandIn;

#pragma warning disable 67 // Amazon events never raised

public class StoreKitProduct
{
	public string productIdentifier;
	public string price;
	public string currencyCode;
	public string formattedPrice;
}

public class StoreKit<TTransaction> where TTransaction : new()
{
	static readonly StoreKit<TTransaction> s_Instance = new StoreKit<TTransaction>();
	static readonly List<string> s_Pending = new List<string>();

	public static StoreKit<TTransaction> instance { get { return s_Instance; } }

	public static event Action<List<StoreKitProduct>> onProductDataRequestSucceeded;
	public static event Action<string> onProductDataRequestFailed;
	public static event Action<TTransaction> onPurchaseSucceeded;
	public static event Action<string> onPurchaseFailed;
	public static event Action<string> onPurchaseCancelled;
	public static event Action<string> onRestoreTransactionsFailed;
	public static event Action onRestoreTransactionsFinished;

	public bool CanMakePayments()
	{
		return true;
	}

	public void RequestProductData(string[] productIdentifiers)
	{
		List<StoreKitProduct> products = new List<StoreKitProduct>();
		foreach (string id in productIdentifiers)
		{
			products.Add(new StoreKitProduct { productIdentifier = id, price = "$0.99", currencyCode = "USD", formattedPrice = "$0.99" });
		}
		Plugin.Later(() => { if (onProductDataRequestSucceeded != null) onProductDataRequestSucceeded(products); });
	}

	public void PurchaseProduct(string productIdentifier, int quantity)
	{
		s_Pending.Add(productIdentifier);
		Plugin.Later(() =>
		{
			if (s_Pending.Remove(productIdentifier))
			{
				Recorded.Add("purchase {0}: unpaid", productIdentifier);
				if (onPurchaseFailed != null) onPurchaseFailed("unpaid");
			}
		});
	}

	public void RestoreCompletedTransactions()
	{
		Plugin.Later(() => { if (onRestoreTransactionsFinished != null) onRestoreTransactionsFinished(); });
	}

	/// <summary>
	/// TESTS ONLY: nothing in the game, the host or the start path calls this. Pays for a purchase
	/// of this product that the game asked for in this frame (before its unpaid answer comes);
	/// onPurchaseSucceeded follows on a later frame. False if no such purchase is pending.
	/// </summary>
	public static bool TestCompletePurchase(string productIdentifier)
	{
		if (!s_Pending.Remove(productIdentifier))
		{
			return false;
		}
		TTransaction transaction = new TTransaction();
		typeof(TTransaction).GetField("productIdentifier").SetValue(transaction, productIdentifier);
		typeof(TTransaction).GetField("base64EncodedTransactionReceipt").SetValue(transaction, Convert.ToBase64String(Guid.NewGuid().ToByteArray()));
		typeof(TTransaction).GetField("quantity").SetValue(transaction, 1);
		Plugin.Later(() => { if (onPurchaseSucceeded != null) onPurchaseSucceeded(transaction); });
		return true;
	}
}

public class AmazonReceipt
{
	public string sku;
}

public static class AmazonIAPManager
{
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
	public static event Action purchaseUpdatesRequestFailedEvent;
}
