/*
 * Fetches a rewarded Heyzap ad on creation, shows it once available, then destroys itself. Update
 * waits 1.5 unscaled seconds, then polls availability until the 3.5-second window ends; either way
 * the button's loading state ends. A display listener set in Start pauses time and sound while the
 * ad shows and grants the reward when it hides.
 */
using System;
using UnityEngine;
using Heyzap;
using BraroLia;

public class GBNHZshowReward : MonoBehaviour {

    public GameObject btn;
    public int rewardType;
    bool isPause = false;

    float t = 0,
        loadtime = 3.5f,
        updatetime= 10000;
	
    private void Awake()
    {
        loadtime = 3.5f;
        updatetime = 10000f;
        ShowReward();
    }

    void GetReward()
    {
        btn.GetComponent<GBNHZbtnReward>().onShow.Invoke();
        // Only rewardType 0 pays money, while every type invokes the button's onShow.
        if (rewardType == 0) {
            MainManager.Instance.RewardMoney();

            LANRIDORFlurry.Instance.pSetEventStr("Gold Earned Shop");
        }
    }

    void Start ()
    {
        HZIncentivizedAd.AdDisplayListener listener = delegate (string adState, string adTag)
        {
            if (adState.Equals("show"))
            {
                PauseOn();
            }
            if (adState.Equals("hide"))
            {
                PauseOff();
                GetReward();
            }
        };
        HZIncentivizedAd.SetDisplayListener(listener);
    }

    /// <summary>
    /// Remembers a pause that was already on, so PauseOff puts timeScale back to 0 instead of
    /// resuming.
    /// </summary>
    void PauseOn()
    {
        if (Time.timeScale == 0)
        {
            isPause = true;
        }
        Time.timeScale = 0;
        AudioListener.volume = 0;
    }

    void PauseOff()
    {
        Time.timeScale = 1;
        if (isPause) { Time.timeScale = 0; isPause = false; }
        AudioListener.volume = 1;
    }

    public void ShowReward()
    {
        t = loadtime;
        HZIncentivizedAd.Fetch();
    }

    void Update () {

        t -= Time.unscaledDeltaTime;

        if (t < (loadtime-1.5f))
        {
            if (t < 0)
            {
                btn.GetComponent<GBNHZbtnReward>().EndLoading();
                Destroy(gameObject);
            }
            if (HZIncentivizedAd.IsAvailable())
            {
                t = updatetime;
                HZIncentivizedAd.Show();
                btn.GetComponent<GBNHZbtnReward>().EndLoading();
                Destroy(gameObject);
            }
        }
	}
}
