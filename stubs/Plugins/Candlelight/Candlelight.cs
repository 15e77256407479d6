// Stand-in for Candlelight's Property Backing Field extension: the inspector attribute and the reflection helpers.
using System;
using System.Reflection;

namespace Candlelight
{
	/// <summary>
	/// Names the property an inspector goes through to set the field; it has no effect at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class PropertyBackingFieldAttribute : Attribute
	{
		public PropertyBackingFieldAttribute(Type providerType, string propertyName)
		{
			ProviderType = providerType;
			PropertyName = propertyName;
		}

		public Type ProviderType { get; private set; }
		public string PropertyName { get; private set; }
	}

	/// <summary>
	/// Field values by name, searched from the type up through its base types; a missing field or a value of
	/// another type gives default(T).
	/// </summary>
	public static class ObjectX
	{
		private const BindingFlags AnyStatic = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

		public static T GetFieldValue<T>(object obj, string fieldName, BindingFlags bindingAttr)
		{
			FieldInfo field = FindField(obj.GetType(), fieldName, bindingAttr);
			return field != null && field.GetValue(obj) is T value ? value : default(T);
		}

		public static T GetStaticFieldValue<T>(this Type type, string fieldName, BindingFlags bindingAttr = AnyStatic)
		{
			FieldInfo field = FindField(type, fieldName, bindingAttr);
			return field != null && field.GetValue(null) is T value ? value : default(T);
		}

		private static FieldInfo FindField(Type type, string fieldName, BindingFlags bindingAttr)
		{
			for (; type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(fieldName, bindingAttr | BindingFlags.DeclaredOnly);
				if (field != null)
					return field;
			}
			return null;
		}
	}
}
