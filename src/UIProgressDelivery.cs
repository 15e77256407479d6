/*
 * Shows a countdown and progress bar for the current job in an entity's job queue, and sells an
 * instant finish for a gem price from the player's quest data. Open subscribes to the queue's
 * begin, update and finish events, and OnClose unsubscribes and clears the speed-up listener. Each
 * new job resets the bar's maximum to that job's length. A finished job zeroes the display and
 * closes the window.
 */
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tools;
using UnityEngine;

public class UIProgressDelivery : WindowBase
{
	[SerializeField]
	private Button speedUpButton;

	[SerializeField]
	private Text timeText;

	[SerializeField]
	private Text priceText;

	[SerializeField]
	private ExpSlider slider;

	private ComponentJobQueueData jobData = null;

	/// <summary>
	/// This is the bar length in seconds until JobBegin replaces it with the job's Length.
	/// </summary>
	private int max = 60;
	
	public void SetMax(int _max)
	{
		max = _max;
	}
	
	public void SetProgress(int _seconds)
	{
		timeText.text = _seconds.SecToTime();
		// The slider shows the elapsed fraction; with max 60 and 15 seconds left, (60 - 15) / 60
		// gives 0.75.
		slider.value = (max - _seconds) / (float)max;
	}

	public void Subscribe(ComponentJobQueueData _jobData)
	{
		// Handlers on any previous queue are dropped first, so one window is never driven by two
		// queues.
		Unsubscribe();

		jobData = _jobData;
		
		if(jobData == null)
		{
			Debug.Log("Subscribe null jobData");
			this.Close();
			return;
		}
		
		jobData.OnProduceUpdate += JobUpdate;
		jobData.OnProduceBegin += JobBegin;
		jobData.OnProduceFinish += JobFinish;
		
		// The current job is drawn immediately instead of waiting for the next queue event.
		JobBegin(jobData, jobData.GetCurrentJob());
	}

	public void Unsubscribe()
	{
		if(jobData == null)
			return;

		jobData.OnProduceUpdate -= JobUpdate;
		jobData.OnProduceBegin -= JobBegin;
		jobData.OnProduceFinish -= JobFinish;
		
		jobData = null;
	}
	
	private void JobFinish(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
	{
		SetProgress(0);
		Close();
	}
	
	private void JobBegin(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
	{
		// An idle queue passes no job, and the display is left as it is.
		if(_entityJob == null)
			return;
		
		SetMax(_entityJob.Length);
		JobUpdate(_componentJobQueueData, _entityJob);
	}
	
	private void JobUpdate(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
	{
		SetProgress(_entityJob.Timer);
	}

	private void SpeedUp()
	{
		if (CanSpeedUp())
		{
			jobData.DoCurrentJob();
            DeliveryStation.Instance.SpeedUp();
		}
		else
		{
			UIBank.ShowGem("SpeedUp " + (jobData == null ? string.Empty : jobData.NameShort()));
		}
	}

	private bool CanSpeedUp()
	{
		int diff = Player.Current.Quests.DeliverySpeedUpPrice;

		// The speed-up goes through only if the gems can be removed; otherwise SpeedUp opens the
		// bank's gem window.
		if (Player.Current.Items.RemoveItem(Player.Current.Items.Gems, diff, gameObject, "SpeedUp"))
		{
			return true;
		}

		return false;
	}

	public override bool Open(EntityBase _entity)
	{
		if(_entity == null)
			return false;

		ComponentJobQueueData jobData = _entity.GetData<ComponentJobQueueData>();

		if(jobData == null)
		{
			Debug.Log("Trying to init UIProgressInterface with null data");
			return false;
		}

		Subscribe(jobData);
		priceText.text = Player.Current.Quests.DeliverySpeedUpPrice.ToString();
		return base.Open(_entity);
	}

	public override void OnClose()
	{
		speedUpButton.onClick.RemoveAllListeners ();
		Unsubscribe();
	}

	public override void OnOpen()
	{
		speedUpButton.onClick.AddListener(SpeedUp);
	}
}
