/*
 * Drives the Animator found under the entity's view. A state change is looked up in the settings
 * by index and played by name, and the parameter setters pass straight through to the Animator.
 * The animator is fetched when the view is enabled, including from inactive children, and every
 * call is skipped while there is no view.
 */
using Mimenia.SDK.Tools;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
	[RequireComponent (typeof(Animator))]
	public class ComponentAnimatorData : ComponentDataBase<ComponentAnimator, ComponentAnimatorSettings>
	{
		private Animator animator;

		protected override void OnInit ()
		{
			base.OnInit ();
		}

		public override void OnViewEnable (EntityView _viewObject)
		{
			base.OnViewEnable (_viewObject);

			animator = _viewObject.GetComponentInChildren<Animator>(true);
		}

		public override void OnStateChanged(byte _stateIndex)
		{
			if (View == null) { return; }

			// An index with no matching state is ignored.
			var state = Settings[_stateIndex];
			if (state == null) { return; }

			SwitchToState(state.Value.Name);
		}

		public void SwitchToState(string _animName)
		{
			if (View == null) { return; }
			animator.Play(_animName);
		}

		public void SetTrigger(string _trigger)
		{
			if (View != null)
			{
				animator.SetTrigger(_trigger);
			}
		}

		public void SetFloat(string _name, float _value)
		{
			if (View != null)
			{
				animator.SetFloat(_name, _value);
			}
		}

		public void SetInteger(string _name, int _value)
		{
			if (View != null)
			{
				animator.SetInteger(_name, _value);
			}
		}

		public void SetBool(string _name, bool _value)
		{
			if (View != null)
			{
				animator.SetBool(_name, _value);
			}
		}
	}
}
