// Stand-in of the Unity engine: Instantiate and the field rules of Unity's serializer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal struct Pose
	{
		public Vector3 position;
		public Quaternion rotation;

		public Pose(Vector3 position, Quaternion rotation)
		{
			this.position = position;
			this.rotation = rotation;
		}
	}

	internal static class Cloner
	{
		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Pose? pose)
		{
			if (Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is ScriptableObject asset)
			{
				ScriptableObject clone = ScriptableObject.CreateRaw(asset.GetType());
				Serialization.CopyFields(asset, clone, new Dictionary<Object, Object>(), 0);
				clone.name = asset.name + "(Clone)";
				clone.Enable();
				return clone;
			}
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = original.ShallowClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(source, map);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (!(pair.Key is Component from) || from is Transform)
					continue;
				Component to = (Component)pair.Value;
				to.hideFlags = from.hideFlags;
				if (from is Behaviour behaviour)
					((Behaviour)to).m_Enabled = behaviour.m_Enabled;
				Serialization.CopyFields(from, to, map, 0);
			}
			Transform t = root.transform, s = source.transform;
			t.Attach(parent);
			if (pose.HasValue)
			{
				t.position = pose.Value.position;
				t.rotation = pose.Value.rotation;
			}
			else if (parent == null || worldPositionStays)
			{
				t.position = s.position;
				t.rotation = s.rotation;
				t.localScale = parent == null ? s.lossyScale : Vector3.Scale(s.lossyScale, new Vector3(1f / parent.lossyScale.x, 1f / parent.lossyScale.y, 1f / parent.lossyScale.z));
			}
			if (root.activeInHierarchy)
				root.HierarchyActiveChanged(true);
			return map[original];
		}

		private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, false, source.transform is RectTransform);
			copy.m_ActiveSelf = source.m_ActiveSelf;
			copy.layer = source.layer;
			copy.hideFlags = source.hideFlags;
			copy.transform.CopyFrom(source.transform);
			map[source] = copy;
			map[source.transform] = copy.transform;
			for (int i = 1; i < source.m_Components.Count; i++)
				map[source.m_Components[i]] = copy.AddComponentRaw(source.m_Components[i].GetType());
			foreach (Transform child in source.transform.m_Children)
				CloneTree(child.m_GameObject, map).transform.Attach(copy.transform);
			return copy;
		}
	}

	internal static class Serialization
	{
		/// <summary>
		/// Nested serializable classes are cut off sooner than in Unity, whose serializer allows 10
		/// levels.
		/// </summary>
		private const int MaxDepth = 7;
		private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();
		private static readonly Dictionary<Type, bool> s_Serializable = new Dictionary<Type, bool>();

		private static List<FieldInfo> Fields(Type type)
		{
			if (s_Fields.TryGetValue(type, out List<FieldInfo> fields))
				return fields;
			fields = new List<FieldInfo>();
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsNotSerialized || f.IsInitOnly)
						continue;
					if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
						continue;
					if (IsSerializable(f.FieldType))
						fields.Add(f);
				}
			}
			s_Fields[type] = fields;
			return fields;
		}

		private static bool IsEngineBase(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(ValueType);
		}

		private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		private static bool IsSerializable(Type t)
		{
			if (s_Serializable.TryGetValue(t, out bool result))
				return result;
			s_Serializable[t] = false;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				result = true;
			else if (t.IsArray || IsList(t))
			{
				Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				result = (!t.IsArray || t.GetArrayRank() == 1) && !element.IsArray && !IsList(element) && IsSerializable(element);
			}
			else if (t.Assembly == typeof(object).Assembly || t.IsAbstract || t.IsInterface || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t))
				result = false;
			else
				result = (t.IsValueType && t.Assembly == typeof(Object).Assembly) || t.IsDefined(typeof(SerializableAttribute), false);
			s_Serializable[t] = result;
			return result;
		}

		private static bool NeedsEmptyValue(Type t) => !t.IsValueType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t);

		public static void FillEmpty(object target, int depth)
		{
			if (depth > MaxDepth)
				return;
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				if (!NeedsEmptyValue(f.FieldType))
					continue;
				object value = f.GetValue(target);
				// A ScriptableObject made at runtime is not deserialized: a field of a serializable class stays null
				// (an entity's Quest until it takes one); its lists and arrays are given empty.
				if (value == null && depth == 0 && target is ScriptableObject && !f.FieldType.IsArray && !IsList(f.FieldType))
					continue;
				if (value == null)
					f.SetValue(target, Empty(f.FieldType, depth + 1));
				else if (value is Array array && NeedsEmptyValue(f.FieldType.GetElementType()))
				{
					for (int i = 0; i < array.Length; i++)
						if (array.GetValue(i) == null)
							array.SetValue(Empty(f.FieldType.GetElementType(), depth + 1), i);
				}
				else if (!(value is IList))
					FillEmpty(value, depth + 1);
			}
		}

		private static object Empty(Type t, int depth)
		{
			if (t.IsArray)
				return Array.CreateInstance(t.GetElementType(), 0);
			if (depth > MaxDepth)
				return null;
			object value = Create(t);
			if (!IsList(t))
				FillEmpty(value, depth);
			return value;
		}

		private static object Create(Type t)
		{
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				return RuntimeHelpers.GetUninitializedObject(t);
			try
			{
				return Activator.CreateInstance(t, true);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return RuntimeHelpers.GetUninitializedObject(t);
			}
		}

		public static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			if (source is ISerializationCallbackReceiver before)
				before.OnBeforeSerialize();
			foreach (FieldInfo f in Fields(source.GetType()))
				f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, depth));
			if (target is ISerializationCallbackReceiver after)
				after.OnAfterDeserialize();
		}

		private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
				return NeedsEmptyValue(type) ? Empty(type, depth + 1) : null;
			if (value is Object engineObject)
				return map.TryGetValue(engineObject, out Object mapped) ? mapped : engineObject;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string)
				return value;
			if (value is Array array)
			{
				Type element = t.GetElementType();
				Array copy = Array.CreateInstance(element, array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), element, map, depth), i);
				return copy;
			}
			if (value is IList list)
			{
				Type element = t.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list)
					copy.Add(CopyValue(item, element, map, depth));
				return copy;
			}
			if (depth >= MaxDepth)
				return t.IsValueType ? value : null;
			object clone = t.IsValueType ? value : Create(t);
			CopyFields(value, clone, map, depth + 1);
			return clone;
		}
	}
}
