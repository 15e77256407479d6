using System;
using System.Collections;
using UnityEngine;

namespace Mimenia.SDK.Serializable
{
	/// <summary>
	/// The ship that takes the crates of the boat quests: it is available while moored, as it is at the start.
	/// </summary>
	public class Boat : MonoBehaviour
	{
		public static Boat instance { get; private set; }

		[SerializeField] private float travelTime = 20f;

		public bool available { get; private set; }

		private void Awake()
		{
			instance = this;
			available = true;
		}

		/// <summary>
		/// Brings the ship in; a higher speed shortens the trip.
		/// </summary>
		public void Summon(Action _onArrived, int _speed)
		{
			StopAllCoroutines();
			StartCoroutine(Travel(true, _onArrived, travelTime / Mathf.Max(1, _speed)));
		}

		public void Send(Action _onGone)
		{
			StopAllCoroutines();
			StartCoroutine(Travel(false, _onGone, travelTime));
		}

		private IEnumerator Travel(bool _arrive, Action _onDone, float _time)
		{
			available = false;
			yield return new WaitForSeconds(_time);
			available = _arrive;
			_onDone.Execute();
		}
	}
}
