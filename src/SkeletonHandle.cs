/*
 * Loads a Spine skeleton asset from the entity data key "skel" into this view's animation and
 * reinitializes it.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using UnityEngine;

public class SkeletonHandle : MonoBehaviour, IEntityView 
{
    #region Variables

    public SkeletonAnimation Skeleton;

	private void Reset()
	{
		Skeleton = GetComponent<SkeletonAnimation>();
	}

    #endregion

    #region Public methods

    public void Init(EntityBase _base, EntityData _data)
    {
        Skeleton.skeletonDataAsset = _data.GetValue<SkeletonDataAsset>("skel", null);
        Skeleton.Reset();
    }

    #endregion
}
