// Stand-in for the spine-unity runtime (SkeletonDataAsset, SkeletonRenderer, SkeletonAnimation): inert, keeps its values.
using UnityEngine;

public class SkeletonDataAsset : ScriptableObject
{
}

public class SkeletonRenderer : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;

	public virtual void Reset()
	{
	}
}

public class SkeletonAnimation : SkeletonRenderer
{
	[SerializeField]
	private string animationName;

	public string AnimationName
	{
		get { return animationName; }
		set { animationName = value; }
	}

	public virtual void Update()
	{
	}
}
