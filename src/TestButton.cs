/*
 * Deactivates its own GameObject as soon as it awakes.
 */
using Mimenia.SDK;
using UnityEngine;
using Mimenia.SDK.Items;

public class TestButton : MonoBehaviour {

   public void Awake()
    {
        gameObject.SetActive(false);
    }
}
