// Stand-in for the Amazon In-App Purchasing v2 Unity plug-in: no request is sent, so no listener is ever answered.
using System.Collections.Generic;

namespace com.amazon.device.iap.cpt
{
	public class SkusInput
	{
		public List<string> Skus { get; set; }
	}

	public class SkuInput
	{
		public string Sku { get; set; }
	}

	public class ResetInput
	{
		public bool Reset { get; set; }
	}

	public class PurchaseReceipt
	{
		public string Sku { get; set; }
	}

	public class PurchaseResponse
	{
		public string Status { get; set; }
		public PurchaseReceipt PurchaseReceipt { get; set; }
	}

	public class GetProductDataResponse
	{
	}

	public class GetPurchaseUpdatesResponse
	{
	}

	public delegate void GetProductDataResponseDelegate(GetProductDataResponse eventName);
	public delegate void PurchaseResponseDelegate(PurchaseResponse eventName);
	public delegate void GetPurchaseUpdatesResponseDelegate(GetPurchaseUpdatesResponse eventName);

	public interface IAmazonIapV2
	{
		void AddGetProductDataResponseListener(GetProductDataResponseDelegate responseDelegate);
		void AddPurchaseResponseListener(PurchaseResponseDelegate responseDelegate);
		void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate responseDelegate);
	}

	public class AmazonIapV2Impl : IAmazonIapV2
	{
		static readonly AmazonIapV2Impl instance = new AmazonIapV2Impl();

		public static IAmazonIapV2 Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// The delegate is dropped; the Amazon plug-in keeps it and calls it when the matching
		/// response comes back.
		/// </summary>
		public void AddGetProductDataResponseListener(GetProductDataResponseDelegate responseDelegate)
		{
		}

		public void AddPurchaseResponseListener(PurchaseResponseDelegate responseDelegate)
		{
		}

		public void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate responseDelegate)
		{
		}
	}
}
