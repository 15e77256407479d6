/*
 * Plays a pickup effect when a collectable entity is collected. The component answers the static
 * EntityCollectable.OnCollectAnimation event with a coroutine for the first configured entry whose
 * item data matches the entity's required item. That coroutine shows the entry's prefab in front
 * of the entity while the entity pulses.
 */
using System;
using System.Collections;
using Mimenia.SDK.Entities;
using UnityEngine;

public class EntityCollectableAnimations : MonoBehaviour
{
	[Serializable]
	public class ItemAnimation
	{
		public ItemData Data;

		public GameObject Prefab;
	}

	public ItemAnimation[] Animations;

	private void Awake()
	{
		// Unsubscribed in OnDestroy so the static event stops calling this component once it is
		// destroyed.
		EntityCollectable.OnCollectAnimation += OnCollect;
	}

	private void OnDestroy()
	{
		EntityCollectable.OnCollectAnimation -= OnCollect;
	}

	private IEnumerator OnCollect(EntityCollectable _entityCollectable)
	{
		if (_entityCollectable == null)
		{
			// Null tells the caller there is nothing to play; the same result comes when no entry
			// matches or the matching prefab is missing.
			return null;
		}
		foreach (ItemAnimation itemAnimation in Animations)
		{
			if (itemAnimation.Data == _entityCollectable.ItemRequired && itemAnimation.Prefab != null)
			{
				return Animation(_entityCollectable, itemAnimation.Prefab);
			}
		}
		return null;
	}

	private IEnumerator Animation(EntityBase _owner, GameObject _prefab)
	{
		Transform trans = UnityEngine.Object.Instantiate(_prefab).transform;
		// Pulled 0.25 units toward the camera so the effect draws in front of the entity.
		trans.position = _owner.ViewObjectWorldPosition - GameCamera.instance.transform.forward * 0.25f;
		trans.gameObject.SetActive(value: true);
		ComponentMapObjectData map = _owner.GetData<ComponentMapObjectData>();
		if (map != null)
		{
			map.IsClickableSet(this, clickable: false);
		}
		Vector3 scl = Vector3.one * 0.95f;
		// Scale runs from its current value through 1 and 0.95 alternately, four dips over 2
		// seconds, while clicks on the entity are blocked.
		TweenScaleMulti.Begin(_owner.ViewGameObject, 2f, _owner.ViewObjectTransform.localScale, Vector3.one, scl, Vector3.one, scl, Vector3.one, scl, Vector3.one, scl, Vector3.one);
		yield return new WaitForSeconds(2f);
		if (map != null)
		{
			map.IsClickableReset(this);
		}
		TweenScaleMulti.Begin(trans.gameObject, 0.4f, trans.localScale, Vector3.one, Vector3.zero);
		// The 0.45 second delay outlasts the 0.4 second shrink.
		UnityEngine.Object.Destroy(trans.gameObject, 0.45f);
	}
}
