/*
 * Vote prompt window. Show opens it through the window manager and wires the vote button to run
 * the given callback, open the app link and close the window. OnClose removes both buttons'
 * listeners, so a later Show does not stack extra handlers.
 */

using Mimenia.SDK.GUI;
using UnityEngine;

public class UIVoteInterface : WindowBase
{
	[SerializeField]
	private UnityEngine.UI.Button closeButton;
	[SerializeField]
	private UnityEngine.UI.Button voteButton;

	public override void OnOpen()
	{
		closeButton.onClick.AddListener(() => Close( false));
	}

	public override void OnClose()
	{
		closeButton.onClick.RemoveAllListeners();
		voteButton.onClick.RemoveAllListeners();
	}

	public void LoadData(System.Action Vote)
	{
		Open();
		voteButton.onClick.AddListener(() =>
		{
			Vote.Invoke();
			Application.OpenURL(Mimenia.SDK.Config.BundleManager.AppLink());
			Close( false);
		});
	}

	public static void Show(System.Action Vote)
	{
		GUIManager.Instance.GetWindow<UIVoteInterface>().LoadData(Vote);
	}
}
