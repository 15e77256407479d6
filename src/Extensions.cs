using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tools;
using Prime31;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Project-wide helpers: safe event calls, conversions of JSON values, collection and vector shortcuts.
/// </summary>
public static class Extensions
{
	/// <summary>
	/// How the results of all subscribers of a Func event are combined.
	/// </summary>
	public enum FuncMode
	{
		All,
		Any
	}

	public enum ProducerType
	{
		Everything,
		Entity,
		SpawnZone
	}

	/// <summary>
	/// A placed producer of an item: an entity or a clicker spawn zone.
	/// </summary>
	public class ProducerInfo
	{
		public ProducerType Type;
		public GameObject Object;
	}

	#region Execute
	/// <summary>
	/// Calls every subscriber; a subscriber that throws is logged and the others still run.
	/// </summary>
	private static void Invoke(Delegate _event, params object[] _args)
	{
		if (_event == null)
			return;
		foreach (var handler in _event.GetInvocationList())
		{
			try
			{
				handler.DynamicInvoke(_args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}
	}

	private static bool InvokeFunc(Delegate _event, FuncMode _mode, bool _default, params object[] _args)
	{
		if (_event == null)
			return _default;
		bool result = _mode == FuncMode.All;
		foreach (var handler in _event.GetInvocationList())
		{
			bool value;
			try
			{
				value = (bool)handler.DynamicInvoke(_args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
				continue;
			}
			result = _mode == FuncMode.All ? result && value : result || value;
		}
		return result;
	}

	public static void Execute(this Action _event)
	{
		Invoke(_event);
	}

	public static void Execute<T1>(this Action<T1> _event, T1 _arg1)
	{
		Invoke(_event, _arg1);
	}

	public static void Execute<T1, T2>(this Action<T1, T2> _event, T1 _arg1, T2 _arg2)
	{
		Invoke(_event, _arg1, _arg2);
	}

	public static bool Execute<T1>(this Func<T1, bool> _event, T1 _arg1, FuncMode _mode, bool _default)
	{
		return InvokeFunc(_event, _mode, _default, _arg1);
	}

	public static bool Execute<T1, T2>(this Func<T1, T2, bool> _event, T1 _arg1, T2 _arg2, FuncMode _mode, bool _default)
	{
		return InvokeFunc(_event, _mode, _default, _arg1, _arg2);
	}
	#endregion

	#region Conversion
	/// <summary>
	/// Converts a (JSON) value to T: numbers of any kind and strings are converted, enums are read
	/// from numbers or names; null or an unconvertible value gives the default.
	/// </summary>
	public static T Cast<T>(this object _value, T _default = default(T))
	{
		if (_value == null)
			return _default;
		if (_value is T)
			return (T)_value;
		var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
		try
		{
			if (type.IsEnum)
			{
				var name = _value as string;
				return (T)(name != null
					? Enum.Parse(type, name)
					: Enum.ToObject(type, Convert.ChangeType(_value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture)));
			}
			if (_value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
				return (T)Convert.ChangeType(_value, type, CultureInfo.InvariantCulture);
		}
		catch (Exception e)
		{
			if (!(e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException))
				throw;
		}
		return _default;
	}

	public static T CastNew<T>(this object _value) where T : new()
	{
		return _value is T ? (T)_value : new T();
	}

	public static T GetStaticFieldValue<T>(this Type _type, string _name)
	{
		var field = _type.GetField(_name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
		return field != null ? field.GetValue(null).Cast(default(T)) : default(T);
	}

	public static bool CheckFlag<T>(this T _value, T _flag) where T : struct, Enum
	{
		return (Convert.ToInt64(_value) & Convert.ToInt64(_flag)) != 0;
	}

	public static string SecToTime(this int _seconds)
	{
		return Clocks.SecToTime(_seconds);
	}

	public static string Localize(this string _tag)
	{
		return Language.Get(_tag);
	}

	/// <summary>
	/// Localized text with its first letter in upper case.
	/// </summary>
	public static string CapitalLocalize(this string _tag)
	{
		var text = Language.Get(_tag);
		return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text.Substring(1);
	}

	public static void SetDirtySafe(this Object _object)
	{
	}

	public static Item InstanceItem(ItemData _data, int _count)
	{
		return new Item(_data, _count);
	}
	#endregion

	#region Collections
	public static T GetRandom<T>(this IList<T> _list, T _default = default(T))
	{
		return _list == null || _list.Count == 0 ? _default : _list[Random.Range(0, _list.Count)];
	}

	public static List<T> Shuffle<T>(this List<T> _list)
	{
		for (int i = _list.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			var tmp = _list[i];
			_list[i] = _list[j];
			_list[j] = tmp;
		}
		return _list;
	}

	public static bool AddOnce<T>(this List<T> _list, T _item)
	{
		if (_list.Contains(_item))
			return false;
		_list.Add(_item);
		return true;
	}

	public static bool IsInRange<T>(this IList<T> _list, int _index)
	{
		return _list != null && _index >= 0 && _index < _list.Count;
	}

	public static T Get<T>(this IList<T> _list, int _index, T _default = default(T))
	{
		return _list.IsInRange(_index) ? _list[_index] : _default;
	}

	public static T First<T>(this IEnumerable<T> _list, T _default = default(T))
	{
		if (_list != null)
		{
			foreach (var item in _list)
				return item;
		}
		return _default;
	}

	public static int CountSafe<T>(this ICollection<T> _list)
	{
		return _list == null ? 0 : _list.Count;
	}

	public static int IndexOf<T>(this T[] _array, T _item)
	{
		return Array.IndexOf(_array, _item);
	}

	public static int IndexOf<T>(this IList<T> _list, Func<T, bool> _match)
	{
		for (int i = 0; i < _list.Count; i++)
		{
			if (_match(_list[i]))
				return i;
		}
		return -1;
	}

	public static bool Contains<T>(this T[] _array, T _item)
	{
		return Array.IndexOf(_array, _item) >= 0;
	}

	public static bool Contains<T>(this IEnumerable<T> _list, Func<T, bool> _match)
	{
		foreach (var item in _list)
		{
			if (_match(item))
				return true;
		}
		return false;
	}

	public static List<T> ToList<T>(this List<T> _list)
	{
		return new List<T>(_list);
	}

	public static List<TValue> ToList<TKey, TValue>(this Dictionary<TKey, TValue>.ValueCollection _values)
	{
		return new List<TValue>(_values);
	}

	public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> _dict, TKey _key, TValue _default = default(TValue))
	{
		TValue value;
		return _key != null && _dict.TryGetValue(_key, out value) ? value : _default;
	}

	public static TValue GetOrNew<TKey, TValue>(this IDictionary<TKey, TValue> _dict, TKey _key) where TValue : new()
	{
		TValue value;
		if (!_dict.TryGetValue(_key, out value))
			_dict.Add(_key, value = new TValue());
		return value;
	}

	public static int Request(this IDictionary<string, int> _dict, string _key)
	{
		return _dict.GetOrDefault(_key);
	}

	public static void Replace<TKey, TValue>(this IDictionary<TKey, TValue> _dict, TKey _key, TValue _value)
	{
		_dict[_key] = _value;
	}
	#endregion

	#region Vectors
	public static Vector3 Abs(this Vector3 _v)
	{
		return new Vector3(Mathf.Abs(_v.x), Mathf.Abs(_v.y), Mathf.Abs(_v.z));
	}

	public static Vector3 Ceil(this Vector3 _v)
	{
		return new Vector3(Mathf.Ceil(_v.x), Mathf.Ceil(_v.y), Mathf.Ceil(_v.z));
	}

	public static Vector3 CeilXZ(this Vector3 _v)
	{
		return new Vector3(Mathf.Ceil(_v.x), _v.y, Mathf.Ceil(_v.z));
	}

	public static Vector2 xz(this Vector3 _v)
	{
		return new Vector2(_v.x, _v.z);
	}

	/// <summary>
	/// The x and z components each scaled by a random factor in [min, max]; y is 0.
	/// </summary>
	public static Vector3 RandomXZ(this Vector3 _v, float _min, float _max)
	{
		return new Vector3(_v.x * Random.Range(_min, _max), 0, _v.z * Random.Range(_min, _max));
	}

	/// <summary>
	/// A point of the x-z plane: x and y of the vector each scaled by a random factor in [min, max].
	/// </summary>
	public static Vector3 RandomXZ(this Vector2 _v, float _min, float _max)
	{
		return new Vector3(_v.x * Random.Range(_min, _max), 0, _v.y * Random.Range(_min, _max));
	}

	public static Vector2 RandomXY(this Vector2 _v, float _min, float _max)
	{
		return new Vector2(_v.x * Random.Range(_min, _max), _v.y * Random.Range(_min, _max));
	}

	public static Vector3 RandomXYZ(this Vector3 _v, float _min, float _max)
	{
		return new Vector3(_v.x * Random.Range(_min, _max), _v.y * Random.Range(_min, _max), _v.z * Random.Range(_min, _max));
	}

	public static bool IsInside(this Vector3 _position, Bounds _bounds)
	{
		var d = (_position - _bounds.center).Abs();
		var half = _bounds.size * 0.5f;
		return d.x <= half.x && d.y <= half.y && d.z <= half.z;
	}

	/// <summary>
	/// Position on a polyline of points at t in [0, 1].
	/// </summary>
	public static Vector3 Lerp(Vector3[] _points, float _t)
	{
		if (_points == null || _points.Length == 0)
			return Vector3.zero;
		if (_points.Length == 1)
			return _points[0];
		float scaled = Mathf.Clamp01(_t) * (_points.Length - 1);
		int i = Mathf.Min((int)scaled, _points.Length - 2);
		return Vector3.Lerp(_points[i], _points[i + 1], scaled - i);
	}

	public static JsonObject SerializeXZ(this Vector3 _v)
	{
		return new JsonObject { { "x", _v.x }, { "z", _v.z } };
	}

	public static Vector3 DeserializeAsVector3(this JsonObject _data)
	{
		return new Vector3(_data.Get("x", 0f), 0, _data.Get("z", 0f));
	}

	/// <summary>
	/// World centre of the collider.
	/// </summary>
	public static Vector3 GetPoint(this BoxCollider _collider)
	{
		return _collider.transform.TransformPoint(_collider.center);
	}

	/// <summary>
	/// Random point inside the collider (x and z) in world space; with useScale the collider's transform
	/// scale applies. With local or a given transform the point is expressed in that transform's space
	/// (the collider's parent by default).
	/// </summary>
	public static Vector3 GetRandomPoint(this BoxCollider _collider, bool useScale = false, bool local = false, Transform localScale = null)
	{
		var size = _collider.size;
		var point = _collider.center + new Vector3(size.x * Random.Range(-0.5f, 0.5f), 0, size.z * Random.Range(-0.5f, 0.5f));
		var world = useScale ? _collider.transform.TransformPoint(point) : _collider.transform.position + point;
		return localScale != null || local ? (localScale ?? _collider.transform.parent).InverseTransformPoint(world) : world;
	}

	/// <summary>
	/// Texture coordinates of the sprite (the whole texture).
	/// </summary>
	public static Rect UVs(this Sprite _sprite)
	{
		return new Rect(0, 0, 1, 1);
	}
	#endregion

	#region Game
	public static Coroutine CallTimeout(this MonoBehaviour _owner, Action _action, float _seconds)
	{
		return _owner.StartCoroutine(Timeout(_action, _seconds));
	}

	private static IEnumerator Timeout(Action _action, float _seconds)
	{
		yield return new WaitForSeconds(_seconds);
		_action();
	}

	/// <summary>
	/// Placed entities of the current player and clicker spawn zones that produce the item.
	/// </summary>
	public static List<ProducerInfo> GetProducers(this Item _item, ProducerType _type = ProducerType.Everything)
	{
		var result = new List<ProducerInfo>();
		if (_item == null)
			return result;
		if (_type != ProducerType.SpawnZone)
		{
			foreach (var entity in Player.Current.Entities.GetEntities())
			{
				if (entity.ViewGameObject != null && _item.Data.GetRecipe(entity.EntityData) != null)
					result.Add(new ProducerInfo { Type = ProducerType.Entity, Object = entity.ViewGameObject });
			}
		}
		if (_type != ProducerType.Entity && ClickerManager.Instance != null)
		{
			foreach (var clicker in ClickerManager.Instance.GetProducer(_item.id))
			{
				foreach (var area in ClickerManager.Instance.GetSpawner(clicker))
					result.Add(new ProducerInfo { Type = ProducerType.SpawnZone, Object = area.gameObject });
			}
		}
		return result;
	}

	/// <summary>
	/// Entities of the database that can produce the item.
	/// </summary>
	public static List<EntityData> GetProducerTypes(this Item _item)
	{
		var result = new List<EntityData>();
		if (_item == null || _item.Data == null)
			return result;
		foreach (EntityData entity in EntityDatabase.instance.entries)
		{
			if (_item.Data.GetRecipe(entity) != null)
				result.Add(entity);
		}
		return result;
	}
	#endregion
}
