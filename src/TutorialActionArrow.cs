/*
 * Tutorial action that points the player at the owning stage's targets. Begin first hides any
 * floating GUI on Root. Depending on ArrowMode, it then shows an arrow at the first entity or UI
 * target, or builds a hand path from one kind of target to the other or across targets of one
 * kind. It completes straight away in every mode, and Hide mode only clears. Set fills the fields
 * and returns the action for chaining.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialActionArrow: TutorialAction
{
	public enum Mode: byte
	{
		FirstEntity,
		FirstUI,
		UI2Entity,
		Entity2UI,
		Hide,
		UIs,
		Entities
	}

	public Mode ArrowMode;
	public float ArrowRotation;
	public Vector3 Side = Vector3.zero;

	protected override void Begin()
	{
		FloatingGUI.Hide(Root);
		switch (ArrowMode)
		{
			case Mode.FirstEntity:
				// Count and null are both checked, so an empty or missing first target simply
				// shows nothing.
				if (Owner.Targets.Count > 0 && Owner.Targets[0] != null)
					FloatingGUI.ArrowShow(Root, Owner.Targets[0].ViewObjectTransform, Side, ArrowRotation);
				break;
			case Mode.FirstUI:
				if (Owner.UITargets.Count > 0 && Owner.UITargets[0] != null)
					FloatingGUI.ArrowShow(Root, Owner.UITargets[0].transform, Side, ArrowRotation);
				break;
			case Mode.UI2Entity:
				// The hand starts at the first UI target and then visits each non-null entity;
				// entities are still appended when there is no first UI target.
				if (Owner.UITargets.Count > 0 && Owner.UITargets[0] != null)
					FloatingGUI.HandBegin(Root, Owner.UITargets[0].transform, Easing.easeInOutBack);

				foreach (var ent in Owner.Targets)
				{
					if (ent != null)
						FloatingGUI.HandAppend(Root, ent.ViewObjectTransform, Easing.easeInOutCirc);
				}

				break;
			case Mode.Entity2UI:
				if (Owner.Targets.Count > 0 && Owner.Targets[0] != null)
					FloatingGUI.HandBegin(Root, Owner.Targets[0].ViewObjectTransform);
				
				foreach (var ui in Owner.UITargets)
				{
					if (ui != null)
						FloatingGUI.HandAppend(Root, ui.transform);
				}

				break;

			// These two modes only append points, with no HandBegin call.
			case Mode.Entities:
				foreach (var ent in Owner.Targets)
				{
					if (ent != null)
						FloatingGUI.HandAppend(Root, ent.ViewObjectTransform, Easing.easeInOutCirc);
				}

				break;
			case Mode.UIs:
				foreach (var ui in Owner.UITargets)
				{
					if (ui != null)
						FloatingGUI.HandAppend(Root, ui.transform, Easing.easeInOutBack);
				}

				break;
		}
		Complete();
	}

	public const string Name = "Misc/Arrow";

	#region Setup
	/// <summary>
	/// Defaults give FirstEntity mode with a zero side offset and no rotation.
	/// </summary>
	public TutorialActionArrow Set(Mode _arrowMode = Mode.FirstEntity, Vector3 _side = default(Vector3), float _rotation = 0)
	{
		ArrowMode = _arrowMode;
		Side = _side;
		ArrowRotation = _rotation;
		return this;
	}
	#endregion Setup
}
