/*
 * Clicker with its own Animator or SkeletonAnimation. On spawn it plays SpawnAnims. While it is
 * enabled, a coroutine switches to a random IdleAnims entry after each AnimationChangeTimer wait.
 * On collection it stops that loop, plays a random ClickAnims entry and waits DestroyTimeout
 * before the base shrink-and-despawn. Reset fills the component references in the editor, and
 * Awake fills them when both are empty.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

[ExecuteInEditMode]
public class ClickerObjectAnimated : ClickerObject
{
#pragma warning disable 414
	[HideInInspector]
	[SerializeField]
	private Animator mechanim = null;
	
	[HideInInspector]
	[SerializeField]
	private SkeletonAnimation spine = null;
#pragma warning restore 414

	[Tooltip("Время ожидания между сменами анимаций простоя. Нахоидтся случайное значение в указанном промежутке.")]
	public FloatPair AnimationChangeTimer = new FloatPair(3, 5);

	[Tooltip("Время перед уничтожением сущности после клика на неё")]
	public float DestroyTimeout = 1;

	public string SpawnAnims = string.Empty;
	public string[] IdleAnims = { "Idle" };
	public string[] ClickAnims = { "Click" };

	protected override void Awake()
	{
		base.Awake();
		
		// The lookup runs only when both references are empty, so a reference set in the inspector
		// is kept.
		if (mechanim == null && spine == null)
		{
			mechanim = GetComponentInChildren<Animator>();
			spine = GetComponentInChildren<SkeletonAnimation>();
		}
	}

	protected override void OnInit()
	{
		base.OnInit();
		
		if (mechanim != null && SpawnAnims != string.Empty)
		{
			mechanim.Play(SpawnAnims);
		}
		// The skeleton receives SpawnAnims even when it is empty, unlike the Animator branch
		// above.
		if (spine != null)
		{
			spine.AnimationName = SpawnAnims;
		}
	}

	protected override void OnCollected()
	{
		IsClickable = false;
		// Stops the idle coroutine so it cannot replace the click animation during the
		// DestroyTimeout wait.
		StopAllCoroutines();
		
		if (mechanim != null)
		{
			if (ClickAnims.Length > 0)
				mechanim.Play(ClickAnims.GetRandom());

			this.CallTimeout(base.OnCollected, DestroyTimeout);
		}
		else
		{
			if (spine != null)
			{
				if (ClickAnims.Length > 0)
					spine.AnimationName = ClickAnims.GetRandom();
				
				spine.Update();
				
				this.CallTimeout(base.OnCollected, DestroyTimeout);
			}
			else
			{
				base.OnCollected();
			}
		}
	}

	private IEnumerator Animator()
	{
		yield return new WaitForEndOfFrame();
		
		while (true)
		{
			// With the default pair (3, 5), each switch waits a random time between 3 and 5
			// seconds.
			yield return new WaitForSeconds(Random.Range(AnimationChangeTimer.Left, AnimationChangeTimer.Right));
			
			if (mechanim != null)
				mechanim.Play(IdleAnims.GetRandom());
			
			if (spine != null)
			{
				spine.AnimationName = IdleAnims.GetRandom();
				spine.Update();
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		if (IdleAnims.Length > 0)
			StartCoroutine(Animator());
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		StopAllCoroutines();
	}
	
	protected override void Reset()
	{
		base.Reset();
		mechanim = GetComponentInChildren<Animator>();
		spine = GetComponentInChildren<SkeletonAnimation>();
	}
}
