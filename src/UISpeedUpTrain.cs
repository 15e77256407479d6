/*
 * Window that offers to make the train arrive at once for gems. ShowWindow opens it, fills in the
 * localized texts and the coin reward, then restarts a loop that shows the remaining train time
 * and the gem price from GamePricing.SpeedUpPrice once per second. The loop closes the window when
 * that price reaches zero. The pay button charges the price at the moment of the click and, on
 * success, speeds up the train and closes.
 */
using System.Collections;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

public class UISpeedUpTrain : WindowBase
{
    private const string title_locale       = "train";
    private const string description_locale = "train_speed_up";
    private const string reward_locale      = "train_reward {0}";

    [SerializeField] Button closeButton;
    [SerializeField] Button upgradeButton;
    [SerializeField] Button couseNowButton;
    [SerializeField] Text titleText;
    [SerializeField] Text descriptionText;
    [SerializeField] Text timeText;
    [SerializeField] Text rewardText;
    [SerializeField] Text speedUpPriceText;
    [SerializeField] Image rewardImage;

    private CBQuestManager manager
    {
        get { return Player.Current.Quests; }
    }

    IEnumerator UpdateTimer()
    {
        // Ticks once per second while the component is enabled; the price falls with the timer, so
        // a price of 0 or below closes the window.
        while (enabled)
        {
            timeText.text = manager.GetTrainTime();

            int price = GamePricing.SpeedUpPrice(manager.AbsTrainTimer);

            speedUpPriceText.text = price.ToString();

            if (price <= 0) Close(false);

            yield return new WaitForSeconds(1);
        }
    }

    public void ShowWindow()
    {
        upgradeButton.gameObject.SetActive( false );

        Open();

        titleText.text = Language.Get(title_locale);
        descriptionText.text = Language.Get(description_locale);
        var trainBonus = Player.Current.Quests.TrainBonus;

        rewardImage.enabled = trainBonus.Count > 0;
        rewardText.enabled = trainBonus.Count > 0;
        if (trainBonus.Count > 0)
        {
            rewardImage.sprite = Player.Current.Items.Coins.Data.icon;
            int coinsSum = 0;

            // Only coin entries are summed, across every non-null bonus list: lists holding 100
            // and 50 coins give 150.
            foreach (var bonusItems in trainBonus)
            {
                if (bonusItems != null)
                    foreach (var item in bonusItems)
                {
                    if (item.id == Player.Current.Items.Coins.id)
                    {
                        coinsSum += (int)item.Count;
                    }
                }
            }
            rewardText.text =  string.Format(Language.Get(reward_locale), coinsSum);
        }

        // Stopping first keeps a reopened window from running two timers at once.
        StopAllCoroutines();
        StartCoroutine( UpdateTimer() );
    }

    protected override void Awake()
    {
        closeButton.onClick.AddListener( () => Close(false) );
        // The price is recomputed when clicked, not read from the displayed text; CouseBoatNow
        // runs only through the payment handler.
        couseNowButton.onClick.AddListener(() => { Payment.Pay
            (new Item(Player.Current.Items.Gems.id, GamePricing.SpeedUpPrice(manager.AbsTrainTimer))
            , new Payment.EventHandler(CouseBoatNow), null, null, "Payment.Pay"); });
        base.Awake();
    }

    public static void Show()
    {
        GUIManager.Instance.GetWindow<UISpeedUpTrain>().ShowWindow();
    }

    private void CouseBoatNow()
    {
        manager.SpeedUpTrain();
        Close(false);
    }
}
