// Stand-in of the Unity engine: MonoBehaviour with the script lifecycle and coroutines.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_Live;

		internal override void OnEnabledChanged() => RefreshLive();

		internal void Wake()
		{
			if (m_Destroyed)
				return;
			if (!m_Awoken)
			{
				m_Awoken = true;
				Messages.Call(this, "Awake");
			}
			RefreshLive();
		}

		internal void RefreshLive()
		{
			if (m_Destroyed || !m_Awoken)
				return;
			bool live = m_Enabled && m_GameObject.activeInHierarchy && !m_GameObject.m_Destroying;
			if (live == m_Live)
				return;
			m_Live = live;
			Messages.Call(this, live ? "OnEnable" : "OnDisable");
		}

		internal void RunStart()
		{
			m_Started = true;
			IEnumerator routine = Messages.Call(this, "Start") as IEnumerator;
			if (routine != null)
				StartCoroutine(routine);
		}

		public Coroutine StartCoroutine(IEnumerator routine) => Scheduler.Start(this, routine, null);

		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Messages.Find(GetType(), methodName) != null ? Messages.Call(this, methodName, value) as IEnumerator : null;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Scheduler.Start(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) => Scheduler.Stop(this, c => c.m_MethodName == methodName);

		public void StopCoroutine(IEnumerator routine) => Scheduler.Stop(this, c => c.m_Routine == routine);

		public void StopCoroutine(Coroutine routine) => Scheduler.Stop(this, c => c == routine);

		public void StopAllCoroutines() => Scheduler.Stop(this, c => true);

		public static void print(object message) => Debug.Log(message);
	}
}
