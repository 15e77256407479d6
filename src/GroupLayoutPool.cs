using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of copies of one prefab under this object, for lists whose length changes. Elements are
/// reused by index or taken when free (inactive); a hidden pool frees all of them.
/// </summary>
public class GroupLayoutPool : MonoBehaviour
{
	[SerializeField]
	private GameObject prefab;

	private readonly List<GameObject> elements = new List<GameObject>();

	public List<GameObject> Elements
	{
		get { return elements; }
	}

	/// <summary>
	/// The element at the index, activated if asked; missing elements are created if asked, else
	/// the result is null.
	/// </summary>
	public GameObject getElement(int _index, bool _activate = true, bool _create = true)
	{
		while (_create && elements.Count <= _index)
			Add();
		if (_index < 0 || _index >= elements.Count)
			return null;
		if (_activate)
			elements[_index].SetActive(true);
		return elements[_index];
	}

	public GameObject getElement()
	{
		return Attach();
	}

	/// <summary>
	/// The first free element, or a new one, activated.
	/// </summary>
	public GameObject Attach()
	{
		var element = elements.Find(_element => !_element.activeSelf) ?? Add();
		element.SetActive(true);
		return element;
	}

	public void Clear()
	{
		foreach (var element in elements)
			element.SetActive(false);
	}

	private void OnDisable()
	{
		Clear();
	}

	private GameObject Add()
	{
		var element = Instantiate(prefab, transform, false);
		element.SetActive(false);
		elements.Add(element);
		return element;
	}
}
