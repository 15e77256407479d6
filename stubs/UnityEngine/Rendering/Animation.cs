// Stand-in of the Unity engine: UnityEngine.Animation, AnimationClip, AnimationEvent and AnimationState (values kept, nothing animated).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
	}

	public sealed class AnimationEvent
	{
		public string functionName { get; set; }
	}

	public sealed class AnimationState
	{
		public bool enabled { get; set; }

		public float speed { get; set; } = 1f;

		public float normalizedTime { get; set; }
	}

	public sealed class Animation : Behaviour
	{
		private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public bool playAutomatically { get; set; } = true;

		public AnimationState this[string name]
		{
			get { return states.TryGetValue(name, out AnimationState state) ? state : null; }
		}

		/// <summary>
		/// The clip is ignored here and only an empty state is made, unlike Unity, which keeps the
		/// clip.
		/// </summary>
		public void AddClip(AnimationClip clip, string newName)
		{
			states[newName] = new AnimationState();
		}

		/// <summary>
		/// CrossFade does nothing here; Unity fades the named animation in.
		/// </summary>
		public void CrossFade(string animation)
		{
		}
	}
}
