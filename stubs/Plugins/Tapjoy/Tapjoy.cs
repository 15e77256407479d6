// Stand-in for the Tapjoy Unity SDK 11.x: connecting succeeds, the offerwall has nothing to offer, the
// virtual currency balance is always zero and tracked purchases and events are logged.
using System;
using UnityEngine;

namespace TapjoyUnity
{
#pragma warning disable CS0067
	public static class Tapjoy
	{
		const string CurrencyName = "coins";

		public static event Action OnConnectSuccess;
		public static event Action OnConnectFailure;
		public static event Action<int> OnViewWillOpen;
		public static event Action<int> OnViewDidOpen;
		public static event Action<int> OnViewWillClose;
		public static event Action<int> OnViewDidClose;
		public static event Action<string, int> OnGetCurrencyBalanceResponse;
		public static event Action<string> OnGetCurrencyBalanceResponseFailure;
		public static event Action<string, int> OnEarnedCurrency;

		/// <summary>
		/// Raises success inside the call without contacting Tapjoy's servers, which the SDK does
		/// before answering.
		/// </summary>
		public static void Connect()
		{
			OnConnectSuccess?.Invoke();
		}

		public static void SetUserLevel(int userLevel)
		{
		}

		public static void ShowOffers()
		{
			Debug.Log("Tapjoy: no offers available");
		}

		/// <summary>
		/// Answers inside the call with a balance of zero, where the SDK fetches the balance from
		/// Tapjoy.
		/// </summary>
		public static void GetCurrencyBalance()
		{
			OnGetCurrencyBalanceResponse?.Invoke(CurrencyName, 0);
		}

		public static void SpendCurrency(int amount)
		{
		}

		public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId)
		{
			Debug.Log("Tapjoy purchase: " + productId + " " + productPrice + " " + currencyCode);
		}

		public static void TrackEvent(string category, string name, string parameter1, string parameter2,
			string value1name, long value1, string value2name = null, long value2 = 0, string value3name = null, long value3 = 0)
		{
			Debug.Log("Tapjoy event: " + category + " " + name + " " + parameter1 + " " + parameter2 + " " + value1name + "=" + value1
				+ (value2name != null ? " " + value2name + "=" + value2 : string.Empty));
		}
	}
}
