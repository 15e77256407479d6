/*
 * Opens the assigned window whenever the start button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;


public class Polo : MonoBehaviour
{
    public Button StartButton;
    public Mimenia.SDK.GUI.WindowBase window;

    public void Awake()
    {
        StartButton.onClick.AddListener(ShowWindow);
    }

    void ShowWindow()
    {
        window.Open();
    }
}
