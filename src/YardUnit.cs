/*
 * Drives a yard creature that walks on its own. Awake caches the collider and builds the
 * appearance if it is missing. Start finds the parent MapObject and, if AutomaticWalkTarget is
 * set, walks along that target's UnitPathMono path or around the area of its box collider. OnTap
 * pauses the walk for two seconds, plays a squash-and-stretch bounce and passes the tap on to the
 * parent view. The walker overrides read size and speed from entity data with 0.5 defaults and
 * report no other units.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using UnityEngine;

public class YardUnit : Unit
{
    [SerializeField] protected float speed = 1.0f;

    public GameObject AutomaticWalkTarget;

    protected Collider collider;

    #region Monobehaviour
    protected override void Awake()
    {
        base.Awake();
        
		collider = GetComponent<Collider>();
        if (appearance == null && appearancePrefab != null)
		{
			SetupAppearance();
		}
    }

    private MapObject view;
	private void Start () 
    {
        view = GetComponentInParent<MapObject>();
		if (AutomaticWalkTarget)
        {
            var path = AutomaticWalkTarget.GetComponent<UnitPathMono>();
            if (path != null)
            {
                MoveAround(path.Path, null);
            }
            else
            {
                var mapObject = AutomaticWalkTarget.GetComponent<MapObject>();
                // A MapObject's collider is used before a BoxCollider on the target itself; with
                // neither, no walk starts.
                var bc = mapObject == null
                    ? AutomaticWalkTarget.GetComponent<BoxCollider>()
                    : mapObject.Collider;
                if (bc == null) return;
                // The box's x and z extents bound the horizontal walk area.
                MoveAroundGlobal(bc.GetPoint(), bc.size.xz());
            }
        }
	}
    #endregion Monobehaviour

    public void OnTap()
    {
		Pause(2.0f);
		appearance.OnPause();
		// Over 0.3 seconds the scale goes from normal to squashed wider and lower, then stretched
		// taller, then back to normal.
		TweenScaleMulti.Begin(appearance.ScalingNode.gameObject, 0.3f, Vector3.one,
			  Vector3.one, new Vector3(1.1f, 0.8f, 1.1f), new Vector3(0.95f, 1.1f, 0.95f), Vector3.one);
		if (view != null) view.OnTap();
    }

    public void Set(Vector3 yardCenter, float yardWidth, float yardHeight)
    {
    }

    #region Walker

	protected override float GetHalfSize()
	{
		var res = 0.5f;
		// The returned half size is half the entity's "size": size 2 gives 1, and with no view the
		// default gives 0.25.
		if (View != null) res = View.Entity.EntityData.GetValue("size", res);
		return res * 0.5f;
	}

	protected override float GetSpeed()
	{
        var res = 0.5f;
		if (View != null) res = View.Entity.EntityData.GetValue("speed", res);
        return res;
	}

	/// <summary>
	/// A new empty list on each call, so the base walker sees no neighbours.
	/// </summary>
	protected override List <Unit> GetOthers() { return new List <Unit>(); }

    #endregion Walker
}
