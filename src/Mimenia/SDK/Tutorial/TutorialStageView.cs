using UnityEngine;

namespace Mimenia.SDK.Tutorial
{
	/// <summary>
	/// Класс предназначен для отслеживания факта удаления визуализации этапа обучения
	/// </summary>
	[ExecuteInEditMode]
	public class TutorialStageView : MonoBehaviour
	{
		[System.NonSerializedAttribute] public	bool			IsDestroyed;
		public			TutorialStage	Target;
		public			Transform		Transform;
		public			int				SiblingIndex;
	}
}
