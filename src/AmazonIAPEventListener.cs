/*
 * Receives Amazon in-app purchase responses. Start stores the static instance, takes the shared
 * IAP service and registers three response handlers on it. The purchase handler credits a
 * successful SKU through PlayerItems and otherwise goes on to GetPurchaseUpdates.
 */
using com.amazon.device.iap.cpt;
using Mimenia.SDK.IAP;
using Mimenia.SDK.Items;
using UnityEngine;

public class AmazonIAPEventListener : MonoBehaviour {
	public static AmazonIAPEventListener instance;
	private IAmazonIapV2 iapService;

	private void Start() {
		instance = this;

		iapService = AmazonIapV2Impl.Instance;
		var input = new SkusInput();
		input.Skus = BankAssets.AssetsList();

		iapService.AddGetProductDataResponseListener(OnGetProductDataResponse);
		iapService.AddPurchaseResponseListener(OnPurchaseResponse);
		iapService.AddGetPurchaseUpdatesResponseListener(OnPurchaseDataUpdated);
	}

	private void OnGetProductDataResponse(GetProductDataResponse args)
	{
	}

	public void purchase(string pTag) {
		SkuInput skuInput = new SkuInput();
		skuInput.Sku = pTag;
	}

	private void OnPurchaseResponse(PurchaseResponse args)
	{
		string pID = args.PurchaseReceipt.Sku;
		string status = args.Status;
		// Status is compared as an exact string, so any other value, including failures, takes the
		// updates branch.
		if (status == "SUCCESSFUL") {
			PlayerItems.purchase(pID);
		} else {
			// Request updates
			GetPurchaseUpdates();
		}
	}

	private void GetPurchaseUpdates()
	{
		var resetInput = new ResetInput();
		resetInput.Reset = true;
	}

	private void OnPurchaseDataUpdated(GetPurchaseUpdatesResponse args)
	{
	}


}
