// Stand-in of the Unity engine: the driver the console host uses to run frames (Unity's player loop).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly List<Transform> s_Roots = new List<Transform>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		private static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
		private static bool s_LoadMethodsRun;

		public static IEnumerable<GameObject> Roots => s_Roots.ConvertAll(t => t.m_GameObject);

		public static bool QuitRequested => Application.s_QuitRequested;

		/// <summary>
		/// One frame here runs pending Start calls, Update, coroutine resumption, LateUpdate,
		/// end-of-frame coroutines and due destroys; unlike Unity's player loop, it has no
		/// FixedUpdate, physics, rendering or OnGUI step.
		/// </summary>
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			if (!s_LoadMethodsRun)
				RunLoadMethods();
			bool started;
			do
			{
				started = false;
				foreach (MonoBehaviour b in s_Behaviours.ToArray())
				{
					if (b.m_Live && !b.m_Started && !b.m_Destroyed)
					{
						started = true;
						b.RunStart();
					}
				}
			}
			while (started);
			CallAll("Update");
			Scheduler.ResumeFrame();
			CallAll("LateUpdate");
			Scheduler.EndOfFrame();
			ProcessDestroyQueue();
			Input.EndFrame();
		}

		/// <summary>
		/// Every static method marked RuntimeInitializeOnLoadMethod runs once, on the first Step,
		/// and the attribute's load type is never read; Unity calls each one at the startup point
		/// its load type names.
		/// </summary>
		private static void RunLoadMethods()
		{
			s_LoadMethodsRun = true;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (!Array.Exists(assembly.GetReferencedAssemblies(), a => a.Name == typeof(Object).Assembly.GetName().Name))
					continue;
				foreach (Type type in assembly.GetTypes())
					foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
							Invoke(method);
			}
		}

		private static void Invoke(MethodInfo method)
		{
			try
			{
				method.Invoke(null, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		private static void CallAll(string message)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (b.m_Live && b.m_Started && !b.m_Destroyed)
					Messages.Call(b, message);
		}

		public static void Quit()
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (!b.m_Destroyed && b.m_GameObject.activeInHierarchy)
					Messages.Call(b, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (!b.m_Destroyed && b.m_GameObject.activeInHierarchy)
					Messages.Call(b, "OnApplicationPause", paused);
		}

		public static void SetDataPath(string folder)
		{
			Application.s_PersistentDataPath = System.IO.Path.GetFullPath(folder);
			PlayerPrefs.Unload();
		}

		public static GameObject Find(string path)
		{
			string[] names = path.Split('/');
			foreach (Transform root in Named(s_Roots, names[0]))
			{
				Transform found = root;
				for (int i = 1; i < names.Length && found != null; i++)
					found = Named(found.m_Children, names[i]).FirstOrDefault();
				if (found != null)
					return found.m_GameObject;
			}
			return null;
		}

		// The objects a path step names; "name#N" is the N-th of those that share the name (from 1).
		private static IEnumerable<Transform> Named(List<Transform> list, string step)
		{
			int hash = step.LastIndexOf('#');
			if (hash > 0 && int.TryParse(step.Substring(hash + 1), out int n))
				return list.Where(t => t.name == step.Substring(0, hash)).Skip(n - 1).Take(1);
			return list.Where(t => t.name == step);
		}

		public static GameObject CreatePrefab(string name)
		{
			return new GameObject(name, false) { m_IsPrefab = true };
		}

		public static void PressKey(KeyCode key) => Input.s_KeysDown.Add(key);

		public static void SetMouse(Vector3 position, bool buttonDown)
		{
			Input.s_MousePosition = position;
			Input.s_MouseButton = buttonDown;
		}

		public static void Reset()
		{
			foreach (Transform root in s_Roots.ToArray())
				DestroyNow(root.m_GameObject);
			s_Roots.Clear();
			s_Behaviours.Clear();
			s_DestroyQueue.Clear();
			Scheduler.Clear();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Unload();
			Application.s_QuitRequested = false;
		}

		internal static void QueueDestroy(Object obj, float delay) => s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));

		private static void ProcessDestroyQueue()
		{
			List<KeyValuePair<Object, double>> due;
			while ((due = s_DestroyQueue.FindAll(entry => entry.Value <= Time.s_Time)).Count > 0)
			{
				s_DestroyQueue.RemoveAll(entry => entry.Value <= Time.s_Time);
				foreach (KeyValuePair<Object, double> entry in due)
					DestroyNow(entry.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj))
				return;
			switch (obj)
			{
				case GameObject go:
					DestroyGameObject(go);
					break;
				case Transform _:
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					break;
				case Component component:
					DestroyComponents(new List<Component> { component });
					component.m_GameObject.m_Components.Remove(component);
					break;
				case ScriptableObject asset:
					Messages.Call(asset, "OnDisable");
					Messages.Call(asset, "OnDestroy");
					asset.m_Destroyed = true;
					break;
				default:
					obj.m_Destroyed = true;
					break;
			}
		}

		private static void DestroyGameObject(GameObject go)
		{
			if (go.m_Destroying)
				return;
			List<GameObject> tree = new List<GameObject>();
			CollectTree(go, tree);
			List<Component> components = new List<Component>();
			foreach (GameObject g in tree)
			{
				g.m_Destroying = true;
				components.AddRange(g.m_Components);
			}
			DestroyComponents(components);
			go.transform.Siblings.Remove(go.transform);
			foreach (GameObject g in tree)
				g.m_Destroyed = true;
		}

		private static void CollectTree(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.m_Children)
				CollectTree(child.m_GameObject, tree);
		}

		private static void DestroyComponents(List<Component> components)
		{
			foreach (Component c in components)
			{
				if (c is MonoBehaviour b && b.m_Live)
				{
					b.m_Live = false;
					Messages.Call(b, "OnDisable");
				}
			}
			foreach (Component c in components)
			{
				if (c is MonoBehaviour b)
				{
					Scheduler.Stop(b, co => true);
					if (b.m_Awoken)
						Messages.Call(b, "OnDestroy");
				}
			}
			foreach (Component c in components)
				c.m_Destroyed = true;
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
		}
	}
}
