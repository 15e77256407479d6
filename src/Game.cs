/*
 * Component that fixes the build platform as Android in a constant; its Awake does nothing.
 */
using System.Security.Cryptography;

using Mimenia.SDK.Items;

using Prime31;

using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class Game : MonoBehaviour
{
	public const PlatformTypes platform = PlatformTypes.Android;

	void Awake()
	{

	}
}
