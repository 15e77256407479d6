/*
 * Removes this plugin's object at startup unless its platform mask shares a bit with the current
 * build platform from BundleManager.
 */
using Mimenia.SDK.Config;
using UnityEngine;

namespace Mimenia.SDK.Plugins
{
    public class Plugin : MonoBehaviour
    {
        [BitMask(typeof (PlatformTypes))]
        [SerializeField]
        PlatformTypes platforms;

        void Awake()
        {
            bool allow = ((int)platforms & (byte)BundleManager.platform) > 0;
            if (!allow)
            {
                gameObject.SetActive(false);
                Destroy(gameObject);
            }
        }
    }
}
