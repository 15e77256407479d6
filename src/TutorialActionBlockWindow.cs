/*
 * Blocks one window type for the running tutorial. Begin hooks a static CanOpen handler onto the
 * window found by type; the handler shows the block message and refuses opening. A null type
 * removes the block. The state is static, so only one window is blocked at a time. When the
 * tutorial that set the block ends, the handler is unhooked.
 */
using System;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary>
/// Блокирует доступ к выбранному окну.
/// </summary>
public class TutorialActionBlockWindow: TutorialAction
{
	public const string Name = "Windows/Block";
	private static WindowBase wnd;
	private static ITutorialStageController BlockOwner;
	private static StringLocale BlockMessage;

	[TypeSerialisedFilter(typeof(WindowBase))]
	public TypeSerialized Type;

	public StringLocale BlockText;
	static TutorialActionBlockWindow()
	{
		Tutorials.OnEnd += TutorialsOnOnEnd;
	}

	protected override void Begin()
	{
		if ((System.Type)Type != null)
		{
			BlockOwner = Root;
			BlockMessage = BlockText;

			// The previous window is unhooked before it is replaced, so only one window carries
			// the handler.
			if (wnd!=null) wnd.CanOpen -= CanOpen;
			wnd = GUIManager.Instance.GetWindow(Type);
			wnd.CanOpen += CanOpen;
		}
		else
		{
			BlockOwner = null;
			BlockMessage = null;

			if (wnd != null) wnd.CanOpen -= CanOpen;
			wnd = null;
		}
		Complete();
	}

	private static bool CanOpen()
	{
		SoaringText.instance.Init(BlockMessage);
		return false;
	}

	private static void TutorialsOnOnEnd(Tutorial _tutorial, int _i)
	{
		// Only the end of the tutorial that set the block removes it; other tutorials ending leave
		// it in place.
		if (BlockOwner != null && ReferenceEquals(BlockOwner, _tutorial))
		{
			if (wnd!=null) wnd.CanOpen -= CanOpen;
		}
	}
}
