// Stand-in of the Unity engine: UnityEngine.Events.UnityEventBase, the listener list of every UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		// Listeners added from code are not serialized, so Instantiate does not copy them (as in Unity).
		[NonSerialized]
		private List<Delegate> m_Calls;

		private List<Delegate> Calls
		{
			get { return m_Calls ?? (m_Calls = new List<Delegate>()); }
		}

		protected void AddCall(Delegate call)
		{
			Calls.Add(call);
		}

		protected void RemoveCall(Delegate call)
		{
			Calls.RemoveAll(c => c.Equals(call));
		}

		// A snapshot, so listeners added or removed during Invoke take effect on the next one.
		// As in Unity, a listener whose target object is destroyed is skipped.
		protected List<Delegate> GetCalls()
		{
			return Calls.FindAll(c => !(c.Target is Object o) || o != null);
		}

		public void RemoveAllListeners()
		{
			Calls.Clear();
		}
	}
}
