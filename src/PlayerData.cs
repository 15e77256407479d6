/*
 * Stores per-player custom data as a JSON object and lets other code register named serializers
 * that fill or read their key on save and load. Registrations are static and shared by all
 * players, while each player's PlayerData component keeps its own currentData. Serialize writes
 * each registered serializer's output into currentData and returns that object. Deserialize adopts
 * the loaded object and feeds each registered deserializer its value.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using JetBrains.Annotations;
using UnityEngine;
using Prime31;

public class PlayerData : PlayerStored {
	public delegate T SerializatorDelegate<out T> (Player _player);

	public delegate void DeserializatorDelegate<in T> (Player _player, T _data);

	private class Serializator {
		public readonly SerializatorDelegate<object> Serialize;
		public readonly DeserializatorDelegate<object> Deserialize;

		public Serializator (SerializatorDelegate<object> _serialize, DeserializatorDelegate<object> _deserialize) {
			Serialize   = _serialize;
			Deserialize = _deserialize;
		}
	}

	public const string NameShort = "cdt";
	public const string NameFull = "Custom Data";

	private static readonly Dictionary<string, Serializator> CustomSerializers = new Dictionary<string, Serializator> ();

	public static bool SerializationSubscribe<T> (string _key, SerializatorDelegate<T> _onSerialize,
		DeserializatorDelegate<T> _onDeserialize) {
		// The first registration for a key wins; later ones get false and change nothing.
		if (CustomSerializers.ContainsKey (_key)) {
			return false;
		}

		var _wrapOnSerialize = _onSerialize != null
			? (SerializatorDelegate<object>) ((_player) => _onSerialize (_player))
			: null;

		var _wrapOnDeserialize = _onDeserialize != null
			? (DeserializatorDelegate<object>) ((_player, _data) => _onDeserialize (_player, _data.Cast<T> ()))
			: null;

		CustomSerializers.Add (_key, new Serializator (_wrapOnSerialize, _wrapOnDeserialize));

		return true;
	}

	public static void SerializationUnsubscribe (string _key) {
		CustomSerializers.Remove (_key);
	}

	private JsonObject currentData = new JsonObject ();

	protected static PlayerData Get (Player _player = null) {
		if (_player == null)
			_player = Player.Current;

		return _player.GetComponent<PlayerData> ();
	}

	public static void ClearData (string _key = null, Player _player = null) {
		var _playerData = Get (_player);
		if (_playerData == null)
			return;

		if (_key != null) {
			_playerData.currentData.Remove (_key);
		} else {
			_playerData.currentData.Clear ();
		}
	}

	[CanBeNull]
	public static T Get<T> (string _key, bool _refresh = false, Player _player = null) {
		if (_player == null)
			_player = Player.Current;

		var _playerData = Get (_player);
		if (_playerData == null)
			return default (T);

		// Without refresh, the last stored value is read. With refresh, a registered serializer is
		// called live and its result is returned without being stored.
		if (!_refresh) {
			return JSONHelper.Get (_playerData.currentData, _key, default (T));
		}

		var _serializator = CustomSerializers.ContainsKey (_key) ? CustomSerializers[_key] : null;
		return _serializator != null
			? (_serializator.Serialize (_player)).Cast<T> ()
			: JSONHelper.Get (_playerData.currentData, _key, default (T));
	}

	public static void Set (string _key, object _object, Player _player = null) {
		var _playerData = Get (_player);
		if (_playerData == null)
			return;

		// If the key also has a registered serializer, that serializer overwrites this value at
		// the next Serialize.
		_playerData.currentData[_key] = _object;
	}

	public override JsonObject Serialize () {
		foreach (var _customSerializer in CustomSerializers) {
			if (_customSerializer.Value.Serialize != null) {
				// Writes into currentData in place, so the returned object is the same one Get
				// reads from.
				currentData.Replace(_customSerializer.Key, _customSerializer.Value.Serialize (Player));
				
			}

		}

		return currentData;

	}

	public override void Deserialize (JsonObject _data) {
		currentData = _data;

		foreach (var _customSerializer in CustomSerializers) {
			if (_customSerializer.Value.Deserialize != null) {
				// A deserializer gets null when the loaded data is null or lacks its key.
				// Deserializers run before currentData falls back to an empty object.
				_customSerializer.Value.Deserialize (Player,
					_data != null && _data.ContainsKey (_customSerializer.Key)
						? _data[_customSerializer.Key]
						: null);
			}
		}

		if (currentData == null)
			currentData = new JsonObject ();
	}
}
