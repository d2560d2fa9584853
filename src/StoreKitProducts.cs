using System;
using System.Collections.Generic;

/// <summary>
/// The real-money catalogue over StoreKit: its products are the MONEY rows of the exchange table.
/// Request lists them from the store, Find looks one up once listed, and Purchase buys one;
/// results come through the static events once the store answers.
/// </summary>
public class StoreKitProducts
{
	public enum PurchaseResult
	{
		Requested,
		NotAvailable
	}

	public static Action<string, string> onPurchaseSucceeded = delegate {
	};

	public static Action onPurchaseFailed = delegate {
	};

	public static Action onPurchaseCancelled = delegate {
	};

	public static Action<string[]> onRequestSucceeded = delegate {
	};

	public static Action onRequestFailed = delegate {
	};

	static readonly string[] ExchangeKeys = { "Buy_Permits", "Buy_Coins", "Buy_Dollars" };

	static StoreKitProducts m_Instance;
	public static StoreKitProducts instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new StoreKitProducts();
			}
			return m_Instance;
		}
	}

	List<StoreKitProduct> m_Products = new List<StoreKitProduct>();

	/// <summary>
	/// Null until the store has listed the product.
	/// </summary>
	public StoreKitProduct Find(string productId)
	{
		return m_Products.Find(p => p.productIdentifier == productId);
	}

	/// <summary>
	/// A MONEY row's product id is in column 0, or in the cost column when column 0 is
	/// FIELD_NOT_USED, as GetMorePopupBox reads it.
	/// </summary>
	public void Request()
	{
		List<string> ids = new List<string>();
		foreach (string key in ExchangeKeys)
		{
			for (int i = 0; i < ExchangeData.NumInstances(key); ++i)
			{
				if (string.Compare(ExchangeData.Field(key, i, 1), "MONEY", true) == 0)
				{
					string id = ExchangeData.Field(key, i, 0);
					ids.Add(string.Compare(id, "FIELD_NOT_USED", true) == 0 ? ExchangeData.Field(key, i, 2) : id);
				}
			}
		}
		Dev.Log("StoreKitProducts.Request: {0}", string.Join(",", ids.ToArray()));

		StoreKit.onProductDataRequestSucceeded += OnRequestSucceeded;
		StoreKit.onProductDataRequestFailed += OnRequestFailed;
		StoreKit.instance.RequestProductData(ids.ToArray());
	}

	/// <summary>
	/// NotAvailable when payments are off or the store has not listed the product; otherwise the
	/// answer comes through onPurchaseSucceeded, onPurchaseFailed or onPurchaseCancelled.
	/// </summary>
	public PurchaseResult Purchase(string productId)
	{
		if (!StoreKit.instance.CanMakePayments() || Find(productId) == null)
		{
			return PurchaseResult.NotAvailable;
		}
		SubscribePurchase(false);
		SubscribePurchase(true);
		StoreKit.instance.PurchaseProduct(productId, 1);
		return PurchaseResult.Requested;
	}

	void OnRequestSucceeded(List<StoreKitProduct> list)
	{
		StoreKit.onProductDataRequestSucceeded -= OnRequestSucceeded;
		StoreKit.onProductDataRequestFailed -= OnRequestFailed;
		m_Products = list;
		onRequestSucceeded(list.ConvertAll(p => p.productIdentifier).ToArray());
	}

	void OnRequestFailed(string error)
	{
		Dev.Log("StoreKitProducts.OnRequestFailed: {0}", error);
		StoreKit.onProductDataRequestSucceeded -= OnRequestSucceeded;
		StoreKit.onProductDataRequestFailed -= OnRequestFailed;
		onRequestFailed();
	}

	void SubscribePurchase(bool subscribe)
	{
		if (subscribe)
		{
			StoreKit.onPurchaseSucceeded += OnPurchaseSucceeded;
			StoreKit.onPurchaseFailed += OnPurchaseFailed;
			StoreKit.onPurchaseCancelled += OnPurchaseCancelled;
		}
		else
		{
			StoreKit.onPurchaseSucceeded -= OnPurchaseSucceeded;
			StoreKit.onPurchaseFailed -= OnPurchaseFailed;
			StoreKit.onPurchaseCancelled -= OnPurchaseCancelled;
		}
	}

	void OnPurchaseSucceeded(StoreKitTransaction transaction)
	{
		SubscribePurchase(false);
		onPurchaseSucceeded(transaction.productIdentifier, transaction.base64EncodedTransactionReceipt);
	}

	void OnPurchaseFailed(string error)
	{
		Dev.Log("StoreKitProducts.OnPurchaseFailed: {0}", error);
		SubscribePurchase(false);
		onPurchaseFailed();
	}

	void OnPurchaseCancelled(string error)
	{
		SubscribePurchase(false);
		onPurchaseCancelled();
	}
}

/// <summary>
/// The billing plugin's StoreKit, closed over this assembly's StoreKitTransaction, which the
/// plugin assembly cannot name.
/// </summary>
public class StoreKit : StoreKit<StoreKitTransaction>
{
}
