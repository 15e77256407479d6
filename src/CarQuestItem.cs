/*
 * Drives one numbered car-quest slot, which is either empty, showing a quest with its rewards, or
 * showing a clock after its quest was deleted. Refresh picks the state from the quest and the
 * deleted-quest manager. Delete registers the quest with that manager, and EnableQuest swaps in a
 * newly generated quest, writing it into the station's list at position Number - 1.
 */
using Mimenia.SDK;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

public class CarQuestItem : GUIItem
{
    public GameObject Mark;
    public GameObject Item;
    public Text CoinsText;
    public Text ExpText;
    public Text NumberText;
    public Text QuestName;
    public GameObject Clock;

    public int Number;

    [HideInInspector]
    public CarQuestInfo QuestInfo;

    public void OnClick()
    {
        UICarQuests.Instance.Select( this );
    }

    /// <summary>
    /// A number of -1 keeps the current Number; any other value also renumbers the attached quest.
    /// </summary>
    public void Refresh(CarQuestInfo questInfo, int number = -1 )
    {
        QuestInfo = questInfo;
        if (questInfo != null)
            QuestName.text = questInfo.Name;

        if (number != -1)
        {
            Number = number;
            if (QuestInfo != null)
                QuestInfo.Number = Number;
        }

        // The deleted check comes before the null check, so a deleted quest shows only the clock
        // and leaves the button components as they were.
        if (IsDeleted())
        {
            Item.SetActive( false );
            Clock.SetActive( true );
            return;
        }
        Clock.SetActive( false );
        if (questInfo == null)
        {
            DisableItem();
            return;
        }

        Item.SetActive( true );

        GetComponent<Button>().enabled = true;
        GetComponent<EnhancedButton>().enabled = true;
        NumberText.text = Number.ToString();
        CoinsText.text = questInfo.GetCoinReward().ToString();
        ExpText.text = questInfo.GetExpReward().ToString();
        Mark.SetActive( QuestInfo.IsReady() );
    }

    private void DisableItem()
    {
        Item.SetActive( false );
        GetComponent<Button>().enabled = false;
        GetComponent<EnhancedButton>().enabled = false;
    }

    public void EnableQuest()
    {
        CarQuestInfo prevInfo = QuestInfo;
        QuestInfo = Player.Current.Quests.GenerateCarQuestInfo( true );
        Player.Current.Quests.DeletedCarQuestsManager.Remove( prevInfo );
        // Number is one-based here: slot 1 writes index 0 of CarQuests.
        DeliveryStation.Instance.CarQuests[Number - 1] = QuestInfo;

        Refresh( QuestInfo );
        Item.SetActive( true );
        Clock.SetActive( false );
        UICarQuests.Instance.Select( this );
    }

    public void Delete()
    {
        Player.Current.Quests.EnabledNames.Add( QuestInfo.Name );
        Player.Current.Quests.DeletedCarQuestsManager.Add( QuestInfo, Clocks.time );

        StopCoroutine( Player.Current.Quests.UpdateDeletedQuest() );
        StartCoroutine( Player.Current.Quests.UpdateDeletedQuest() );
        // Refresh now finds the quest in the deleted manager and switches the slot to the clock
        // view.
        Refresh( QuestInfo );
    }

    public bool IsDeleted()
    {
        return QuestInfo != null && Player.Current.Quests.DeletedCarQuestsManager.ContainsKey( QuestInfo );
    }
}
