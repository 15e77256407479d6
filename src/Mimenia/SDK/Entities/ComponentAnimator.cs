/*
 * Declares the animator component, pairing its settings and data types, with short name ANIM.
 */
using Mimenia.SDK.Entities.Items;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
	[ComponentUpdate(UpdateEvent.Noone)]
	public class ComponentAnimator : ComponentBase<ComponentAnimatorSettings, ComponentAnimatorData>
	{
		public override string NameShort() { return "ANIM"; }
		public override string NameFull() { return "Animator"; }
	}
}
