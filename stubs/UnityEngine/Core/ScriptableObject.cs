// Stand-in of the Unity engine: ScriptableObject.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = CreateRaw(type);
			instance.Enable();
			return instance;
		}

		public static ScriptableObject CreateInstance(string className)
		{
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				foreach (Type type in assembly.GetTypes())
					if ((type.Name == className || type.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(type))
						return CreateInstance(type);
			Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
			return null;
		}

		internal static ScriptableObject CreateRaw(Type type)
		{
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			Serialization.FillEmpty(instance, 0);
			return instance;
		}

		internal void Enable()
		{
			Messages.Call(this, "Awake");
			Messages.Call(this, "OnEnable");
		}
	}
}
