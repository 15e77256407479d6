/*
 * Festival timer window that shows the remaining time, the bonus percentage and the time a paid
 * boost adds. Init subscribes to the job queue's update and finish events, and a finished job
 * closes the window. Paying the gem price ends the current job and queues a new one that lasts the
 * added time plus what was left. OnClose unsubscribes and deactivates the object.
 */
using UnityEngine.UI;
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;


public class UIProgressFestival : WindowBase
{
    #region Prefabs
    [SerializeField]
    private Button speedUpButton;

    [SerializeField]
    private Button closeButton;

    [SerializeField]
    private Text speedUpPriceText;

    [SerializeField]
    private Text bonusText;

    [SerializeField]
    private Text addedTimeText;

    [SerializeField]
    private Text timeText;
    #endregion

    #region MonoBehaviour
    /// <summary>
    /// Awake sets this to the most recently awakened instance.
    /// </summary>
    public static UIProgressFestival Instance;

    private ComponentJobQueueData jobData = null;

	protected override void Awake()
	{
        Instance = this;
		// The speed-up listener is added once in Awake rather than on each opening.
		speedUpButton.onClick.AddListener(SpeedUp);
	}
    #endregion

    public void Init(EntityBase entityBase)
    {
        Init(entityBase.GetData<ComponentJobQueueData>());
    }

    public void Init(ComponentJobQueueData _jobData)
    {
        if (_jobData == null)
        {
            UnityEngine.Debug.Log("Trying to init UIProgressInterface with null data");
            return;
        }

        // A multiplier of 1.5 displays as "+ 50%".
        bonusText.text = "+ " + (CBQuestManager.currentFestivalMultiplier - 1f) * 100f + "%";
        addedTimeText.text = "+ " + Player.Current.Quests.addedFestivalTime.SecToTime();
        speedUpPriceText.text = Player.Current.Quests.FestivalSpeedUp.ToString();

        jobData = _jobData;

        jobData.OnProduceFinish += JobFinish;
        jobData.OnProduceUpdate += OnUpdate;

        OnUpdate(jobData, jobData.GetCurrentJob());
    }

    public void SetProgress(int _seconds)
    {
        timeText.text = _seconds.SecToTime();
    }

    private void OnUpdate(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        // An update without a job leaves the time text unchanged.
        if (_entityJob != null)
        {
            SetProgress(_entityJob.Timer);
        }
    }

    private void JobFinish(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        Close();
    }

    private bool CanSpeedUp()
    {
        int diff = Player.Current.Quests.FestivalSpeedUp;

        if (Player.Current.Items.RemoveItem(Player.Current.Items.Gems, diff, gameObject, "SpeedUp"))
        {
            return true;
        }

        return false;
    }

	private void SpeedUp()
	{
        if (CanSpeedUp())
        {
            // The remaining time is read before DoCurrentJob ends the job; with 300 seconds left
            // and 600 added, the new job runs 900 seconds.
            int restTime = jobData.GetCurrentJob().Timer;

            jobData.DoCurrentJob();
            jobData.AddJob(Player.Current.Quests.addedFestivalTime + restTime);
        }
		else
		{
			UIBank.ShowGem("SpeedUp Festival");
		}
	}

    public override void OnClose()
	{
        if (jobData != null)
        {
            jobData.OnProduceFinish -= JobFinish;
            jobData.OnProduceUpdate -= OnUpdate;
        }

        // After unsubscribing, the whole window object is deactivated.
        gameObject.SetActive(false);
	}

	public override void OnOpen()
	{
		closeButton.onClick.AddListener(() => Close());
	}

    public override bool Open(EntityBase _entity)
	{
		// The window is opened first and filled from the entity only when opening succeeds.
		if (Open())
		{
			Init(_entity);
			return true;
		}

		return false;
	}
}
