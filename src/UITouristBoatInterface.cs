/*
 * Boat window opened through the static Show, which fetches the window from GUIManager and calls
 * Open. Awake binds the close, upgrade and couseNow buttons once, then runs base.Awake.
 */
using UnityEngine;
using Mimenia.SDK.GUI;
using UnityEngine.UI;

public class UITouristBoatInterface : WindowBase
{
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button upgradeButton;
    [SerializeField]
    private Button couseNowButton;

    public void ShowWindow()
    {
        Open();
    }

    protected override void Awake()
    {
        closeButton.onClick.AddListener(() => Close());
        upgradeButton.onClick.AddListener(UpgradeHotel);
        couseNowButton.onClick.AddListener(CouseBoatNow);

        base.Awake();
    }

    public static void Show()
    {
        GUIManager.Instance.GetWindow<UITouristBoatInterface>().ShowWindow();
    }

    private void UpgradeHotel()
    {

    }

    private void CouseBoatNow()
    {

    }
}
