/*
 * Polls every frame until the current player has loaded, then activates every wave object and
 * destroys this component, so the activation runs only once.
 */
using UnityEngine;
using Mimenia.SDK;

public class FoamLoadController : MonoBehaviour {

    public GameObject[] waves;

    void Update()
    {
        if (Mimenia.SDK.Player.Current.Loaded)
        {
            AfterLoad();
        }
    }

    void AfterLoad()
    {
        for(int i = 0; i < waves.Length; i++)
        {
            waves[i].SetActive(true);
        }
        Destroy(this);
    }
}
