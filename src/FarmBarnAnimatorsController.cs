/*
 * Drives a farm's group of FarmBarnAnimator children from the entity's job queue events. When the
 * entity becomes visible, Init gives each animator this controller as Owner and subscribes to the
 * queue's drop, begin, update and finish events, then replays the current job or drop state.
 * Animal farms play grow and harvest animations one animator at a time. Other farms wait while the
 * left mouse button is held, then spread the animation outward in distance rings from the last
 * animator. Most handlers call StopAllCoroutines first, so a new phase cancels any sequence still
 * running.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK;
using Mimenia.SDK.Tools;
using UnityEngine;

public class FarmBarnAnimatorsController : MonoBehaviour
{
    /// <summary>
    /// Found in Awake and used by Farm; it stays null if no EntityView exists on this object or a
    /// parent, and then nothing else is wired up.
    /// </summary>
    [System.NonSerialized]
    [HideInInspector]
    public EntityView View;
    /// <summary>
    /// Assigned in Init only; OnProduceBegin and the event handlers rely on it having been set
    /// there.
    /// </summary>
    [System.NonSerialized]
    [HideInInspector]
    public ComponentJobQueueData JobData;

    [SerializeField]
    public FarmBarnAnimator[] animators;

    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    public float speed = 1f;

    /// <summary>
    /// Static, so it is shared by every controller instance. The animal sequence in
    /// StartAnimation(state) sets it while it runs and clears it when it ends.
    /// </summary>
    public static bool inProcess = false;

    /// <summary>
    /// Null when there is no view or the view's entity is not an EntityFarm. Every event handler
    /// checks this first.
    /// </summary>
    public EntityFarm Farm
    {
        get
        {
            if (View != null)
            {
                return View.Entity as EntityFarm;
            }

            return null;
        }
    }

    /// <summary>
    /// Subscribes only to the visibility event; the real setup waits for Init when the entity is
    /// created.
    /// </summary>
    void Awake()
    {
        View = GetComponentInParent<EntityView>() ?? GetComponent<EntityView>();

        if (View == null || View.Entity == null)
        {
            return;
        }

        View.Entity.OnThisEntityVisibility += OnEntityVisibility;
    }

    void OnEntityVisibility(EntityView entityView, bool create)
    {
        if (create)
        {
            Init();
        }
    }

    void Init()
    {
        if (Farm == null)
        {
            return;
        }
        // Owner must be set before any animation starts, because animators call back into
        // StartGrowAnim through it.
        foreach (var a in animators)
            a.Owner = this;

        JobData = View.Entity.GetData<ComponentJobQueueData>();
        if (JobData == null)
        {
            Debug.LogError("Entity does not have ComponentJobQueueData");
            return;
        }


        JobData.OnDropClaimed += OnDropUpdate;

        // Only non-animal farms get live grow-stage updates; animal farms get a single staggered
        // grow sequence when production begins.
        if (!Farm.IsAnimal)
        {
            JobData.OnProduceUpdate += OnProduceUpdate;
        }

        JobData.OnProduceFinish += OnProduceFinish;
        JobData.OnProduceBegin += OnProduceBegin;

        // Animals are scattered over the yard, with each new position checked against the others
        // (see GetYardPosition).
        if (Farm.IsAnimal)
        {
            foreach (var animator in animators)
            {
                animator.transform.localPosition = GetYardPosition(animator);
            }
        }

        // Restores the visual state for a job that is already running or a drop that is already
        // waiting when the entity appears. The direct OnProduceUpdate call runs for animal farms
        // too, even though they are not subscribed to that event.
        if (JobData.GetCurrentJob() != null)
        {
            InProcessAll(FarmBarmAnimState.grow);
            OnProduceUpdate(JobData, JobData.GetCurrentJob());
        }
        else
        {
            if (JobData.GotDrop())
            {
                InProcessAll(FarmBarmAnimState.ready);
                OnProduceFinish(JobData, JobData.GetCurrentJob());
            }
        }
    }

    /// <summary>
    /// Cancels any running sequence. Animators already in nextState keep their inProcess flag, and
    /// every other animator gets _inProcess.
    /// </summary>
    void InProcessAll(FarmBarmAnimState nextState, bool _inProcess = true)
    {
        StopAllCoroutines();
        foreach (var a in animators)
        {
            if (a.currentState != nextState)
            {
                a.inProcess = _inProcess;
            }
        }
    }

    void ClearAll()
    {
        StopAllCoroutines();

        foreach (var a in animators)
        {
            a.StopAnimation();
        }
    }



    /// <summary>
    /// When distance is above 1, this tests a ring of width 1 rather than a disc. For distance 1.5,
    /// inner is 0.5, so only 0.5 &lt; d &lt;= 1.5 passes. For distance 1 or 0.5, inner is not
    /// positive, so any d &lt;= distance passes.
    /// </summary>
    bool CheckPos(Vector3 a, Vector3 b, float distance = 1.5f)
    {
        var innerDistance = distance - 1;
        if (innerDistance > 0)
        {
            var dist = Vector3.Distance(a, b);
            return dist <= distance && dist > innerDistance;
        }

        return Vector3.Distance(a, b) <= distance;
    }

    public void StartGrowAnim(FarmBarmAnimState state, FarmBarnAnimator currentAnim)
    {
        StartCoroutine(StartAnimation(state, currentAnim));
    }

    /// <summary>
    /// Ripple effect: the chosen animator starts first. After 0.4 s, each ring from Neighbors
    /// starts, with a 0.4 s pause after every ring, including empty ones.
    /// </summary>
    IEnumerator StartAnimation(FarmBarmAnimState state, FarmBarnAnimator currentAnim)
    {
        if (currentAnim != null)
        {
            var subState = 1;
            currentAnim.inProcess = true;
            currentAnim.TryStartAnimation(state, subState);
            yield return new WaitForSeconds(0.4f);
            foreach (var anims in Neighbors(currentAnim))
            {
                foreach (var anim in anims)
                {
                    if (anim == currentAnim) continue;
                    anim.inProcess = true;
                    anim.TryStartAnimation(state, subState);
                }
                yield return new WaitForSeconds(0.4f);
            }
        }
    }

    /// <summary>
    /// Builds bands of width 1 around currentAnim by calling CheckPos with radius 1, 2, 3 and so
    /// on. The largest radius comes from the farther of the first and last animators plus 2.5. For
    /// example, a farthest distance of 3 gives radii 1 through 5 (5 &lt;= 5.5), so 5 rings. Band 1
    /// covers 0 &lt; d &lt;= 1, and band n covers n-1 &lt; d &lt;= n. It needs at least one
    /// animator.
    /// </summary>
    public List<List<FarmBarnAnimator>> Neighbors(FarmBarnAnimator currentAnim)
    {
        var rings = new List<List<FarmBarnAnimator>>();

        var distance1 = Vector3.Distance(currentAnim.myPosition, animators[0].myPosition);
        var distance2 = Vector3.Distance(currentAnim.myPosition, animators[animators.Length - 1].myPosition);
        float radius = 1;
        var distance = distance1 > distance2
            ? distance1
            : distance2;

        while (radius <= distance + 2.5f)
        {
            var ring = new List<FarmBarnAnimator>();
            foreach (var a in animators)
            {

                if (a == currentAnim)
                {
                    continue;
                }

                if (CheckPos(currentAnim.myPosition, a.myPosition, radius))
                {
                    ring.Add(a);
                }
            }
            radius++;
            rings.Add(ring);
        }

        return rings;
    }

    /// <summary>
    /// Plays animators in array order. It waits 0.5 s after each one that actually started, and one
    /// frame after each that refused.
    /// </summary>
    IEnumerator StartAnimation(FarmBarmAnimState state)
    {
        foreach (var animator in animators)
        {
            inProcess = true;
            if (!animator.TryStartAnimation(state, 1))
            {
                yield return null;
                continue;
            }

            yield return new WaitForSeconds(0.5f);
        }
        inProcess = false;
    }

    void OnDropUpdate(ComponentJobQueueData arg1, EntityDrop arg2)
    {
        if (Farm == null)
        {
            return;
        }
        // false clears the busy flag on animators not already in harvest, so they can react to the
        // new state.
        InProcessAll(FarmBarmAnimState.harvest, false);

        if (Farm.IsAnimal)
        {
            StopAllCoroutines();
            StartCoroutine(StartAnimation(FarmBarmAnimState.harvest));
        }

        if (!Farm.IsAnimal)
        {
            CheckStartAnim(FarmBarmAnimState.harvest);
        }
    }

    void OnProduceFinish(ComponentJobQueueData arg1, EntityJob arg2)
    {
        if (Farm == null)
        {
            return;
        }
        // Ready overrides any grow or harvest sequence still in progress, and StartAnimation is
        // used rather than TryStartAnimation for each animator.
        StopAllCoroutines();

        foreach (var anim in animators)
        {
            anim.StartAnimation(FarmBarmAnimState.ready, 1);
        }
    }

    void OnProduceUpdate(ComponentJobQueueData jobData, EntityJob arg2)
    {
        if (Farm == null)
        {
            return;
        }
        // Converts the remaining time of the current job into a stage from 1 to 3, using the first
        // recipe's duration. With Time 30: 29 s left gives (int)2.9 = 2, so stage 1; 19 s gives 1,
        // so stage 2; 0 s gives 0, so stage 3. It needs a current job and a non-empty RecipeList.
        var growStage = 3 - (int)(3f * (jobData.GetCurrentJob().endingTime - Clocks.time - 1) / jobData.Settings.RecipeList[0].Time);

        foreach (var anim in animators)
        {
            anim.TryStartAnimation(growStage);
        }
    }

    void CheckStartAnim(FarmBarmAnimState state = FarmBarmAnimState.grow)
    {
        StopCoroutine(CheckAnimation(state));
        StartCoroutine(CheckAnimation(state));
    }

    /// <summary>
    /// Runs every frame while the left mouse button is held. Each animator within 0.5 nav units of
    /// the pointer gets MouseEnter, which is passed true only for the grow state. On release, it
    /// starts the ring animation from the last animator in the array.
    /// </summary>
    IEnumerator CheckAnimation(FarmBarmAnimState state)
    {
        while (Input.GetMouseButton(0))
        {
            var currentPos = GameCamera.instance.ScreenPointToNavCoord(Input.mousePosition);
            foreach (var animator in animators)
            {
                if (CheckPos(animator.myPosition, currentPos, 0.5f))
                {
                    animator.MouseEnter(state == FarmBarmAnimState.grow);
                }
            }
            yield return null;
        }

        int start = animators.Length - 1;
        StartGrowAnim(state, animators[start]);
        StopCoroutine(CheckAnimation(state));
    }



    void OnProduceBegin(ComponentJobQueueData arg1, EntityJob arg2)
    {
        if (Farm == null && JobData.GetCurrentJob() != null)
        {
            return;
        }
        // Clears busy flags and stops every animator before the new grow cycle, so leftover ready
        // or harvest animations do not continue.
        InProcessAll(FarmBarmAnimState.grow, false);

        ClearAll();

        if (Farm.IsAnimal)
        {
            StopAllCoroutines();
            StartCoroutine(StartAnimation(FarmBarmAnimState.grow));
        }

        if (!Farm.IsAnimal)
        {
            CheckStartAnim(FarmBarmAnimState.grow);
        }
    }

    /// <summary>
    /// Refills the animators array from child components and sets each Owner.
    /// </summary>
    public void FindIcons()
    {
        animators = GetComponentsInChildren<FarmBarnAnimator>();
        foreach (var a in animators)
            a.Owner = this;
    }

    /// <summary>
    /// Tries up to 5 random points from the farm path. A point is rejected if it falls within
    /// squared distance 0.8 (about 0.89 units) of any other animator's local position, and _except
    /// is skipped so an animator does not block itself. If all 5 tries fail, it returns the last
    /// candidate. With no path, it falls back to Farm.YardSize.RandomXZ(-0.4f, 0.4f).
    /// </summary>
    public Vector3 GetYardPosition(FarmBarnAnimator _except = null)
    {
        var path = Farm.GetPath();
        if ( path == null )
        {
            return Farm.YardSize.RandomXZ(-0.4f,0.4f);
        }
        var attempts = 0;
        var newPos = Vector3.zero;
        while (attempts++ < 5)
        {
            var posBound = path.GetRandom().Point;
            newPos = posBound.GetRandomPoint(useScale: true,localScale: View.gameObject.transform);
            var tooClose = false;
            foreach ( var a in animators )
            {
                if ( _except == a )
                    continue; 
                if ((a.transform.localPosition - newPos).sqrMagnitude < 0.8f )
                {
                    tooClose = true;
                    break;
                }
            }
            if (!tooClose)
            {
                break;
            }
        }
        return newPos;
    }
}
