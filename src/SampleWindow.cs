/*
 * Window that, after the base Awake runs, wires its close button to Close and another button to a
 * debug log; its open and close hooks do nothing.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class SampleWindow : WindowBase
{
    [SerializeField]
    private Button closeButton;

    [SerializeField]
    private Button someButton;
   
    protected override void Awake()
    {
        base.Awake();
        closeButton.onClick.AddListener(Close);
        someButton.onClick.AddListener(ButtonClick);
    }

    private void ButtonClick()
    {
        Debug.Log("Button click!");
    }

    public override void OnOpen()
    {
    }

    public override void OnClose()
    {
    }
}
