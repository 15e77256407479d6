/*
 * Shows one train carriage that either asks for a quest task's item or holds a reward, and plays
 * the matching animator state. While it asks for an item, an owned/needed counter stays current
 * through inventory updates. A tap pays for the needed item, which marks the task done and closes
 * the carriage, or plays the open animation for a reward; Open then hands the rewards to the quest
 * manager.
 */
using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

public class Carriage : MonoBehaviour
{
	#region Constants

	private const string CloseAnimName = "Vagon_closed_all";
	private const string OpenAnimName = "Vagon_open_all";
	private const string GoAnimName = "Vagon_on";
	private const string GoAnimName2 = "Vagon_on2";
	private const string StopAnimName = "Vagon_open_baze";
	private const string GotovAnimName = "vagon_gotov";

	#endregion

	#region Variables

	public int Index;
	public Animator MyAnimatror;
	public GameObject ImageGold;
	public Collider MyCollider;
	public Text Text;
	public Image Icon;

	private OtherQuestTask _myTask;
	private Item[] _myRewards;

	#endregion

	#region Public methods

	public void Go(bool isGoing)
	{
		if(!isGoing) return;
		Clear();
		// Carriages alternate their going animation by index parity: indexes 0 and 2 use
		// GoAnimName, indexes 1 and 3 use GoAnimName2.
		MyAnimatror.CrossFade(Index % 2 == 0 ? GoAnimName : GoAnimName2, 0);
	}

	public void Close()
	{
		MyAnimatror.CrossFade(CloseAnimName, 0);
		Clear();
	}

	public void Open()
	{
		ImageGold.SetActive(false);
		MyAnimatror.CrossFade(OpenAnimName, 0);
		Player.Current.Quests.TakeTrainReward(_myRewards);
		Clear();

		// When CheckTrainReward returns true, Train deals tasks or rewards to all carriages again.
		if (Player.Current.Quests.CheckTrainReward())
		{
			Train.instance.InitCarriages();
		}
	}

	public void Stop(bool haveRewards = false)
	{
		MyAnimatror.CrossFade(haveRewards ? GotovAnimName : StopAnimName, 0);
		ImageGold.SetActive(haveRewards);
	}

	public void NeedItem(OtherQuestTask task)
	{
		Stop(false);
		if(task == null) return;
		// A finished task leaves the carriage closed, and no inventory subscription is made.
		if (task.State == OtherQuestState.done)
		{
			Close();
			return;
		}
		_myTask = task;
		InitTask();
		Player.Current.Items.ItemsUpdatedEvent += ItemUpdate;
	}

	private void InitTask()
	{
		var item = _myTask.Item;
		var myNeedCount = (int) item.Count;
		var myCount = Player.Current.Items.ItemCount(item.id);
		Icon.transform.parent.gameObject.SetActive(true);
		Icon.sprite = item.Data.icon;
		// Owning 3 of 5 needed shows "3/5" in the bad color; at 5 or more the color turns good.
		Text.text = myCount + "/" + myNeedCount;
		Text.color = myCount >= myNeedCount ? ItemPrefab.GoodColor : ItemPrefab.BadColor;
	}

	private void ItemUpdate(int pid, int pcount)
	{
		if (_myTask == null)
		{
			Player.Current.Items.ItemsUpdatedEvent -= ItemUpdate;
			return;
		}
		InitTask();
	}

	public void HaveReward(Item[] rewards)
	{
		Stop(true);
		_myRewards = rewards;
		Icon.transform.parent.gameObject.SetActive(false);
	}

	public void Clear()
	{
		_myRewards = null;
		_myTask = null;

		Player.Current.Items.ItemsUpdatedEvent -= ItemUpdate;
		Icon.transform.parent.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		Player.Current.Items.ItemsUpdatedEvent -= ItemUpdate;
	}

	public void OnTap()
	{
		if (!Player.Active.IsCurrent()) return;
		if (_myTask != null)
		{
			Payment.Pay(_myTask.Item, LoadItemClick, null, null, "Payment.Pay");
		}
		if (_myRewards != null)
		{
			TakeReward();
		}
	}

	private void TakeReward()
	{
		MyAnimatror.CrossFade(OpenAnimName, 0);
	}

	private void LoadItemClick()
	{
		// Removes the item by passing a negative count, e.g. -5 for five needed, before the task
		// is marked done.
		DropContainer.Instance.Use(_myTask.Item.id, -(int) _myTask.Item.Count, gameObject);
		_myTask.Quest.SetTaskDone(_myTask);
		Player.Current.Quests.CheckCarriegesTasks();
		Close();
	}

	#endregion
}
