/*
 * A MonoBehaviour with no members of its own.
 */
using Prime31;
using UnityEngine;

public class StoreKitEventListener : MonoBehaviour {
}
