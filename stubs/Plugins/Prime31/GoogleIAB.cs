// Stand-in for Prime31's Google In-App Billing plug-in: billing is unavailable, nothing is ever paid for.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class GooglePurchase
	{
		public string orderId { get; set; }
		public string productId { get; set; }
	}

	public class GoogleSkuInfo
	{
	}

#pragma warning disable CS0067
	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void QueryInventoryAnswered()
		{
			queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
		}

		internal static void PurchaseFailed(string error, int response)
		{
			purchaseFailedEvent?.Invoke(error, response);
		}

		internal static void ConsumeFailed(string error)
		{
			consumePurchaseFailedEvent?.Invoke(error);
		}
	}

	public static class GoogleIAB
	{
		const string Unavailable = "billing unavailable";
		// The billing response code Google Play gives when billing is unavailable.
		const int BillingUnavailable = 3;

		/// <summary>
		/// Binds to no billing service and never raises billingSupportedEvent, unlike the plug-in.
		/// </summary>
		public static void init(string publicKey)
		{
			Debug.Log("GoogleIAB: " + Unavailable);
		}

		public static void setAutoVerifySignatures(bool shouldVerify)
		{
		}

		public static void enableLogging(bool shouldEnable)
		{
		}

		/// <summary>
		/// Ignores skus and answers inside the call with empty lists, where the plug-in asks Google
		/// Play and answers later.
		/// </summary>
		public static void queryInventory(string[] skus)
		{
			GoogleIABManager.QueryInventoryAnswered();
		}

		public static void purchaseProduct(string sku)
		{
			Debug.Log("GoogleIAB: purchase of " + sku + " failed, " + Unavailable);
			GoogleIABManager.PurchaseFailed(Unavailable, BillingUnavailable);
		}

		public static void consumeProduct(string sku)
		{
			GoogleIABManager.ConsumeFailed(Unavailable);
		}
	}
}
