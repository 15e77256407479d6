/*
 * Hotel window: Awake wires the close button to Close and the upgrade button to UpgradeHotel
 * before the base WindowBase setup runs.
 */
using UnityEngine;
using Mimenia.SDK.GUI;
using UnityEngine.UI;

public class UIHotelInterface : WindowBase
{
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button upgradeButton;

    protected override void Awake()
    {
        closeButton.onClick.AddListener(CloseWindow);
        upgradeButton.onClick.AddListener(UpgradeHotel);

        base.Awake();
    }

    private void CloseWindow()
    {
        Close();
    }

    private void UpgradeHotel()
    {

    }
}
