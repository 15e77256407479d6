/*
 * Moves the steamship along its route with iTween and plays the animator's On and Off states. On
 * player load it stops wiggling and sets off along the route. Arriving at the last route node
 * makes it available again.
 */
using Mimenia.SDK;
using UnityEngine;

public class Steamship : Vehicle
{
    #region static

    #region Constants

    public const string locale_key = "steamship";

    #endregion

    #endregion

	#region MonoBehaviour methods

	private void OnLoad(Player player, bool first)
	{
		ToggleWiggle(false);
		PathDone();
		SendTrain();
	}

	#endregion

	#region Variables


	/// <summary>
	/// Ссылка на себя
	/// </summary>
	public static Steamship instance;

	/// <summary>
	/// Ссылка на аниматор парохода
	/// </summary>
	public Animator myAnimator;

	#endregion

	#region Overrides

	protected override void Awake()
	{
		base.Awake();
		instance = this;
	}
    
    protected override void Start()
	{
		Player.OnLoaded += OnLoad;
	}

	private void OnDestroy()
	{
		Player.OnLoaded -= OnLoad;
	}

    public void SendTrain(EventHandler onReturn = null)
    {
        Set(path.nodes);
    }
    
    protected override void Set(Transform[] currentPath)
    {
        iTween.Stop(gameObject);
        PathBegin();
        // Travel time is total path length divided by speed: segments of 3 and 4 units at speed 2
        // give 7 / 2 = 3.5 seconds.
        var len = 0f;
        for (var i = 1; i < currentPath.Length; i++)
        {
            len += Vector3.Distance(currentPath[i].position, currentPath[i - 1].position);
        }
        // iTween calls PathDone by name on completion, so this string must match the method name.
        iTween.MoveTo(gameObject, iTween.Hash("path", currentPath, "time", len / speed,
            "looktime", 0.5f, "easetype", "easeInOutSine", "oncomplete", "PathDone"));
    }
    
    protected override void PathDone()
    {
        myAnimator.CrossFade("Off", 0);
        // Moored at the route's end: the ship takes crates again and its summoner is told.
        available = path.nodes[path.nodes.Length - 1].position == transform.position;
        if (available)
        {
            OnReturn();
            // The collider is re-enabled only on arrival at the route's end.
            collider.enabled = true;
        }
    }
    
    protected override void PathBegin()
    {
        myAnimator.CrossFade("On", 0);
        base.PathBegin();
    }
    #endregion
}
