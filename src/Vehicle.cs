/*
 * Moves a vehicle along a path of Transform nodes with iTween, first turning it in place to face
 * the second node. Send and Summon start trips, Set restarts the StartPathRoutine coroutine, and
 * iTween calls PathDone when the move ends. PathBegin and PathDone switch the available flag and
 * the collider, so Send works only while available and Summon only while away. A tilt coroutine
 * rolls tiltPivot from yaw changes, and an optional tweener wiggles wigglePivot.
 */
using UnityEngine;

public class Vehicle : MonoBehaviour {
    public event EventHandler onReturn;
    public delegate void EventHandler ();

    [SerializeField]
    protected BezierPath path;

    protected Collider collider;
    /// <summary>
    /// Callback of the latest Send or Summon; it is added to onReturn and removed again once
    /// OnReturn fires, or when a later Send or Summon replaces it.
    /// </summary>
    protected EventHandler onReturnOnce;

    [SerializeField]
    protected float speed = 5f;

    public string locale_key = "vehicle";

    [SerializeField]
    protected Transform tiltPivot;

    [SerializeField]
    [Header ("Tilt")]
    protected float tiltPower = 15f;

    /// <summary>
    /// Current roll in degrees, raised by yaw changes and decayed toward zero each frame.
    /// </summary>
    float mAngle;

    /// <summary>
    /// False while TiltRoutine runs; ToggleTilt checks it so the routine is not started or stopped
    /// twice.
    /// </summary>
    protected bool tiltRoutineDone = true;

    [SerializeField]
    [Header ("Wiggle")]
    protected AnimationCurve wigglePositionCurve;

    [SerializeField]
    protected AnimationCurve wiggleRotationCurve;

    [SerializeField]
    protected float wigglePower = 0.15f;

    [SerializeField]
    protected Transform wigglePivot;

    protected FloatLinearTweener wiggleTweener;

    protected Vector3 originalWigglePosition;

    public bool available { get; protected set; }

    public virtual bool unlocked { get { return true; } }

    public virtual void OnReturn () {
        if (onReturn != null) {
            onReturn ();
            onReturn -= onReturnOnce;
        }
    }

    protected virtual void Awake () {
        collider = GetComponent<Collider>();

        if (path != null) {
            transform.position = path[0];
        } else {
            Debug.LogError("Path is null");
        }

        originalWigglePosition = wigglePivot.transform.localPosition;
    }

    protected virtual void Start () {
        Set (path.nodes);
    }

    protected virtual void OnDisable () {
        tiltRoutineDone = true;
    }

    public void Send (EventHandler onReturn = null) {
        if (!available || !unlocked) return;

        this.onReturn -= onReturnOnce;
        onReturnOnce = onReturn;

        if (onReturnOnce != null) this.onReturn += onReturnOnce;

        Set (path.reverseNodes);
    }

    public void Summon (EventHandler onReturn = null, int skipPoints = 0) {
        if (available || !unlocked) return;

        this.onReturn -= onReturnOnce;
        onReturnOnce = onReturn;

        if (onReturnOnce != null) this.onReturn += onReturnOnce;

        // Skip nodes?
        if (skipPoints > 0) {
            var points = new System.Collections.Generic.List<Transform>();

            points.AddRange(path.nodes);

            // Keeps the last newCount nodes, never fewer than two; e.g. 6 nodes with skipPoints 3
            // keeps nodes 3 to 5, and skipPoints 10 keeps the last two.
            var newCount = Mathf.Max(path.nodes.Length - skipPoints, 2);

            while (points.Count > newCount) {
                points.RemoveAt(0);
            }

            // Jumps to the first kept node only when the vehicle is farther from the final node
            // than that node is.
            if (Vector3.Distance(transform.position, path.nodes[path.nodes.Length - 1].position) > Vector3.Distance(points[0].position, path.nodes[path.nodes.Length - 1].position)) {
                transform.position = points[0].position;
            }

            transform.rotation = Quaternion.LookRotation(points[1].position - points[0].position);

            Set (points.ToArray());
        } else {
            Set (path.nodes);
        }
    }

    protected virtual void Set (Transform[] path) {
        iTween.Stop (gameObject);

        StopCoroutine ("StartPathRoutine");

        if (unlocked) StartCoroutine ("StartPathRoutine", path);
    }

    protected System.Collections.IEnumerator StartPathRoutine (Transform[] path) {
        PathBegin ();

        Vector3 p = path[1].position;

        Quaternion targetRotation = Quaternion.LookRotation (new Vector3 (p.x, transform.position.y, p.z) - transform.position);
        Quaternion startRotation = transform.rotation;

        float w = 0f;

        ToggleTilt (false);

        yield return null;

        // Start looking at the direction of the first node
        transform.rotation = Quaternion.Euler (0f, Mathf.LerpAngle (startRotation.eulerAngles.y, targetRotation.eulerAngles.y, w), 0f);

        yield return null;

        ToggleTilt (true);

        // w rises by half of deltaTime per frame, so the turn toward the first node takes about
        // two seconds.
        while (w != 1f) {
            yield return null;

            w = Mathf.Clamp01 (w + Time.deltaTime * 0.5f);
            transform.rotation = Quaternion.Euler (0f, Mathf.LerpAngle (startRotation.eulerAngles.y, targetRotation.eulerAngles.y, w), 0f);
        }

        float length = 0f;

        for (int i = 1; i < path.Length; i++) {
            length += Vector3.Distance (path[i].position, path[i-1].position);
        }

        // iTween sends PathDone to this object when the move ends; the travel time is the summed
        // length divided by speed.
        iTween.MoveTo (gameObject, iTween.Hash ("path", path, "time", length / speed, "orienttopath", true, "looktime", 0.5f, "easetype", "easeInOutSine", "oncomplete", "PathDone"));
    }

    protected virtual void PathBegin () {
        available = false;

        collider.enabled = false;
    }

    protected virtual void PathDone () {
        // Needs an exact position match with the last of path.nodes; any other end point sends the
        // vehicle along path.nodes again.
        available = path.nodes[path.nodes.Length - 1].transform.position == transform.position;

        if (!available) {
            Set (path.nodes);
        } else {
            OnReturn ();

            collider.enabled = true;
        }
    }

    /// <summary>
    /// Eases from toward to in one-millisecond steps of 0.001 times strength; with deltaTime 0.016
    /// and strength 5 that is 16 steps each keeping 0.995 of the gap, about 92% left.
    /// </summary>
    static float SpringLerp (float from, float to, float strength, float deltaTime) {
        if (deltaTime > 1) deltaTime = 1f;

        int ms = Mathf.RoundToInt (deltaTime * 1000);

        deltaTime = 0.001f * strength;

        for (int i = 0; i < ms; ++i)
        {
            from = Mathf.Lerp (from, to, deltaTime);
        }

        return from;
    }

    public void ToggleTilt (bool active) {
        // Returns when the request matches the current state: active while running, or inactive
        // while stopped.
        if (active == !tiltRoutineDone) return;

        if (active) {
            StartCoroutine ("TiltRoutine");
        } else {
            StopCoroutine ("TiltRoutine");

            tiltRoutineDone = true;
            tiltPivot.localRotation = Quaternion.identity;
        }
    }

    System.Collections.IEnumerator TiltRoutine () {
        tiltRoutineDone = false;

        float yRotation = transform.localRotation.eulerAngles.y;

        while (true) {
            float y = Mathf.DeltaAngle (transform.localRotation.eulerAngles.y, yRotation);
            yRotation = transform.localRotation.eulerAngles.y;

            // Each frame's yaw change times tiltPower is added, e.g. a 2 degree turn with
            // tiltPower 15 adds 30 degrees of roll before the spring pulls it back.
            mAngle += y * tiltPower;
            mAngle = SpringLerp (mAngle, 0f, 5f, Time.deltaTime);

            tiltPivot.localRotation = Quaternion.Euler (0f, 0f, -mAngle);

            yield return null;
        }
    }

    protected void ToggleWiggle (bool active) {
        if (!wiggleTweener) {
            wiggleTweener = gameObject.AddComponent<FloatLinearTweener>();
            // Maps the tween value through both curves, scaled by wigglePower, as an offset from
            // the stored pivot position and as a roll.
            wiggleTweener.Set (0f, 0f, 1f, 0.5f, 0.5f, (value) => {
                wigglePivot.localPosition = originalWigglePosition + new Vector3 (0f, wigglePositionCurve.Evaluate (value) * wigglePower, 0f);
                wigglePivot.localRotation = Quaternion.Euler (0f, 0f, wiggleRotationCurve.Evaluate (value) * wigglePower);
            }, null);
        }

        if (active) {
            wiggleTweener.to = 1f;

            // Each finish starts the opposite leg, so the tween keeps going back and forth.
            wiggleTweener.onFinished = (direction) => {
                if (direction) wiggleTweener.PlayReverse();
                else wiggleTweener.PlayForward();
            };

            wiggleTweener.PlayForward();
        } else {
            // Ends on a single forward run toward 0.5 with no follow-up leg.
            wiggleTweener.to = 0.5f;
            wiggleTweener.onFinished = null;
            wiggleTweener.PlayForward();
        }
    }
}
