/*
 * Handles Google Play in-app billing: it starts the billing plugin, grants items for purchases and
 * consumes them so they can be bought again. A successful purchase grants its item once per order
 * id, as recorded in BankAssets, and is then consumed. When billing is supported or a purchase
 * fails, the inventory is queried. Owned purchases are stored in products and consumed one at a
 * time, and each consume result starts the next until the list is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using Mimenia.SDK;
using Mimenia.SDK.Config;
using Mimenia.SDK.Items;
using Mimenia.SDK.IAP;

public class AMListener : MonoBehaviour
{
	List<GooglePurchase> products;
	public static AMListener instance;
	
	void Awake() {
		instance = this;
	}
	
	void onCurrencyBalanceChanged(GooglePurchase pProductInfo)
	{
		doConsumeProduct(pProductInfo);
	}
	
	void onPurchaseFailedEvent(string evt, int cnt) {
		onBillingSupportedEvent();
	}
	
	void Start () {
        GoogleIAB.init(BundleManager.publicMarketKey);
        GoogleIAB.setAutoVerifySignatures(true);
        GoogleIAB.enableLogging(false);
        GoogleIABManager.purchaseSucceededEvent += onCurrencyBalanceChanged;
        GoogleIABManager.purchaseFailedEvent += onPurchaseFailedEvent;
        GoogleIABManager.queryInventorySucceededEvent += onQueryInventorySucceededEvent; 
        GoogleIABManager.billingSupportedEvent += onBillingSupportedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += onConsumePurchaseSucceededEvent; 
		GoogleIABManager.consumePurchaseFailedEvent += onConsumePurchaseFailedEvent; 
	}
	
	/// <summary>
	/// The grant is skipped if the order id is already recorded, but the product is consumed either
	/// way, so a re-delivered purchase is cleared without being granted twice.
	/// </summary>
	void doConsumeProduct(GooglePurchase pProductInfo) {
        bool check = BankAssets.haveOrder(pProductInfo.orderId);
        if(!check) {
		    PlayerItems.purchase(pProductInfo.productId);
            BankAssets.addOrder(pProductInfo.orderId);
        }
		GoogleIAB.consumeProduct(pProductInfo.productId);
	}
	
	void onBillingSupportedEvent()
    {
        GoogleIAB.queryInventory(BankAssets.assets());
    }
	
	void onConsumePurchaseFailedEvent ( string pErr){
		Debug.Log(pErr);
		// A failed consume still moves the queue on, so one failure does not stall the remaining
		// purchases.
		onConsumePurchaseSucceededEvent(null);
	}
	
	void onConsumePurchaseSucceededEvent( GooglePurchase purchase ){
		if(products != null && products.Count > 0) {
			doConsumeProduct(products[0]);
			products.RemoveAt(0);
		} else 
			products = null;
	}
	
	void onQueryInventorySucceededEvent( List<GooglePurchase> gp, List<GoogleSkuInfo> gi ) {
        Debug.Log( string.Format( "queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", gp.Count, gi.Count ) );
        if(gp != null && gp.Count > 0) {
			products = gp;
			onConsumePurchaseSucceededEvent(null);
		}
    }
	
	public void purchase(string pName){
		GoogleIAB.purchaseProduct(pName);
    }
}
