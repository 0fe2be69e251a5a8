// Stand-in for the Heyzap ad SDK (HeyzapAds, HZIncentivizedAd, HZInterstitialAd), which can't be
// had here. No ad network is reached: ads are logged, and a shown rewarded ad reports "show" at
// once and "hide" after two seconds of unscaled time.
using System.Collections;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        static bool started;

        public static void Start(string publisherId, int flags)
        {
            if (started)
            {
                Debug.Log("Heyzap: already started");
                return;
            }
            started = true;
            Debug.Log("Heyzap: started (publisher " + publisherId + ", flags " + flags + ")");
        }

        public static void ShowMediationTestSuite()
        {
            Debug.Log("Heyzap: mediation test suite shown");
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        /// <summary>
        /// Test knob: while set, fetches find no ad.
        /// </summary>
        public static bool noFill;

        const string adTag = "default";
        const float adDuration = 2f;

        static AdDisplayListener listener;
        static bool fetched;

        /// <summary>
        /// Replaces the listener set before.
        /// </summary>
        public static void SetDisplayListener(AdDisplayListener l)
        {
            listener = l;
        }

        public static void Fetch()
        {
            if (noFill)
            {
                Debug.Log("Heyzap: incentivized ad fetch, no fill");
                return;
            }
            fetched = true;
            Debug.Log("Heyzap: incentivized ad fetched");
        }

        public static bool IsAvailable()
        {
            return fetched && !noFill;
        }

        /// <summary>
        /// Consumes the fetched ad; without one it only logs.
        /// </summary>
        public static void Show()
        {
            if (!IsAvailable())
            {
                Debug.Log("Heyzap: no incentivized ad to show");
                return;
            }
            fetched = false;
            Debug.Log("Heyzap: incentivized ad shown");
            if (listener != null)
            {
                listener("show", adTag);
            }
            AdTimer timer = new GameObject("HZIncentivizedAd").AddComponent<AdTimer>();
            timer.StartCoroutine(timer.Run());
        }

        /// <summary>
        /// Ends the shown ad after adDuration seconds of unscaled time, then destroys itself.
        /// </summary>
        private class AdTimer : MonoBehaviour
        {
            public IEnumerator Run()
            {
                float elapsed = 0f;
                while (elapsed < adDuration)
                {
                    yield return null;
                    elapsed += Time.unscaledDeltaTime;
                }
                Debug.Log("Heyzap: incentivized ad hidden");
                if (listener != null)
                {
                    listener("hide", adTag);
                }
                Destroy(gameObject);
            }
        }
    }

    public static class HZInterstitialAd
    {
        public static void Show()
        {
            Debug.Log("Heyzap: interstitial ad shown");
        }
    }
}
