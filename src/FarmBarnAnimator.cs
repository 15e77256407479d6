/*
 * Animates one crop or animal slot of a farm building. For crops, each state plays an animator
 * state named from the farm's AnimatorName. For animals, each state sets IsHungry and IsReady, and
 * growing starts a coroutine that walks the animal between points of the farm's path while keeping
 * it apart from the owner's other animators. currentState and inProcess record what is playing,
 * and MouseEnter starts grow or harvest and tells the owner about crops.
 */
using System.Collections;
using UnityEngine;

public class FarmBarnAnimator : MonoBehaviour
{
    public static event System.Action<FarmBarnAnimator> OnClick;
    /// <summary>
    /// Formatted with AnimatorName then sub state; for example, a name "x" with subState 2 gives
    /// "grow_x_2".
    /// </summary>
    public const string grow = "grow_{0}_{1}";
    public const string ready = "ready_";
    public const string harwest = "harvest_";
    public const string idle = "idle";
    public bool inProcess;

    private Animator anim;
    public FarmBarnAnimatorsController Owner;
    public FarmBarmAnimState currentState = FarmBarmAnimState.idle;

    [SerializeField]
    FarmBarnAppearance appearance;

    public Vector3 myPosition { get { return transform.position; } }

    /// <summary>
    /// Looked up once and cached: the object's own Animator first, otherwise one from its children.
    /// </summary>
    Animator animator
    {
        get
        {
            return anim ?? (anim = (GetComponent<Animator>() == null) ?
                                                    GetComponentInChildren<Animator>() :
                                                    GetComponent<Animator>());
        }
    }

    /// <summary>
    /// Plays only states present on layer 0; without a controller, nothing happens.
    /// </summary>
    public void SwitchToState(string _animName)
    {
        if (animator.runtimeAnimatorController == null)
            return;

        if (animator.HasState(0, Animator.StringToHash(_animName)))
        {
            animator.Play(_animName);
        }
        else
        {
            Debug.LogWarning("Animation with name " + _animName + " is not found");
        }
    }

    /// <summary>
    /// Parameter writes apply only to animators that have an owner.
    /// </summary>
    public void SetBool(string _name, bool _value)
    {
        if (Owner != null)
            animator.SetBool(_name, _value);
    }

    public void SetTrigger(string _trigger)
    {
        if (Owner != null)
            animator.SetTrigger(_trigger);
    }

    /// <summary>
    /// Returns false and restarts nothing when already in the requested state.
    /// </summary>
    public bool TryStartAnimation(FarmBarmAnimState state, int subState = 1)
    {
        if (currentState == state)
            return false;
        inProcess = true;
        StartAnimation(state, subState);
        return true;
    }

    /// <summary>
    /// Continues only a process already running, for example to switch the grow sub state; with
    /// inProcess false it does nothing.
    /// </summary>
    public void TryStartAnimation(int subState)
    {
        if (!inProcess)
            return;

        inProcess = true;
        StartAnimation(FarmBarmAnimState.grow, subState);
    }

    public void StartAnimation(FarmBarmAnimState state, int subState = 1)
    {
        
        // State and flag are recorded even when there is no Owner and nothing plays.
        currentState = state;
        inProcess = true;

        if (Owner != null)
        {
            if (!Owner.Farm.IsAnimal)
            {
                switch (state)
                {
                    case FarmBarmAnimState.grow:
                        SwitchToState(string.Format(grow, Owner.Farm.AnimatorName, subState));
                        break;
                    case FarmBarmAnimState.harvest:
                        SwitchToState(harwest + Owner.Farm.AnimatorName);
                        break;
                    case FarmBarmAnimState.ready:
                        SwitchToState(ready + Owner.Farm.AnimatorName);
                        break;
                }
            }
            else
            {
                switch (state)
                {
                    case FarmBarmAnimState.grow:
                        SetBool("IsHungry", false);
                        SetBool("IsReady", false);
                        MoveAround(Owner.Farm.GetPath());                            
                        break;
                    case FarmBarmAnimState.harvest:
                        SetBool("IsHungry", true);
                        SetBool("IsReady", false);
                        // The integer Random.Range excludes its upper bound, so this fires Idle1,
                        // Idle2 or Idle3.
                        SetTrigger("Idle" + Random.Range(1, 4));
                        StopWalking();
                        break;
                    case FarmBarmAnimState.ready:
                        SetBool("IsHungry", false);
                        SetBool("IsReady", true);
                        SetTrigger("Idle" + Random.Range(1, 4));
                        StopWalking();
                        break;
                }
            }
        }
        
    }

    /// <summary>
    /// Crops fall back to idle only when nothing is in process; animals are left unchanged.
    /// </summary>
    public void StopAnimation()
    {
        if (Owner != null)
        {
            if (!Owner.Farm.IsAnimal && !inProcess)
                    SwitchToState(idle);
        }
        
    }

    /// <summary>
    /// startJob picks grow, otherwise harvest; if that state is already current, only inProcess is
    /// set.
    /// </summary>
    public void MouseEnter(bool startJob = true)
    {
        if (Owner.Farm != null)
        {
            inProcess = true;
            FarmBarmAnimState state = startJob ? FarmBarmAnimState.grow : FarmBarmAnimState.harvest;
            if (currentState == state)
                return;

            StartAnimation(state);
            if (!Owner.Farm.IsAnimal)
                Owner.StartGrowAnim(currentState, this);
        }
    }
    
    public Transform Trans
    {
        get { return transform; }
    }

    public bool IsMoving { get; protected set; }

    public void StopWalking()
    {
        IsMoving = false;
        // Stopping all coroutines ends any WalkingRoutine in progress.
        StopAllCoroutines();
        MoveStop();
    }

    void MoveStop()
    {
       appearance.OnStop();
    }

    void MoveAround(UnitPath _pathData, BoxCollider _firstPoint = null)
    {
        StopWalking();
        StartCoroutine(WalkingRoutine(_firstPoint, _pathData));
    }

    float GetSpeed() 
    {
        return Owner.speed;
    }

    /// <summary>
    /// Fixed radius used for the spacing and collision checks in WalkingRoutine.
    /// </summary>
    float GetSize()
    {
        return 0.5f;
    }

    void MoveStart(Vector3 targetPosition, Vector3 startPosition)
    {
        appearance.OnMove(targetPosition, startPosition, 1f);
    }

    void MoveStep(Transform _trans, Vector3 _destination, float _speed)
    {
        // Moves at most speed × frame time without overshooting, so the walk loop's exact equality
        // check is eventually met.
        _trans.localPosition = Vector3.MoveTowards(_trans.localPosition, _destination, Time.deltaTime * _speed);
    }

    /// <summary>
    /// Loops forever: pick a free point in the current path node, walk to it, wait, then move on to
    /// the next node.
    /// </summary>
    IEnumerator WalkingRoutine(BoxCollider currentPoint, UnitPath _pathData)
    {
        Transform trans = transform;

        BoxCollider previousPoint = null;

        if (currentPoint == null)
        {
            currentPoint = _pathData.GetRandom().Point;
        }

        float speed = GetSpeed();
        float size = GetSize();

        FarmBarnAnimator[] units = Owner.animators;

        while (true)
        {
            int fails = 0;
            bool failed = false;
            Vector3 destination;

            // Choose Destination
            while (true)
            {
                // Up to six candidates are tried for a point at least size + 0.75 = 1.25 from
                // every other unit; after that, the last candidate is used anyway.
                destination = currentPoint.GetRandomPoint(true, true, trans.parent);
                bool fail = false;
                foreach (FarmBarnAnimator unit in units)
                {
                    if (unit == this)
                        continue;
                    Vector3 dst = destination - (unit).gameObject.transform.localPosition;
                    if (dst.magnitude < size + 0.75f)
                    {
                        fail = true;
                        break;
                    }
                }
                if (!fail || fails >= 5)
                    break;
                fails++;
            }

            float failTimeout = 0f;
            float distPrev = float.MaxValue;

            // Go to Destination
            IsMoving = true;
            MoveStart(destination, transform.localPosition);
            while (trans.localPosition != destination && IsMoving)
            {
                MoveStep(trans, destination, speed);

                // Collision check
                float dstFloat = float.MaxValue;
                bool isCollided = false;
                // Any unit closer than 0.5 pushes this one away in proportion to the overlap; for
                // example, at 0.3 apart the push is dst × 0.2 × frame time × 3.
                foreach (FarmBarnAnimator unit in units)
                {
                    if (unit == this)
                        continue;
                    Vector3 dst = trans.localPosition - unit.gameObject.transform.localPosition;
                    // After the loop, dstFloat holds the distance to the last other unit in the
                    // array, and the stuck check compares it between frames.
                    dstFloat = dst.magnitude;
                    if (dstFloat < size)
                    {
                        isCollided = true;
                        trans.localPosition += dst * Mathf.Max(0f, size - dstFloat) * Time.deltaTime * 3f;
                    }
                }

                //Check Transforming
                if (isCollided && (distPrev >= dstFloat))
                {
                    failTimeout += Time.deltaTime;
                }
                distPrev = dstFloat;
                if (failTimeout >= 1f)
                {
                    failed = true;
                    break;
                }

                yield return null;
            }

            IsMoving = false;
            MoveStop();

            // A failed leg restarts from the path point nearest the current position, and the
            // following wait is cut to 5% of the node's WaitMin–WaitMax range.
            if (failed)
            {
                previousPoint = currentPoint;
                currentPoint = _pathData.GetNearest(trans.position);
            }

            //Choose next way
            UnitPath.NodeData node = _pathData.GetNext(currentPoint, previousPoint);


            //Waiting
            yield return new WaitForSeconds(Random.Range(node.WaitMin, node.WaitMax) * (failed ? 0.05f : 1f));

            previousPoint = currentPoint;
            currentPoint = node.Point;
        }
    }
}
