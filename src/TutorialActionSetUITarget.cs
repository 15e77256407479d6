/*
 * Replaces the UI target list with the Data array, null slots included, and refreshes the camera
 * restrictions to match.
 */
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Tutorial;


public class TutorialActionSetUITarget : TutorialAction
{
	public const string Name = "Targets/UISelect";
	public const string Description = "Указывает элемент интерфейса в качетсве цели.";

	public GameObject[] Data = new GameObject[1];

	protected override void Begin()
	{
		Owner.UITargets.Clear();
		Owner.UITargets.AddRange(Data);
		GameCamera.UpdateRestrictions();
		Complete();
	}
}
