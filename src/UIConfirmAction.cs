using System;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A yes/no question. Either answer closes the window and runs its action, if any.
/// </summary>
public class UIConfirmAction : WindowBase
{
	public static UIConfirmAction Instance;

	[SerializeField]
	private Text text;
	[SerializeField]
	private Button yesButton;
	[SerializeField]
	private Button noButton;

	private Action onYes;
	private Action onNo;

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
		yesButton.onClick.AddListener(() => Answer(onYes));
		noButton.onClick.AddListener(() => Answer(onNo));
	}

	public void Init(Action _onYes, Action _onNo, string _textTag)
	{
		onYes = _onYes;
		onNo = _onNo;
		text.text = Language.Get(_textTag);
	}

	private void Answer(Action _action)
	{
		Close();
		if (_action != null)
			_action();
	}
}
