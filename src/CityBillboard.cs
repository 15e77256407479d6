/*
 * Stores the player's city name, saves and loads it through PlayerData under "cityname", and draws
 * it on a TextMesh. Awake subscribes the serializer, loads the active player's value, draws it and
 * only then sets Instance. SetCityName stores a new name, raises OnNameChanged and redraws, and
 * every redraw raises OnNameLoad. An empty stored name shows the localized default.
 */
using System;
using Mimenia.SDK;
using Prime31;
using UnityEngine;

public class CityBillboard : MonoBehaviour
{
	[SerializeField]
	private TextMesh text;

	public static CityBillboard Instance;

	public static Action<string> OnNameLoad;

	public static Action<string> OnNameChanged;

	public float DefaultCharacterSize = 0.12f;

	public float MaxCharacterSize = 0.25f;

	private static string _cityName = string.Empty;

	public string CityName
	{
		get
		{
			return (_cityName.Length <= 0) ? Language.Get("city_name", new string[0]) : _cityName;
		}
	}

	public static bool IsDefaultName
	{
		get
		{
			return _cityName.Length == 0;
		}
	}

	public void SetCityName(string name)
	{
		// Names that are empty or only spaces are ignored, so the previous name stays.
		string withoutSpaces = name.Replace(" ", string.Empty);
		if (withoutSpaces.Length < 1)
		{
			return;
		}
		_cityName = name;
		OnNameChanged.Execute(_cityName);
		SetNameForBillboard(CityName);
	}

	/// <summary>
	/// Greedy word wrap: a word joins the line while the running length, counting one space per
	/// word, stays within max. With max 8, "New Saint Petersburg" gives "New", "Saint" and
	/// "Petersburg" on three lines, each with a trailing space.
	/// </summary>
	private static string SplitString(string[] split, int max)
	{
		string result = string.Empty;
		int lineLength = 0;
		foreach (string word in split)
		{
			if (lineLength + word.Length <= max)
			{
				result = result + word + " ";
				lineLength += word.Length + 1;
			}
			else
			{
				lineLength = word.Length + 1;
				result = result + "\r\n" + word + " ";
			}
		}
		return result;
	}

	private void SetNameForBillboard(string input)
	{
		if (input.Length > 7 && input.Contains(" "))
		{
			this.text.characterSize = this.DefaultCharacterSize;
			string[] words = input.Split(new char[]
			{
				' '
			});
			this.text.text = ((words.Length != 2) ? CityBillboard.SplitString(words, 8) : input.Replace(" ", "\r\n"));
		}
		else
		{
			// Short or single-word names are sized to fit as 0.9 / length, capped at
			// MaxCharacterSize, so "Rome" gets 0.225 and "Ny" is capped at 0.25 by default.
			float? fittedSize = new float?(0.9f / input.Length);
			this.text.characterSize = ((fittedSize.Value >= this.MaxCharacterSize) ? this.MaxCharacterSize : 0.9f / input.Length);
			this.text.text = input;
		}
		OnNameLoad.Execute(this.CityName);
	}

	private JsonObject Serialize(Player _player)
	{
		return new JsonObject
		{
			{
				"cityname",
				_cityName
			}
		};
	}

	private void Deserialize(Player _player, JsonObject _jsonObject)
	{
		// The name is the home city's: a visited player's data leaves it as it is.
		if (_player.IsCurrent())
			_cityName = JSONHelper.Get<string>(_jsonObject, "cityname", string.Empty);
	}

	private void Awake()
	{
		PlayerData.SerializationSubscribe("cityname", new PlayerData.SerializatorDelegate<JsonObject>(this.Serialize), new PlayerData.DeserializatorDelegate<JsonObject>(this.Deserialize));
		this.Deserialize(Player.Active, PlayerData.Get<JsonObject>("cityname", false, Player.Active));
		this.SetNameForBillboard(CityName);
		CityBillboard.Instance = this;
	}
}
