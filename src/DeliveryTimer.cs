/*
 * Shows the countdown, progress bar and gem price for one car quest's wait, and lets the player
 * pay gems to cut it. ShowPanel binds the quest and its full duration, and UpdateTimer passes
 * ticks through only for that quest. The speed-up button is wired only while the panel is enabled.
 */
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;

public class DeliveryTimer : MonoBehaviour
{
    [SerializeField]
    Button speedUpButton;
    [SerializeField]
    Text timeText;
    [SerializeField]
    Text priceText;
    [SerializeField]
    ExpSlider slider;

    CarQuestInfo currentQuestInfo;
    long maxTime;
    long _currentTime;

    public void UpdateTimer(CarQuestInfo carQuestInfo, long timeLeft)
    {
        if (carQuestInfo == currentQuestInfo)
        {
            SetProgress(timeLeft);
        }
    }

    public void ShowPanel(CarQuestInfo carQuestInfo)
    {
        currentQuestInfo = carQuestInfo;
        maxTime = Player.Current.Quests.NewCarQuestTime;

        gameObject.SetActive(true);
    }

    public void SetProgress(long timeLeft)
    {
        _currentTime = timeLeft;
        // Shows minutes:seconds with the seconds padded to two digits; for example, 125 shows
        // "2:05".
        timeText.text = timeLeft / 60 + ":" + ((timeLeft % 60) > 9 ? ((timeLeft % 60).ToString()) : ("0" + timeLeft % 60));
        // Fraction already elapsed; for example, maxTime 300 with 60 left gives 0.8.
        slider.value = (float)(maxTime - timeLeft) / maxTime;

        int price = GamePricing.SpeedUpPrice(Clocks.time + timeLeft);
        priceText.text = price.ToString();

        // Once speeding up costs nothing, the panel hides itself.
        if (price <= 0)
        {
            gameObject.SetActive(false);
        }
    }

    void SpeedUp()
    {
        if (!Player.Current.Items.RemoveItem(Player.Current.Items.Gems, GamePricing.SpeedUpPrice(Clocks.time + _currentTime), this.gameObject, "SpeedUp"))
        {
            UIBank.ShowGem("SpeedUp Deliver");
            return;
        }
        gameObject.SetActive(false);
        // After payment, a full NewCarQuestTime is taken off the quest's remaining time in
        // DeletedCarQuestsManager.
        Player.Current.Quests.DeletedCarQuestsManager[currentQuestInfo] -= Player.Current.Quests.NewCarQuestTime;
    }

    void OnEnable()
    {
        speedUpButton.onClick.AddListener(SpeedUp);
    }

    void OnDisable()
    {
        // Clears every listener on the button, not only SpeedUp.
        speedUpButton.onClick.RemoveAllListeners();
    }
}
