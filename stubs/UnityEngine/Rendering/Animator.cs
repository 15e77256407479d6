// Stand-in of the Unity engine: UnityEngine.Animator (keeps the state and parameters it is given, animates nothing; the
// events of a state's clip run when the state is entered).
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		// The clips of the controller's states, each named as its state.
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public static int StringToHash(string name)
		{
			int hash = 0;
			foreach (char c in name)
				hash = hash * 31 + c;
			return hash;
		}

		// The controller's states are not known here, so every state is taken to exist.
		public bool HasState(int layerIndex, int stateID)
		{
			return true;
		}

		private string state;

		// Entering a state runs its clip at once: the clip's events call their functions on the object (a state
		// played again while it plays is not entered again).
		public void Play(string stateName)
		{
			if (stateName == state)
				return;
			state = stateName;
			AnimationClip clip = runtimeAnimatorController != null ? System.Array.Find(runtimeAnimatorController.animationClips, c => c.name == stateName) : null;
			if (clip != null)
				foreach (AnimationEvent animationEvent in clip.events)
					gameObject.SendMessage(animationEvent.functionName, null, SendMessageOptions.DontRequireReceiver);
		}

		public void CrossFade(string stateName, float normalizedTransitionDuration)
		{
			Play(stateName);
		}

		public void CrossFade(int stateHashName, float normalizedTransitionDuration)
		{
		}

		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration)
		{
			Play(stateName);
		}

		public void SetTrigger(string name)
		{
			parameters[name] = true;
		}

		public void ResetTrigger(string name)
		{
			parameters[name] = false;
		}

		public void SetBool(string name, bool value)
		{
			parameters[name] = value;
		}

		public void SetFloat(string name, float value)
		{
			parameters[name] = value;
		}

		public void SetInteger(string name, int value)
		{
			parameters[name] = value;
		}

		public bool GetBool(string name)
		{
			return parameters.TryGetValue(name, out object value) && value is bool b && b;
		}

		public float GetFloat(string name)
		{
			return parameters.TryGetValue(name, out object value) && value is float f ? f : 0f;
		}

		public int GetInteger(string name)
		{
			return parameters.TryGetValue(name, out object value) && value is int i ? i : 0;
		}
	}
}
