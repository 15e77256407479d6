// Stand-in of the Unity engine: the coroutine scheduler and the reflective message dispatch of scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Scheduler
	{
		private static readonly List<Coroutine> s_Running = new List<Coroutine>();
		private static bool s_EndPhase;

		public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(owner, routine, methodName);
			s_Running.Add(coroutine);
			Advance(coroutine);
			return coroutine;
		}

		private static void Advance(Coroutine c)
		{
			c.m_Frame = Time.frameCount;
			c.m_EndPhase = s_EndPhase;
			object current;
			try
			{
				if (!c.m_Routine.MoveNext())
				{
					Finish(c);
					return;
				}
				current = c.m_Routine.Current;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Finish(c);
				return;
			}
			if (c.m_Done)
				return;
			c.m_Wait = current;
			if (current is WaitForSeconds seconds)
			{
				c.m_ResumeAt = Time.s_Time + seconds.m_Seconds;
			}
			else if (current is IEnumerator nested && !(current is CustomYieldInstruction))
			{
				Coroutine child = Start(c.m_Owner, nested, null);
				if (child != null)
					child.m_Nested = true;
				c.m_Wait = child != null && !child.m_Done ? child : null;
			}
			else if (current is Coroutine other && other.m_Done)
			{
				c.m_Wait = null;
			}
		}

		private static void Finish(Coroutine c)
		{
			if (c.m_Done)
				return;
			c.m_Done = true;
			s_Running.Remove(c);
			foreach (Coroutine waiting in s_Running.ToArray())
				if (!waiting.m_Done && waiting.m_Wait == c)
					Advance(waiting);
		}

		private static void Kill(Coroutine c)
		{
			c.m_Done = true;
			s_Running.Remove(c);
			if (c.m_Wait is Coroutine child && child.m_Nested)
				Kill(child);
		}

		public static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Running.ToArray())
				if (c.m_Owner == (object)owner && !c.m_Done && match(c))
					Kill(c);
		}

		/// <summary>
		/// Unity resumes coroutines from its own player loop; here they move only when this is
		/// called, and any coroutine already advanced in the current Time.frameCount, such as one
		/// just started, waits for a later call.
		/// </summary>
		public static void ResumeFrame()
		{
			s_EndPhase = false;
			foreach (Coroutine c in s_Running.ToArray())
				if (!c.m_Done && c.m_Frame != Time.frameCount && IsReady(c))
					Advance(c);
		}

		public static void EndOfFrame()
		{
			s_EndPhase = true;
			foreach (Coroutine c in s_Running.ToArray())
				if (!c.m_Done && c.m_Wait is WaitForEndOfFrame && !(c.m_EndPhase && c.m_Frame == Time.frameCount))
					Advance(c);
			s_EndPhase = false;
		}

		private static bool IsReady(Coroutine c)
		{
			switch (c.m_Wait)
			{
				case WaitForSeconds _:
					return Time.s_Time >= c.m_ResumeAt;
				case WaitForEndOfFrame _:
					return false;
				case Coroutine other:
					return other.m_Done;
				case CustomYieldInstruction custom:
					try
					{
						return !custom.keepWaiting;
					}
					catch (Exception e)
					{
						Debug.LogException(e);
						Kill(c);
						return false;
					}
				default:
					return true;
			}
		}

		public static void Clear()
		{
			foreach (Coroutine c in s_Running)
				c.m_Done = true;
			s_Running.Clear();
		}
	}

	internal static class Messages
	{
		private static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

		public static MethodInfo Find(Type type, string name)
		{
			if (s_Cache.TryGetValue((type, name), out MethodInfo method))
				return method;
			for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
				foreach (MethodInfo candidate in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (candidate.Name == name && !candidate.IsGenericMethodDefinition && candidate.GetParameters().Length <= 1)
					{
						method = candidate;
						break;
					}
			s_Cache[(type, name)] = method;
			return method;
		}

		public static object Call(Object target, string name, object argument = null)
		{
			MethodInfo method = Find(target.GetType(), name);
			if (method == null)
				return null;
			try
			{
				return method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument });
			}
			catch (Exception e)
			{
				Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
				return null;
			}
		}
	}
}
