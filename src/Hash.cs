/*
 * Animator name hashes, computed once when the class loads, so Animator calls can take these ints
 * instead of hashing strings each time.
 */
using UnityEngine;

/// <summary>
/// Animator state hashes of farm animals.
/// </summary>
public static class Hash
{
	public static readonly int idMove = Animator.StringToHash("Move");
	public static readonly int idIdle = Animator.StringToHash("Idle");
	public static readonly int idIdle1 = Animator.StringToHash("Idle1");
	public static readonly int idIdle2 = Animator.StringToHash("Idle2");
	public static readonly int idIdle3 = Animator.StringToHash("Idle3");
}
