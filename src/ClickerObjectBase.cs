/*
 * Base for tappable scene objects. Awake moves the object to the clicker layer and records its
 * scale. OnInit pops it in with a scale tween and turns clicking on only when the tween finishes.
 * OnCollected squashes it to zero, plays a pooled puff and removes it after one second.
 * IsClickable keeps the trigger collider's enabled state in step with the flag, so an object that
 * is not clickable cannot be hit.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class ClickerObjectBase : MonoBehaviour
{
	[SerializeField]
	protected BoxCollider cldr = null;
	
	protected Vector3 initialScale = Vector3.one;

	private bool isClickable = true;
	protected bool IsClickable
	{
		get { return isClickable; }
		set
		{
			isClickable = value;
			if (cldr != null)
				cldr.enabled = value;
		}
	}

	protected virtual void Awake()
	{
		gameObject.layer = LayersManager.clickerLayer;
		
		initialScale = transform.localScale;
		if (cldr != null)
			cldr.enabled = isClickable;
	}

	public virtual void Init()
	{
		OnInit();
	}

	protected virtual void OnInit()
	{
		IsClickable = false;
		
		var tween = TweenScaleMulti.Begin(gameObject, 0.3f, initialScale, Vector3.zero, Vector3.one * 1.1f, Vector3.one);
		tween.onFinished.Add(new EventDelegate(() => IsClickable = true));
	}

	protected virtual void OnCollected()
	{
		IsClickable = false;
	
		// Keeps the sign of a mirrored object: with a localScale.x of -2, flip is -1 and every
		// tween key keeps a negative x.
		var flip = transform.localScale.x > 0 ? 1 : -1;
		TweenScaleMulti.Begin(gameObject, 0.5f, transform.localScale,
			new Vector3(flip * 1, 1, 1),
			new Vector3(flip * 1.2f, 0.9f, 1.2f),
			new Vector3(flip * 1.15f, 0.95f, 1.15f),
			new Vector3(flip * 1.1f, 1.1f, 1.1f),
			new Vector3(flip * 1f, 1f, 1f),
			Vector3.zero);

		this.CallTimeout(PlayPuff, 0.5f);
		
		var pool = PoolManager.Pools["clickers"];
		if (pool.IsSpawned(transform))
			pool.Despawn(transform, 1);
		else
			Destroy(gameObject, 1);
	}

	protected void PlayPuff()
	{
		var pool = PoolManager.Pools["particles"];
		var puff = pool.Spawn("Puff");
		
		puff.transform.position = transform.position;
		var particles = puff.GetComponentsInChildren<ParticleSystem>(true);
		foreach (var particle in particles)
			particle.Play();
		pool.Despawn(puff, 4);
	}

	protected virtual void Reset()
	{
		cldr = GetComponentInChildren<BoxCollider>() ?? gameObject.AddComponent<BoxCollider>();
		cldr.isTrigger = true;
	}
}
