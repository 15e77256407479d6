using System;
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
	}
}
