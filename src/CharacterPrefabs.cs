/*
 * Registry of characters, each with a name, portrait and prefab. It also runs in edit mode, so
 * Instance is set by OnEnable even outside play mode. It supplies name lists for popups and maps a
 * portrait to its prefab or a prefab to its portrait.
 */
using UnityEngine;

/// <summary>
/// Префабы персонажах предоставляемых интерфейсом.
/// </summary>
[ExecuteInEditMode]
public class CharacterPrefabs : MonoBehaviour
{
	[System.Serializable]
	public class Character
	{
		public string Name;
		public Sprite Portrait;
		public GameObject Prefab;
	}

	public static CharacterPrefabs Instance;

	public Character[] Prefabs = new Character[0];

    public string[] GetNames()
    {
        string[] names = new string[Prefabs.Length];
        for (int i = Prefabs.Length - 1; i >= 0; --i)
        {
            names[i] = Prefabs[i].Name;
        }

        return names;
    }

    /// <summary>
    /// Index 0 is "Default" and index i is Prefabs[i - 1]. Example: prefabs A, B give ["Default",
    /// "A", "B"].
    /// </summary>
    public string[] GetNamesWithNull()
    {
        string[] names = new string[Prefabs.Length + 1];
        string[] namesSlice = GetNames();

        names[0] = "Default";
        for (int i = names.Length - 1; i >= 1; --i)
        {
            names[i] = namesSlice[i - 1];
        }

        return names;
    }

	void OnEnable()
	{
		Instance = this;
	}

	/// <summary>
	/// Returns the prefab of the first entry whose portrait matches, or null. The overload below
	/// does the reverse.
	/// </summary>
	public GameObject GetPrefab(Sprite _sprite)
	{
		int index = Prefabs.IndexOf(t => t.Portrait == _sprite);
		return index >= 0 ? Prefabs[index].Prefab : null;
	}

	public Sprite GetPrefab(GameObject _prefab)
	{
		int index = Prefabs.IndexOf(t => t.Prefab == _prefab);
		return index >= 0 ? Prefabs[index].Portrait : null;
	}
}
