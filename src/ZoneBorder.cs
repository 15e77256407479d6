/*
 * Turns the serialized transform's object on and off along with this component.
 */
using UnityEngine;

public class ZoneBorder : MonoBehaviour
{
	[HideInInspector]
	[SerializeField]
	private Transform trans;

	private void OnEnable()
	{
		this.trans.gameObject.SetActive(true);
	}

	private void OnDisable()
	{
		this.trans.gameObject.SetActive(false);
	}
}
