/*
 * Gives the TownUnit on every entity view and UI target of the owner this Speed, then completes at
 * once.
 */
using UnityEngine;

// Sets speed of all target's TownUnit component.
public class TutorialActionUnitSpeed : Mimenia.SDK.Tutorial.TutorialAction {
	public const string Name = "Misc/UnitSetSpeed";
	public float Speed = 1f;
	
	protected override void Begin() {
		foreach (Mimenia.SDK.Entities.EntityBase o in Owner.Targets) {
			Apply(o.ViewGameObject);
		}
		foreach (GameObject o in Owner.UITargets) {
			Apply(o);
		}
		Complete();
	}

	private void Apply(GameObject _object) {
		// Null objects and objects without a TownUnit are skipped silently.
		if (_object == null)
			return;
		TownUnit unit = _object.GetComponent<TownUnit>();
		if (unit == null)
			return;
		unit.Speed = Speed;
	}
}
