/*
 * Lists the delivery station's car quests in a window, slides a highlight frame to the chosen row
 * and shows that quest's rewards and required items. From there the player can delete the quest or
 * pay for it to start a delivery. OnOpen refreshes each row from DeliveryStation's quest list,
 * selects the first ready, non-deleted quest (or row 0), and wires the buttons and the
 * quest-enabled handler; OnClose unwires them and parks the frame on row 0. Select drives the
 * detail panel and the frame animation. Send goes through Payment.Pay, whose callback StartQuest
 * replaces the started quest with a freshly generated one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using Mimenia.SDK;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Items;
using System.Collections.Generic;
using System;
using Mimenia.SDK.GUI;

public class UICarQuests : WindowBase
{
	[SerializeField]
	GUIList CarQuestItems;
	public Button CloseButton;
	public Button SendButton;
	public Button DeleteButton;
	public GameObject Frame;

	public Text CoinsText;
	public Text ExpText;
	public Text QuestText;
	public Text QuestNumber;

	[SerializeField]
	GUIList QuestItems;
	public GameObject QuestInfo;
	public CarQuestItem SelectedQuest { get; private set; }

    public static UICarQuests Instance { get; set; }

	public DeliveryTimer deliveryTimer;

    #region Animation

    [SerializeField]
    private Animator deliveryGuy;

    #endregion

    int MaxQuestCount;

    /// <summary>
    /// Holds the exact delegate subscribed in OnOpen so OnClose can unsubscribe it; removing a new
    /// lambda would not match the subscribed one.
    /// </summary>
    Action<CarQuestInfo> questEnabled;

    protected override void Awake()
	{
        Instance = this;

	    MaxQuestCount = Player.Current.Quests.MaxCarQuestCount;

        base.Awake();
	}

	public override void OnOpen()
	{
		// Keeps only the first row that has quest info, is not deleted and reports IsReady; later
		// ready rows are ignored.
		CarQuestItem readyQuestItem = null;
		for(int i = 0; i < DeliveryStation.Instance.CarQuests.Count; i++)
		{
			var questItem = (CarQuestItem)CarQuestItems.getElement(i);
			// Row i shows station quest i with the display number i + 1, so the first row is
			// numbered 1.
			questItem.Refresh(DeliveryStation.Instance.CarQuests[i], i + 1);

		    if ( readyQuestItem == null && !questItem.IsDeleted() && questItem.QuestInfo != null && questItem.QuestInfo.IsReady())
		    {
		        readyQuestItem = questItem;
		    }
		}

	    if (readyQuestItem != null)
	    {
	        Select(readyQuestItem);
	    }
	    else
	    {
	        Select((CarQuestItem)CarQuestItems.getElement(0));
	    }

		// These listeners are added on every open and cleared with RemoveAllListeners in OnClose;
		// without that, each reopening would stack another handler on every button.
		CloseButton.onClick.AddListener(() => {Close();});
		DeleteButton.onClick.AddListener(() => {DeleteQuest(SelectedQuest);});
		SendButton.onClick.AddListener(() => {OkButtonClick();});

		// Assigns and subscribes in one expression; the handler enables every row whose QuestInfo
		// is the same object as the enabled quest.
		Player.Current.Quests.OnQuestEnabled += questEnabled = (CarQuestInfo carQuestInfo) =>
        {
            for (int i = 0; i < CarQuestItems.count; i++)
            {
                var questItem = (CarQuestItem)CarQuestItems.getElement(i);
                if (questItem.QuestInfo == carQuestInfo)
                {
                    questItem.EnableQuest();
                }
            }
        };

        StopCoroutine(Player.Current.Quests.UpdateDeletedQuest());
        StartCoroutine(Player.Current.Quests.UpdateDeletedQuest());

	    StartCoroutine(UpdateAnimation());
	}

	public override void OnClose()
	{
		CloseButton.onClick.RemoveAllListeners();
		DeleteButton.onClick.RemoveAllListeners();
		SendButton.onClick.RemoveAllListeners();
		Player.Current.Quests.OnQuestEnabled -= questEnabled;

		// Snaps the frame to the first row's height, so the next open's MoveFrame starts from row
		// 0.
		Frame.transform.position = new Vector3(Frame.transform.position.x,
		                                       ((CarQuestItem)CarQuestItems.getElement(0)).transform.position.y,
		                                       Frame.transform.position.z);

		DeliveryStation.Instance.CheckQuestReady();
		
		StopCoroutine(UpdateAnimation());
	}

	public void Select(CarQuestItem selectedItem)
	{
        SelectedQuest = selectedItem;
	    // A deleted row shows the delivery timer for its quest; any other row hides the timer.
	    if (SelectedQuest != null && SelectedQuest.IsDeleted())
	    {
	        deliveryTimer.ShowPanel(SelectedQuest.QuestInfo);
	    }
	    else
	    {
	        deliveryTimer.gameObject.SetActive(false);
	    }


		StopCoroutine(MoveFrame());
		StartCoroutine(MoveFrame());

		QuestText.text = selectedItem.QuestName.text;
		QuestNumber.text = selectedItem.Number.ToString();

		if (SelectedQuest.QuestInfo == null || SelectedQuest.IsDeleted())
	    {
	        QuestItems.Clear();
	        QuestInfo.SetActive(false);
	    }
	    else
	    {
	        // Re-enabled on every selection because selecting the active car quest earlier may
	        // have disabled it; the active quest cannot be deleted.
	        DeleteButton.enabled = true;
            if (SelectedQuest.QuestInfo == Player.Current.Quests.ActiveCarQuest)
            {
                DeleteButton.enabled = false;
            }
	        QuestInfo.SetActive(true);

	        CoinsText.text = SelectedQuest.QuestInfo.GetCoinReward().ToString();
	        ExpText.text = SelectedQuest.QuestInfo.GetExpReward().ToString();

	        SetItems();
	    }
    }

	/// <summary>
	/// Moves the frame vertically toward the selected row by AnimationTime world units per step,
	/// without yielding between steps, and waits AnimationTime seconds after every 15 steps. With
	/// step 0.1 and a gap of 3.0, the first 15 steps close 1.5 in one frame before the first wait.
	/// It stops once the gap is no more than one step, so the frame may rest up to one step from
	/// the row.
	/// </summary>
	IEnumerator MoveFrame()
	{
		float step = AnimationTime;
		var stepsBeforeWait = 15;
		
		while (Math.Abs(Frame.transform.position.y - SelectedQuest.transform.position.y) > step)
		{
			if (Frame.transform.position.y < SelectedQuest.transform.position.y)
			{
				Frame.transform.position = new Vector3(Frame.transform.position.x, 
				                                   Frame.transform.position.y + step,
				                                   Frame.transform.position.z);
			}
			else
			{
				Frame.transform.position = new Vector3(Frame.transform.position.x,
				                                   Frame.transform.position.y - step,
				                                   Frame.transform.position.z);
			}

			stepsBeforeWait--;
			if (stepsBeforeWait == 0)
			{
				stepsBeforeWait = 15;
				yield return new WaitForSeconds(AnimationTime);
			}
		}
	}

	/// <summary>
	/// Fills one DeliveryItemPrefab per task in task order, element 0 for the first task; clearing
	/// first removes rows left from the previously selected quest.
	/// </summary>
	protected virtual void SetItems()
	{
		var counter = 0;
		QuestItems.Clear();
		foreach (var item in SelectedQuest.QuestInfo.tasks)
		{
			(QuestItems.getElement(counter++) as DeliveryItemPrefab).Init(item.Item);
		}
	}

	/// <summary>
	/// Refuses the active quest and an already deleted one; otherwise marks the row deleted and
	/// shows the same state Select shows for a deleted row: timer visible, detail panel hidden.
	/// </summary>
	void DeleteQuest(CarQuestItem deletedQuest)
	{
	    if (Player.Current.Quests.ActiveCarQuest == deletedQuest.QuestInfo)
	    {
	        return;
	    }

	    if (deletedQuest.IsDeleted())
	    {
	        return;
	    }

        deletedQuest.Delete();
        deliveryTimer.ShowPanel(deletedQuest.QuestInfo);

        QuestItems.Clear();
        QuestInfo.SetActive(false);
	}

	void OkButtonClick()
	{
	    if (SelectedQuest.QuestInfo == null || SelectedQuest.IsDeleted())
	    {
	        return;
	    }

        var carGo = DeliveryStation.Instance.car.gameObject;

        // The quest starts only through the callback handed to Payment.Pay along with the quest's
        // needed items and the car object.
        Payment.Pay(SelectedQuest.QuestInfo.NeededItemQuest(), () => StartQuest(), null, carGo, "Quest");
    }

    void StartQuest()
	{
        // The active quest is set first because the loop compares each station slot to it by
        // reference and puts a newly generated quest in the matching slot.
        Player.Current.Quests.ActiveCarQuest = SelectedQuest.QuestInfo;
		for (var i = 0; i < DeliveryStation.Instance.CarQuests.Count; i++)
		{
			if (DeliveryStation.Instance.CarQuests[i] == Player.Current.Quests.ActiveCarQuest)
                DeliveryStation.Instance.CarQuests[i] = Player.Current.Quests.GenerateCarQuestInfo();
		}

		DeliveryStation.Instance.StartQuest();
		Close();
	}

    public Action<CarQuestInfo> OnQuestFinished;

    #region Animation

    IEnumerator UpdateAnimation()
    {
        while (true)
        {
            // Integer Random.Range excludes the upper bound, so this picks desk1, desk2 or desk3;
            // each is held 2.5 s, then idle for 2 s.
            var idx = UnityEngine.Random.Range(1, 4);
            deliveryGuy.CrossFade("desk" + idx, 0);
            yield return new WaitForSeconds(2.5f);
            deliveryGuy.CrossFade("idle", 0);
            yield return new WaitForSeconds(2f);
        }
    }

    #endregion
}
