using System;
using System.Collections;
using UnityEngine;

namespace Mimenia.SDK.Serializable
{
	/// <summary>
	/// The cargo plane of the order board: orders can be taken while it is at the airfield.
	/// </summary>
	public class Airplane : MonoBehaviour
	{
		public static Airplane instance { get; private set; }

		public event Action onReturn;

		[SerializeField] private bool isAvailable = true;
		[SerializeField] private float flightTime = 30f;

		public bool available
		{
			get { return isAvailable; }
			set
			{
				if (value && !isAvailable)
				{
					isAvailable = true;
					onReturn.Execute();
				}
				isAvailable = value;
			}
		}

		private void Awake()
		{
			instance = this;
		}

		/// <summary>
		/// The plane flies the orders out and is back after its flight.
		/// </summary>
		public void Send(Action _onArrived)
		{
			StopAllCoroutines();
			available = false;
			StartCoroutine(Fly(_onArrived));
		}

		private IEnumerator Fly(Action _onArrived)
		{
			yield return new WaitForSeconds(flightTime);
			available = true;
			_onArrived.Execute();
		}
	}
}
