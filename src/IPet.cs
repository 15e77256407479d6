/*
 * Holds a pet's sprite and name, both set in the inspector.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using UnityEngine;
using Mimenia.SDK.Entities;
using UnityEngine.UI;

public class IPet : MonoBehaviour {

    [SerializeField]
    public Sprite Image;

    [SerializeField]
    public string Name;
}
