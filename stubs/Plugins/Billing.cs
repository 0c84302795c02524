// Stand-in for the store billing plug-ins: every purchase is answered unpaid, a restore finds nothing; only a test's own call pays.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

namespace Zenmetor.Plugins.AInAppPurchase
{
	[Flags]
	public enum ItemType
	{
		InAppProduct = 1,
		Subscription = 2
	}

	public enum ResponseStatus
	{
		ERROR_NONE
	}

	/// <summary>The store's record of one purchase.</summary>
	public class Receipt
	{
		internal Receipt(string sku, ItemType type, string data)
		{
			SKU = sku;
			Type = type;
			Data = data;
		}

		public string SKU { get; }
		public ItemType Type { get; }

		/// <summary>The order as JSON text.</summary>
		public string Data { get; }

		/// <summary>Tells the store the purchase was delivered.</summary>
		public void Confirm()
		{
			PluginCalls.Record("AInAppPurchase: receipt confirmed " + SKU);
		}
	}

	public class ReceiptReceivedEventArgs : EventArgs
	{
		internal ReceiptReceivedEventArgs(Receipt receipt, bool isQueried)
		{
			Receipt = receipt;
			IsQueried = isQueried;
		}

		public Receipt Receipt { get; }

		/// <summary>True when the answer is to a query (restore, pending purchases), not to the player's purchase.</summary>
		public bool IsQueried { get; }
	}

	/// <summary>One product as the store describes it.</summary>
	public class ItemDescription
	{
		internal ItemDescription(string sku, ItemType type)
		{
			SKU = sku;
			Type = type;
			Title = sku;
			Description = string.Empty;
		}

		public string SKU { get; }
		public string Title { get; }
		public string Description { get; }

		/// <summary>Null: no store here sets a price.</summary>
		public string Price { get { return null; } }

		public ItemType Type { get; }
	}

	public class StoreItemsReceivedEventArgs : EventArgs
	{
		internal StoreItemsReceivedEventArgs(ResponseStatus status, IList<ItemDescription> items)
		{
			Status = status;
			Items = items;
		}

		public ResponseStatus Status { get; }
		public IList<ItemDescription> Items { get; }
	}

	/// <summary>
	/// The billing service. Its answers come on a later frame, as the native store's would. A purchase request is
	/// answered unpaid (PurchaseFailed); nothing here pays except DeliverPaidReceiptForTest, which only a test calls.
	/// </summary>
	public class AInAppPurchase
	{
		public static event EventHandler<ReceiptReceivedEventArgs> PurchasePending;
		public static event EventHandler<ReceiptReceivedEventArgs> PurchaseFailed;
#pragma warning disable CS0067 // no player here cancels a store dialog
		public static event EventHandler<ReceiptReceivedEventArgs> PurchaseCancelled;
#pragma warning restore CS0067
		public static event EventHandler<StoreItemsReceivedEventArgs> StoreItemsReceived;

		public static bool IsBillingSupported { get { return true; } }

		/// <summary>The store account: the local player.</summary>
		public static string UserID { get { return LocalPlayer.Id; } }

		public static void Init(GameObject listener, string publicKey)
		{
			PluginCalls.Record("AInAppPurchase.Init " + (listener ? listener.name : "null"));
		}

		public static void Destroy()
		{
			PluginCalls.Record("AInAppPurchase.Destroy");
			StoreAnswers.Drop();
		}

		public static void RequestPurchase(string sku, ItemType type, string developerPayload)
		{
			PluginCalls.Record("AInAppPurchase.RequestPurchase " + sku + " " + type + ": answered unpaid");
			Receipt unpaid = new Receipt(sku, type, null);
			StoreAnswers.Post(() => PurchaseFailed?.Invoke(null, new ReceiptReceivedEventArgs(unpaid, false)));
		}

		/// <summary>Finds no earlier purchase, so nothing is raised.</summary>
		public static void RestoreTransactions()
		{
			PluginCalls.Record("AInAppPurchase.RestoreTransactions: nothing to restore");
		}

		/// <summary>Finds no purchase waiting for delivery, so nothing is raised.</summary>
		public static void RequestPendingPurchases()
		{
			PluginCalls.Record("AInAppPurchase.RequestPendingPurchases: none pending");
		}

		/// <summary>Answers with one description for each SKU asked for, without a price.</summary>
		public static void QueryStoreItems(IList<string> skus)
		{
			PluginCalls.Record("AInAppPurchase.QueryStoreItems " + skus.Count + " SKUs");
			List<ItemDescription> items = skus.Distinct().Select(s => new ItemDescription(s, ItemType.InAppProduct)).ToList();
			StoreAnswers.Post(() => StoreItemsReceived?.Invoke(null, new StoreItemsReceivedEventArgs(ResponseStatus.ERROR_NONE, items)));
		}

		/// <summary>For tests only: hands the game a paid receipt for the SKU at once, through PurchasePending.</summary>
		public static void DeliverPaidReceiptForTest(string sku, ItemType type)
		{
			JsonData order = new JsonData();
			order["productId"] = sku;
			order["type"] = type.ToString();
			PluginCalls.Record("AInAppPurchase.DeliverPaidReceiptForTest " + sku + " " + type);
			PurchasePending?.Invoke(null, new ReceiptReceivedEventArgs(new Receipt(sku, type, order.ToJson()), false));
		}
	}

	/// <summary>Runs the store's answers on the next frame, from a hidden object that lives across scenes.</summary>
	internal class StoreAnswers : MonoBehaviour
	{
		static StoreAnswers _instance;
		readonly Queue<Action> _answers = new Queue<Action>();

		internal static void Post(Action answer)
		{
			if (!_instance)
			{
				GameObject go = new GameObject("StoreAnswers");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<StoreAnswers>();
			}
			_instance._answers.Enqueue(answer);
		}

		internal static void Drop()
		{
			if (_instance)
				_instance._answers.Clear();
		}

		void Update()
		{
			while (_answers.Count > 0)
				_answers.Dequeue()();
		}
	}
}

namespace Glu.Plugins
{
	/// <summary>The same billing service under the other plug-in namespace.</summary>
	public class AInAppPurchase : Zenmetor.Plugins.AInAppPurchase.AInAppPurchase
	{
	}
}

/// <summary>The older billing bridge: the game reads whether it is on and hands it the product list.</summary>
public class ICInAppPurchase
{
	public enum TRANSACTION_STATE
	{
		SUCCESS,
		CANCELLED,
		FAILED
	}

	static readonly ICInAppPurchase _instance = new ICInAppPurchase();

	public static ICInAppPurchase GetInstance() { return _instance; }

	public void Init(string[] productIds)
	{
		PluginCalls.Record("ICInAppPurchase.Init " + productIds.Length + " products");
	}

	/// <summary>Purchases are on: they go to the billing service, which answers them unpaid.</summary>
	public bool IsTurnedOn() { return true; }
}

/// <summary>A product the older billing bridge knows.</summary>
public class CInAppPurchaseProduct
{
	readonly string _productIdentifier;

	public CInAppPurchaseProduct(string productIdentifier) { _productIdentifier = productIdentifier; }

	public string GetProductIdentifier() { return _productIdentifier; }
}
