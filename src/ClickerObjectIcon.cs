/*
 * Clicker shown as a sprite taken from Info.Icon. Collection plays a short 0.08-second scale burst
 * and puff and returns the object to the clickers pool after 0.1 second, without calling the base
 * OnCollected.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class ClickerObjectIcon : ClickerObject
{
	[SerializeField]
	private SpriteRenderer image = null;

	protected override void OnInit()
	{
		base.OnInit();
		
		image.sprite = Info.Icon;
	}

	protected override void Reset()
	{
		base.Reset();
		
		// A thin 1 by 1 trigger box matches the unit-sized sprite plane.
		cldr.size = new Vector3(1, 1, 0.1f);
		if (!GetComponentInChildren<Billboard>())
			gameObject.AddComponent<Billboard>();

		image = GetComponentInChildren<SpriteRenderer>() ?? gameObject.AddComponent<SpriteRenderer>();
	}

	protected override void OnCollected()
	{
		IsClickable = false;
	
		var flip = transform.localScale.x > 0 ? 1 : -1;
		TweenScaleMulti.Begin(gameObject, 0.08f, transform.localScale,
			new Vector3(flip * 1f, 1, 1),
			new Vector3(flip * 1.2f, 0.9f, 1.2f),
			new Vector3(flip * 1.15f, 1.15f, 1.15f),
			new Vector3(flip * 1.3f, 1.3f, 1.3f));

		this.CallTimeout(PlayPuff, 0.08f);

		PoolManager.Pools["clickers"].Despawn(gameObject.transform, 0.1f);
	}
}
