// Stand-in of the Unity engine: UnityEngine.Events.UnityEvent and UnityEvent<T0>.
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction call)
		{
			RemoveCall(call);
		}

		/// <summary>
		/// Only listeners added in code run here; Unity also calls the listeners set in the
		/// Inspector.
		/// </summary>
		public void Invoke()
		{
			foreach (UnityAction call in GetCalls())
				call();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in GetCalls())
				call(arg0);
		}
	}
}
