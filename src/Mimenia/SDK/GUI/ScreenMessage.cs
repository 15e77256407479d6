/*
 * Spawns short text messages under this object from a prefab, keeps each for timeToFade seconds,
 * fades it out over fadeTime, then destroys it. Live messages sit in a queue in creation order,
 * and when an eleventh appears the oldest is destroyed at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
	public class ScreenMessage : MonoBehaviour {

		private const int MAX_MESSAGES = 10;
		public static ScreenMessage Instance{ get; private set; }

		public float timeToFade;
		public float fadeTime;

		private Transform messagesContainer;

		[SerializeField]
		private Text messagePrefab;
		private Queue<Text> onScreenMessagesQueue;

		private void Awake()
		{
			if(Instance != null) 
				return;
			Instance = this;
			onScreenMessagesQueue = new Queue<Text>();
			
			messagesContainer = transform;
		}

		public void ShowMessage(string message)
		{
			var messageText = Instantiate(messagePrefab);
			onScreenMessagesQueue.Enqueue(messageText);
			
			messageText.transform.parent = messagesContainer;
			messageText.text = message;
			messageText.transform.localScale = Vector3.one;

			StartCoroutine(DelayMessageFade(messageText));
			if(onScreenMessagesQueue.Count > MAX_MESSAGES)
			{
				var firstMsg = onScreenMessagesQueue.Dequeue();
				Destroy(firstMsg.gameObject);
			}

		}

		IEnumerator DelayMessageFade(Text messageObject)
		{
			yield return new WaitForSeconds(timeToFade);
			// A message already destroyed by the ten-message cap compares equal to null in Unity,
			// so both steps skip it.
			if(messageObject != null) {
				messageObject.CrossFadeAlpha(0, fadeTime, true);
			}

			yield return new WaitForSeconds(fadeTime);
			if(messageObject != null) {
				onScreenMessagesQueue.Dequeue();
				Destroy(messageObject.gameObject);
			}
		}

	}
}
