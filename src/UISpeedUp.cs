/*
 * UISpeedUp hooks its button to SpeedUp before the base Awake runs. UISpeedUpButton keeps the most
 * recently enabled instance in Current and raises OnShow or OnHide as it is enabled or disabled.
 */
using System;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class UISpeedUp : WindowBase {
	[SerializeField]
	private Button speedUpButton;

	private void SpeedUp()
	{
	}

	protected override void Awake()
	{
		speedUpButton.onClick.AddListener(SpeedUp);
		base.Awake();
	}
}

public class UISpeedUpButton : MonoBehaviour
{
	public static UISpeedUpButton Current { get; private set; }

	public static Action OnShow;
	public static Action OnHide;

	void OnEnable()
	{
		Current = this;
		OnShow.Execute();
	}

	void OnDisable()
	{
		Current = null;
		OnHide.Execute();
	}
}
