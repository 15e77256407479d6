/*
 * Holds all child plugin objects inactive until the first player load finishes, then activates
 * them once; the handler unsubscribes itself, so later loads leave them alone.
 */
using UnityEngine;

namespace Mimenia.SDK.Plugins
{
    public class PluginManager : MonoBehaviour
    {
        void Awake()
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
                transform.GetChild(i).gameObject.SetActive(false);

            Player.OnAfterLoaded += OnAfterLoaded;
        }

        void OnAfterLoaded(Player pPlayer, bool isFirst)
        {
            Player.OnAfterLoaded -= OnAfterLoaded;
            for (int i = transform.childCount - 1; i >= 0; i--)
                transform.GetChild(i).gameObject.SetActive(true);
        }
    }
}
