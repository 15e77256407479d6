using System;
using UnityEngine;

[Flags]
public enum PlatformTypes
{
    Android = 1 << 0,
    iOS = 1 << 1,
};

public class Plugin : MonoBehaviour
{
    [SerializeField]
    [BitMask(typeof(PlatformTypes))]
    private PlatformTypes platforms;

    void Awake()
    {
        var platformMask = (int)platforms;

#if UNITY_ANDROID
        bool platformFit = (platformMask & (int)PlatformTypes.Android) > 0;
#elif UNITY_IOS
        bool platformFit = (platformMask & (int)PlatformTypes.iOS) > 0;
#else
        bool platformFit = false;
#endif

        if (!platformFit)
            Destroy(gameObject);
    }
}
