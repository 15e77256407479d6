/*
 * Tourist shop upgrade window. Awake connects close to Close and the tourist, coins, experience
 * and service-time buttons to their own handlers, then runs base.Awake; each handler is bound
 * once, since Awake runs once per instance.
 */
using UnityEngine;
using Mimenia.SDK.GUI;
using UnityEngine.UI;

public class UIUpgradeTouristShopInterface : WindowBase
{
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button touristButton;
    [SerializeField]
    private Button coinsButton;
    [SerializeField]
    private Button expirienceButton;
    [SerializeField]
    private Button serviceTimeButton;

    protected override void Awake()
    {
        closeButton.onClick.AddListener(CloseWindow);
        touristButton.onClick.AddListener(AddTourist);
        coinsButton.onClick.AddListener(AddCoins);
        expirienceButton.onClick.AddListener(AddExpirience);
        serviceTimeButton.onClick.AddListener(ReduceServiceTime);

        base.Awake();
    }

    private void CloseWindow()
    {
        Close();
    }

    private void AddTourist()
    {

    }

    private void AddCoins()
    { 

    }

    private void AddExpirience()
    {

    }

    private void ReduceServiceTime()
    {

    }
}
