/*
 * Super-offer popup with two buttons: close just hides it, and buy-now hides it and opens
 * UIBank.ShowGem with "Super Offer".
 */
using Mimenia.SDK.GUI;
using UnityEngine;
using Mimenia.SDK;
using UnityEngine.UI;

public class UISuperOfferInterface : WindowBase
{
    [SerializeField] Button closeButton;
    [SerializeField] Button buyNowButton;

    protected override void Awake()
    {
        closeButton.onClick.AddListener(CloseWindow);
        buyNowButton.onClick.AddListener(BuyDiamondsNow);
        base.Awake();
    }

    private void CloseWindow()
    {
        Close(false);
    }

    private void BuyDiamondsNow()
    {
        Close(false);
        UIBank.ShowGem("Super Offer");
    }
}
