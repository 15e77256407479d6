/*
 * Shows the remaining time of a job queue's current job on a row of Text digits. Set subscribes to
 * one queue at a time (begin, update and finish) and shows its current job at once. Finish shows
 * zero, and Unsubscribe detaches and hides the timer.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

public class FestivalTimer : MonoBehaviour
{
    [SerializeField]
    private Text[] digit;

    private ComponentJobQueueData _jobData;

    public void Set(ComponentJobQueueData jobData)
    {
        Subscribe( jobData );
    }

    /// <summary>
    /// Unsubscribes first, so a second Set does not leave handlers attached to the old queue. A
    /// null queue leaves the timer hidden.
    /// </summary>
    private void Subscribe( ComponentJobQueueData jobData )
    {
        Unsubscribe();
        _jobData = jobData;
        if (_jobData == null)
        {
            return;
        }
        gameObject.SetActive(true);
        _jobData.OnProduceUpdate += JobUpdate;
        _jobData.OnProduceBegin += JobBegin;
        _jobData.OnProduceFinish += JobFinish;
        JobBegin(_jobData, _jobData.GetCurrentJob());
    }

    public void Unsubscribe()
    {
        if (_jobData == null)
        {
            return;
        }
        _jobData.OnProduceUpdate -= JobUpdate;
        _jobData.OnProduceBegin -= JobBegin;
        _jobData.OnProduceFinish -= JobFinish;
        _jobData = null;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Begin can come with no job when there is no current job at subscribe time, and then the
    /// display is left unchanged.
    /// </summary>
    private void JobBegin(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        if (_entityJob == null)
        {
            return;
        }
        JobUpdate(_componentJobQueueData, _entityJob);
    }

    private void JobUpdate(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        SetProgress(_entityJob.Timer);
    }

    private void JobFinish(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        SetProgress(0);
    }

    /// <summary>
    /// Clocks.SecToArray splits the seconds into values written to the Text fields one to one. It
    /// must not return more values than there are digit entries.
    /// </summary>
    private void SetProgress(int time)
    {
        var values = Clocks.SecToArray(time);
        for (int i = 0; i < values.Length; i++)
        {
            digit[i].text = values[i].ToString();
        }
    }
}
