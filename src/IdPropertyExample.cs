using UnityEngine;

public class IdPropertyExample : MonoBehaviour {
	[Id(typeof(UnitDatabase))]
	public int id;

	// Use this for initialization
	void Start () {
		print(DataManager.units[id].name);
	}
}
