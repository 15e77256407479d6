/*
 * Hotel upgrade window with the same wiring: close calls Close, upgrade calls UpgradeHotel, and
 * both listeners are added in Awake before base.Awake.
 */
using UnityEngine;
using Mimenia.SDK.GUI;
using UnityEngine.UI;

public class UIUpgradeHotelInterface : WindowBase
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
