using System.Collections;
using System.Collections.Generic;
using Heyzap;
using UnityEngine;

namespace EVLATO
{
    /// <summary>
    /// Interstitials by place name: every GBNHZinit.GetRate(name)-th call of Show(name) shows one
    /// after GBNHZinit.GetDelay(name) seconds. Also keeps the cross-promo and video buttons in step
    /// with the cloud settings.
    /// </summary>
    public class GBNHZshow : MonoBehaviour
    {
        private static GBNHZshow _instance;
        public static GBNHZshow Instance { get { if (_instance == null) _instance = FindObjectOfType<GBNHZshow>(); return _instance; } }

        public GameObject btnCrosspromo;
        public GameObject btnYoutube;

        readonly Dictionary<string, int> callCounts = new Dictionary<string, int>();

        public void Show(string name)
        {
            int rate = GBNHZinit.GetRate(name);
            if (rate <= 0) return;

            int count;
            callCounts.TryGetValue(name, out count);
            count++;
            callCounts[name] = count;
            if (count % rate == 0)
                StartCoroutine(ShowAfterDelay(GBNHZinit.GetDelay(name)));
        }

        IEnumerator ShowAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            HZInterstitialAd.Show();
        }

        public void UpdateButtonsState()
        {
            btnCrosspromo.SetActive(GBNHZinit.IsCrosspromoEnabled());
            btnYoutube.SetActive(GBNHZinit.IsYoutubeEnabled());
        }
    }
}
