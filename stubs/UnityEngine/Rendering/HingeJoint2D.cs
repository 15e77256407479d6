// Stand-in of the Unity engine: UnityEngine.HingeJoint2D (the motor flag is kept; no physics).
namespace UnityEngine
{
	public sealed class HingeJoint2D : Behaviour
	{
		public bool useMotor { get; set; }
	}
}
