/*
 * Shows a festival building as broken, repaired-idle or running, based on the quest state and the
 * entity's job queue. Becoming visible or receiving the quest repair event runs Init, which wires
 * the job queue and picks the matching visuals. Job begin and finish events start and end the
 * festival quest, switch the On/Off animator states, and drive the timer. The job queue reference
 * and the swipe counter are static, so all instances share them, and the fireworks window opens on
 * festival start and after every 10 swipes.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using static Mimenia.SDK.Player;
using UnityEngine;

public class Festival : MonoBehaviour
{
    [SerializeField]
    private GameObject repair;
    [SerializeField]
    private GameObject inWork;
    [SerializeField]
    private GameObject broken;
    [SerializeField]
    private Animator myAnimator;
    [SerializeField]
    private FestivalTimer festivalTimer ;
    private EntityBase _festivalEntityBase;

    /// <summary>
    /// Static; counts swipes toward the next fireworks window and is reset when a festival starts.
    /// </summary>
    private static int swipeCount = 0;

    private static ComponentJobQueueData festivalEntity = null;
    /// <summary>
    /// The setter moves the begin and finish handlers from the previous queue to the new one, so
    /// only one queue drives this component.
    /// </summary>
    public ComponentJobQueueData FestivalEntity
    {
        get
        {
            return festivalEntity;
        }
        set
        {
            if (festivalEntity != null)
            {
                festivalEntity.OnProduceBegin -= Festival_OnProduceBegin;
                festivalEntity.OnProduceFinish -= OnProduceFinish;
            }
            festivalEntity = value;
            if (festivalEntity != null)
            {
                festivalEntity.OnProduceBegin += Festival_OnProduceBegin;
                festivalEntity.OnProduceFinish += OnProduceFinish;
            }
        }
    }

    private void OnProduceFinish(ComponentJobQueueData componentJobQueueData = null, EntityJob entityJob = null)
    {
        inWork.gameObject.SetActive(false);
        Current.Quests.EndFestival();
        myAnimator.CrossFade("Off", 0.0f);
    }

    private void Festival_OnProduceBegin(ComponentJobQueueData arg1 = null, EntityJob arg2 = null)
    {
        Current.Quests.StartFestival();
        StartFestAnimation();
    }

    void StartFestAnimation()
    {
        inWork.gameObject.SetActive(true);
        myAnimator.CrossFadeInFixedTime("On", 0.0f);
        // The timer subscribes itself to the same queue and shows the remaining time at once.
        festivalTimer.Set( FestivalEntity );
        swipeCount = 0 ;
        Mimenia.SDK.GUI.GUIManager.Instance.GetWindow<FestivalFireworks>().Open();
    }

    /// <summary>
    /// Static entry point. It ignores swipes only when a queue is known and has no running job;
    /// with no queue yet, it still counts. The 10th counted swipe opens fireworks and resets the
    /// count to 0.
    /// </summary>
    public static void UpdateSwipe()
    {
        if(festivalEntity != null && festivalEntity.GetCurrentJob() == null)
        {
            return;
        }
        swipeCount += 1;
        if(swipeCount >= 10)
        {
            Mimenia.SDK.GUI.GUIManager.Instance.GetWindow<FestivalFireworks>().Open();
            swipeCount = 0;
        }
    }

    private void Init()
    {
        if (!_festivalEntityBase)
        {
            Debug.LogError("Trying to init Festival while it's not assigned yet.");
            return;
        }
        FestivalEntity = _festivalEntityBase.GetData<ComponentJobQueueData>();
        bool repaired = Current.Quests.FestivalIsRepaired;
        repair.gameObject.SetActive( repaired);
        broken.gameObject.SetActive( !repaired );
        if (!repaired)
        {
            return;
        }
        // A job that is still running (for example, one restored when the entity appears) resumes
        // the festival visuals. Otherwise the quest's festival state is loaded and the animator is
        // forced to Off.
        bool inProcess = ( null != FestivalEntity.GetCurrentJob() );
        if (!inProcess)
        {
            Current.Quests.LoadFest();
            myAnimator.CrossFade("Off", 0.0f);
            inWork.gameObject.SetActive( false);
        }
        else
        {
            StartFestAnimation();
        }
    }

    private void CBQuestManager_OnFestivalRepaired()
    {
        Init();
        Mimenia.SDK.GUI.GUIManager.Instance.GetWindow<FestivalFireworks>().Open();
    }

    private void Entity_OnThisEntityVisibility(EntityView view, bool visible)
    {
        if (visible)
        {
            Init();
        }
    }

    /// <summary>
    /// The repair event is static, so OnDestroy must remove this handler. Without an EntityView,
    /// the object disables itself and the visibility hook is never added.
    /// </summary>
    private void Awake()
    {
        CBQuestManager.OnFestivalRepaired += CBQuestManager_OnFestivalRepaired;
        var entityView = transform.GetComponent<EntityView>();
        if (!entityView)
        {
            gameObject.SetActive(false);
            return;
        }
        _festivalEntityBase = entityView.Entity;
        _festivalEntityBase.OnThisEntityVisibility += Entity_OnThisEntityVisibility;
    }

    /// <summary>
    /// Unsubscribe also deactivates the timer's own GameObject.
    /// </summary>
    private void OnDisable()
    {
        festivalTimer.Unsubscribe();
    }

    private void OnDestroy()
    {
        CBQuestManager.OnFestivalRepaired -= CBQuestManager_OnFestivalRepaired;
        if (festivalEntity != null)
        {
            festivalEntity.OnProduceBegin -= Festival_OnProduceBegin;
            festivalEntity.OnProduceFinish -= OnProduceFinish;
        }
        if (_festivalEntityBase)
        {
            _festivalEntityBase.OnThisEntityVisibility -= Entity_OnThisEntityVisibility;
        }
    }
}
