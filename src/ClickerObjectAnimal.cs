/*
 * Clicker built around a walking Unit. On spawn it resets the unit's Animator or skeleton state
 * and sends the unit wandering inside the spawn box. On collection it stops the unit, plays
 * AnimationName and waits one second before the base shrink-and-despawn, so the animation can be
 * seen.
 */
using UnityEngine;

public class ClickerObjectAnimal : ClickerObject
{
	[SerializeField]
	protected Unit animal = null;
	
	protected Animator mechanim = null;
	protected SkeletonAnimation spine = null;
	
	public string AnimationName = "Click";

	protected override void Awake()
	{
		base.Awake();
		
		if (animal == null)
			animal = GetComponentInChildren<Unit>();
	
		// Both components are looked up under the unit, and either may be null. OnCollected uses
		// the Animator first, then the skeleton, and plays no animation when neither exists.
		mechanim = animal.GetComponentInChildren<Animator>();
		spine = animal.GetComponentInChildren<SkeletonAnimation>();
	}

	protected override void OnInit()
	{
		base.OnInit();
		
		animal.appearance = animal.appearanceNode.GetComponent<UnitAppearance>();
		
		if (mechanim != null)
		{
			mechanim.SetBool("IsHungry", false);
			mechanim.SetBool("MoveAlways", true);
		}
		
		if (spine != null)
		{
			spine.AnimationName = string.Empty;
		}
		
		animal.MoveAroundGlobal(SpawnArea.GetPoint(), new Vector2(SpawnArea.size.x, SpawnArea.size.z));
	}

	protected override void OnCollected()
	{
		IsClickable = false;
		
		animal.StopWalking();
		animal.StopAllCoroutines();
		
		if (mechanim != null)
		{
			mechanim.SetBool("MoveAlways", false);
			mechanim.ResetTrigger("Move");
			mechanim.Play(AnimationName);
			
			this.CallTimeout(base.OnCollected, 1);
		}
		else
		{
			if (spine != null)
			{
				spine.AnimationName = AnimationName;
				spine.Update();
				
				this.CallTimeout(base.OnCollected, 1);
			}
			else
			{
				base.OnCollected();
			}
		}
	}
}
