/*
 * Plays animator states for a farm animal sprite. Before each state change it restores the saved
 * pose of its child transforms, and it mirrors the sprite horizontally to face the direction of
 * movement. State names map to animator hashes through a static table shared by all instances,
 * which starts with the Hash ids and grows with each instance's custom states. Awake saves the
 * pose and captures the camera axes once, so both must exist before any TriggerState call.
 */
using System.Collections.Generic;
using UnityEngine;

public class FarmBarnAppearance : MonoBehaviour
{
	[SerializeField]
	private List<string> customAnimationStates = new List<string>();

	[SerializeField]
	private List<string> idleAnimationStates = new List<string>();

	[SerializeField]
	private Animator animator;

	private Transform myTransform;

	private Vector3 rightVector3;

	private Vector3 forwardVector3;

	private bool reverted;

	/// <summary>
	/// Static and shared, so custom states added by one instance are visible to all.
	/// </summary>
	protected static readonly Dictionary<string, int> customStateToHash;

	private readonly List<Transform> transforms = new List<Transform>();

	private Vector3[] positions;

	private Quaternion[] rotations;

	private bool[] activeFlags;

	static FarmBarnAppearance()
	{
		customStateToHash = new Dictionary<string, int>
		{
			{ "Idle", Hash.idIdle },
			{ "Idle1", Hash.idIdle1 },
			{ "Idle2", Hash.idIdle2 },
			{ "Idle3", Hash.idIdle3 },
			{ "Move", Hash.idMove }
		};
	}

	/// <summary>
	/// Flips the sign of localScale.x while keeping its size, and writes only when the value
	/// changes.
	/// </summary>
	private bool Reverted
	{
		set
		{
			if (reverted != value)
			{
				Vector3 localScale = myTransform.localScale;
				localScale.x = Mathf.Abs(localScale.x) * ((!value) ? 1f : (-1f));
				myTransform.localScale = localScale;
				reverted = value;
			}
		}
	}

	/// <summary>
	/// Compares the movement direction with the camera axes captured in Awake, and the larger
	/// component decides the facing. For example, forward -0.8 and right 0.3 faces reversed,
	/// because forward dominates and is negative. If the forward part is 0.01 or less, the right
	/// part decides, but only when it exceeds 0.001. Otherwise the facing stays as it was.
	/// </summary>
	protected void CheckAnimDirection(Vector3 targetPosition, Vector3 startPosition)
	{
		Vector3 direction = (targetPosition - startPosition).normalized;
		float alongRight = Vector3.Dot(rightVector3, direction);
		float alongForward = Vector3.Dot(forwardVector3, direction);
		if (Mathf.Abs(alongForward) > 0.01f)
		{
			if (Mathf.Abs(alongForward) > Mathf.Abs(alongRight))
			{
				Reverted = alongForward < 0f;
			}
			else
			{
				Reverted = alongRight < 0f;
			}
		}
		else if (Mathf.Abs(alongRight) > 0.001f)
		{
			Reverted = alongRight < 0f;
		}
	}

	protected void Awake()
	{
		if (animator == null)
		{
			animator = GetComponent<Animator>();
		}
		if (!(animator == null))
		{
			for (int i = 0; i < customAnimationStates.Count; i++)
			{
				SetHash(customAnimationStates[i]);
			}
			myTransform = base.transform;
			rightVector3 = Camera.main.transform.right;
			forwardVector3 = Camera.main.transform.forward.normalized;
			reverted = Mathf.Abs(myTransform.localScale.x) < 0f;
			SavePose();
		}
	}

	protected void SetHash(string stateName)
	{
		if (!customStateToHash.ContainsKey(stateName))
		{
			customStateToHash[stateName] = Animator.StringToHash(stateName);
		}
	}

	public void TriggerState(int activeStateID)
	{
		LoadPose();
		animator.CrossFade(activeStateID, 0f);
	}

	public void OnMove(Vector3 targetPosition, Vector3 startPosition, float speed = 1f)
	{
		CheckAnimDirection(targetPosition, startPosition);
		TriggerState(Hash.idMove);
	}

	public void OnStop()
	{
		if (idleAnimationStates.Count > 0)
		{
			// The random index runs from 0 to Count-1. Each idle name must be a built-in key or
			// listed in customAnimationStates, or the dictionary lookup throws.
			TriggerState(customStateToHash[idleAnimationStates[Random.Range(0, idleAnimationStates.Count)]]);
		}
	}

	/// <summary>
	/// Records the local position, rotation and active flag of every child, including inactive
	/// ones, but not the root. The arrays stay index-aligned with transforms for LoadPose.
	/// </summary>
	private void SavePose()
	{
		GetComponentsInChildren(true, transforms);
		transforms.Remove(base.transform);
		positions = new Vector3[transforms.Count];
		rotations = new Quaternion[transforms.Count];
		activeFlags = new bool[transforms.Count];
		for (int i = 0; i < transforms.Count; i++)
		{
			positions[i] = transforms[i].localPosition;
			rotations[i] = transforms[i].localRotation;
			activeFlags[i] = transforms[i].gameObject.activeSelf;
		}
	}

	/// <summary>
	/// Resets children to the pose saved in Awake, so a crossfade with zero duration always starts
	/// from the same pose.
	/// </summary>
	private void LoadPose()
	{
		if (transforms != null)
		{
			for (int i = 0; i < transforms.Count; i++)
			{
				transforms[i].localPosition = positions[i];
				transforms[i].localRotation = rotations[i];
				transforms[i].gameObject.SetActive(activeFlags[i]);
			}
		}
	}
}
