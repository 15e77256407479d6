// Stand-in for the ClockStone Audio Toolkit (AudioController, AudioObject, AudioCategory, AudioItem,
// PoolableReference): nothing is heard, Play returns no AudioObject, category volumes are kept (a change is logged).
using System.Collections.Generic;
using UnityEngine;

public class AudioItem
{
	public string Name;
}

public class AudioCategory
{
	public string Name;
	public float Volume = 1f;
	public AudioItem[] AudioItems;
}

public class AudioObject : MonoBehaviour
{
	public bool stopAfterFadeOut = true;

	public bool IsPlaying()
	{
		return false;
	}

	public void Stop()
	{
	}

	public void FadeOut(float fadeOutLength)
	{
	}
}

public class PoolableReference<T> where T : Object
{
	private readonly T reference;

	public PoolableReference(T reference)
	{
		this.reference = reference;
	}

	public T Get()
	{
		return reference != null ? reference : null;
	}
}

public static class AudioController
{
	private static readonly Dictionary<string, AudioCategory> categories = new Dictionary<string, AudioCategory>();

	/// <summary>
	/// The audio setup of the scene is not here: every category holds one blank item named after it.
	/// </summary>
	public static AudioCategory GetCategory(string name)
	{
		AudioCategory category;
		if (!categories.TryGetValue(name, out category))
		{
			category = new AudioCategory { Name = name, AudioItems = new[] { new AudioItem { Name = name } } };
			categories[name] = category;
		}
		return category;
	}

	public static void SetCategoryVolume(string name, float volume)
	{
		if (GetCategory(name).Volume != volume)
			Debug.Log("Audio: " + name + " volume " + volume);
		GetCategory(name).Volume = volume;
	}

	public static AudioObject Play(string audioID)
	{
		return null;
	}

	public static AudioObject Play(string audioID, Transform parentObj)
	{
		return null;
	}

	public static AudioObject Play(string audioID, Vector3 worldPosition)
	{
		return null;
	}

	public static AudioObject PlayMusic(string audioID)
	{
		return null;
	}

	public static bool StopMusic(float fadeOut)
	{
		return false;
	}
}
