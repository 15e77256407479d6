/*
 * Generic progress window for an entity's job queue that shows a title from the entity's name, a
 * countdown, a progress bar and a per-job speed-up price. It subscribes to the queue's begin,
 * update and finish events, and the price is refreshed on every tick. A speed-up calls the queue's
 * own SpeedUp. When that succeeds, the entity returned by GetNextByCategory is selected. When it
 * fails, the gem window opens.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using UnityEngine;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Behaviours;
using Mimenia.SDK.Tools;
using UnityEngine.UI;

public class UIProgressInterface : WindowBase
{
	[SerializeField]
	private Button speedUpButton;

	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text timeText;

	[SerializeField]
	private Text priceText;

	[SerializeField]
	private ExpSlider slider;

	private ComponentJobQueueData jobData = null;

	private int max = 60;
	
	public void SetMax(int _max)
	{
		max = _max;
	}
	
	public void SetProgress(int _seconds)
	{
		timeText.text = _seconds.SecToTime();
		// With max 120 and 30 seconds left, the bar reads (120 - 30) / 120 = 0.75.
		slider.value = (max - _seconds) / (float)max;

		if(jobData != null)
		{
			// The price follows the current job on each progress update.
			priceText.text = jobData.GetCurrentJob().SpeedUpPrice().ToString();
		}
	}

	public void Subscribe(ComponentJobQueueData _jobData)
	{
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
		if(!CanSpeedUp())
			UIBank.ShowGem("SpeedUp " + (jobData == null ? string.Empty : jobData.NameShort()));
	}

	public bool CanSpeedUp()
	{
		 // With no queue, entity or job there is nothing to pay for, so this reports success and
		 // no gem window appears.
		 if(jobData == null || jobData.Entity == null || !jobData.GotJob())
				return true;

		EntityBase entity = jobData.Entity;
        // The next entity is looked up before SpeedUp, while the current job and its ID are still
        // available.
        EntityBase nextEntity = _ComponentJobQueueDataHelper.GetNextByCategory(entity, true, jobData.GetCurrentJob().ID);

		// try to speed up
		if(!jobData.SpeedUp())
			return false;

        if (nextEntity != null)
        {
            // After a successful speed-up, selection moves on to the next entity, if one was
            // found.
            nextEntity.GetData<ComponentMapObjectData>().OnObjectSelect();
        }

		return true;
	}

	public override bool Open(EntityBase _entity)
	{
		if (_entity == null)
			return false;

		var jobData = _entity.GetData<Mimenia.SDK.Entities.ComponentJobQueueData>();

		if(jobData == null)
		{
			Debug.Log("Trying to init UIProgressInterface with null data");
			return false;
		}

		Subscribe(jobData);
		// The title comes from the entity data's name passed through CapitalLocalize.
		titleText.text = _entity.EntityData.name.CapitalLocalize();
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
