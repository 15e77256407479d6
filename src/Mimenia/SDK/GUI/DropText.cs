/*
 * Floating text tied to a GameObject, recycled through a static pool. Instantiate reuses a pooled
 * instance when one is available, Initialize sets the text and picks a random offset, and Destroy
 * hides the text and returns the instance to the pool. Anchors on the UI layer are placed once;
 * world anchors are followed on screen every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
	public class DropText : MonoBehaviour
	{
		private const float RANDOM_OFFSET = 20f;

		[SerializeField]
		private Text dropText;

		private GameObject anchorGameObject;

		private Vector3 randomOffset;

		private static Stack<DropText> dropTextPool;

		public static DropText Instantiate(DropText dropTextPrefab)
		{
			// A pooled object that Unity has already destroyed compares equal to null, so a new
			// instance is made instead.
			if (dropTextPool != null && dropTextPool.Count > 0)
			{
				DropText pooled = dropTextPool.Pop();
				if (pooled != null)
				{
					return pooled;
				}
			}
			return Object.Instantiate(dropTextPrefab);
		}

		public void Initialize(string text, GameObject go)
		{
			if (go != null)
			{
				dropText.gameObject.SetActive(true);
				dropText.text = text;
				anchorGameObject = go;
				randomOffset = new Vector3(Random.Range(-RANDOM_OFFSET, RANDOM_OFFSET), Random.Range(-RANDOM_OFFSET, RANDOM_OFFSET), 0f);
				// Layer 5 is Unity's built-in UI layer. UI anchors get a fixed local offset once;
				// other anchors are tracked every frame in LateUpdate.
				if (anchorGameObject.layer == 5)
				{
					base.transform.localPosition = randomOffset;
				}
			}
			else
			{
				Destroy();
			}
		}

		/// <summary>
		/// Returns the instance to the shared pool and hides only the text child, not this
		/// GameObject.
		/// </summary>
		public void Destroy()
		{
			if (dropTextPool == null)
			{
				dropTextPool = new Stack<DropText>();
			}
			dropText.gameObject.SetActive(false);
			dropTextPool.Push(this);
		}

		private void LateUpdate()
		{
			if (anchorGameObject != null && anchorGameObject.layer != 5)
			{
				// Projects the world anchor into screen space and adds the random offset of up to
				// 20 units on each axis.
				base.transform.position = randomOffset + Camera.main.WorldToScreenPoint(anchorGameObject.transform.position);
			}
		}
	}
}
