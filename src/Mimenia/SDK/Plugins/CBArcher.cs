/*
 * Keeps one persistent object that counts down to an interstitial ad for players without a
 * purchase, and caches ads and more-apps pages. The shared static timer drives everything: 300
 * starts a fresh countdown, the range from 0 to -10 is when Update tries to show an ad, and -20
 * parks the countdown because Update ignores anything below -15. Showing an ad or finding a
 * purchase parks it; a failed cache or a missing ad restarts it.
 */
using ChartboostSDK;
using Mimenia.SDK.IAP;
using UnityEngine;


namespace Mimenia.SDK.Plugins
{
    public class CBArcher : MonoBehaviour
    {
        public static CBArcher instance;

        static float timer;

        void Awake()
        {
            // Any second copy is destroyed, so only the first survives scene loads.
            if (instance != null)
                DestroyImmediate(gameObject);
            else
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
            }
            // Runs for every copy, including one being destroyed, and resets the shared countdown.
            timer = deltatime;
        }

        void Start()
        {
            CacheMore();

            if (string.IsNullOrEmpty(BankAssets.Buyed()))
            {
                CacheImp();
            }
            else
            {
                timer = -20;
            }
        }

        public static bool Managed
        {
            get { return CBExternal.onBackPressed(); }
        }

        static float deltatime = 300;

        void Update()
        {
            if (timer < -15) return;

            timer -= Time.deltaTime;

            // An ad is shown only when BankAssets.Buyed() is empty and the player is at least
            // level 8; otherwise the countdown restarts. If ShowImp changes nothing, for example
            // when the SDK is not initialized, timer falls past -15 and counting stops.
            if (timer < 0 && timer > -10)
            {
                if (string.IsNullOrEmpty(BankAssets.Buyed()) && Player.Current.level >= 8)
                {
                    ShowImp();
                }
                else
                    timer = deltatime;
            }
        } // void Update

        public static void CacheImp()
        {
            if (!CBExternal.Initialized) return;
            if (!string.IsNullOrEmpty(BankAssets.Buyed())) return;
            timer = deltatime;
            Chartboost.cacheInterstitial(CBLocation.Default);
        } // void CacheImp

        public static void ShowImp()
        {
            if (!CBExternal.Initialized) return;
            if (!string.IsNullOrEmpty(BankAssets.Buyed()))
            {
                timer = -20;
                return;
            }

            if (Chartboost.hasInterstitial(CBLocation.Default))
            {
                timer = -20;
                Chartboost.showInterstitial(CBLocation.Default);
            }
            else
                CacheImp();
        } // void ShowImp

        public static bool MoreCached
        {
            get
            {
                if (!CBExternal.Initialized) return false;
                return Chartboost.hasMoreApps(CBLocation.Default);
            }
        }

        public static void CacheMore()
        {
            if (!CBExternal.Initialized) return;
            Chartboost.cacheMoreApps(CBLocation.Default);
        }

        public static void ShowMore()
        {
            if (!CBExternal.Initialized) return;
            Chartboost.showMoreApps(CBLocation.Default);
        }

        private void cachedImp(string pData)
        {
            Debug.Log("cached");
        }

        private void cachedFail(string pData)
        {
            Debug.Log("fail cache");
            timer = deltatime;
        }
    } // class CBArcher
} // namespace Mimenia.SDK.Plugins
