/*
 * Wraps rewarded video ads and keeps a per-day count in PlayerPrefs. REWARD_DATE holds midnight of
 * the current counting day, and REWARD_COUNT holds how many rewards were taken on it. Init clears
 * the coin-roulette flag and starts a new counting day when the date has moved on. SetRewardCount
 * raises the count, and IsAvailableReward checks it against DAILY_REWARD_COUNT. A separate flag
 * records whether the reward-ad alert popup was shown.
 */
using PriveLio;
using UnityEngine;
using System;

public static class RewardVideoAd
{
    static int DAILY_REWARD_COUNT = 5;
    static int DAY = 1;
    static string rewardDateKey = "REWARD_DATE";
    static string rewardCountKey = "REWARD_COUNT";
    
    

    private static bool isPossibleToCoinRoulette;

    public static void Init()
    {
        isPossibleToCoinRoulette = false;
        SetRewardDate();
    }

    public static bool IsPossibleToCoinRoulette()
    {
        return isPossibleToCoinRoulette;
    }


    public static bool IsPossibleToShowVideo()
    {
        // Needs some network reachability as well as the ad manager reporting a video ready.
        return Application.internetReachability != NetworkReachability.NotReachable && PriveLio.Context.AdManager.IsPossibleToShowVideo();
    }

    public static void SetPossibleToCoinRoulette(bool isPossible)
    {
        isPossibleToCoinRoulette = isPossible;
    }

    public static void ShowVideo(Action<bool> callback)
    {
        PriveLio.Context.AdManager.ShowVideo("rvzone", (result) =>
        {
            callback(result);
        });
    }

    public static void SetRewardCount()
    {
        // Same key as rewardCountKey.
        string key = "REWARD_COUNT";
        int reward_cnt = PlayerPrefs.GetInt(key, 0);
        reward_cnt++;

        PlayerPrefs.SetInt(key, reward_cnt);
        PlayerPrefs.Save();
    }

    static bool IsAvailableReward()
    {
        bool state = false;
        
        string reward_time = PlayerPrefs.GetString(rewardDateKey, "NONE");
        if (reward_time == "NONE")
        {
            
            state = true;
        }
        else
        {

            // Formatting now as midnight and parsing it back truncates to the start of today, so
            // the gap to the stored midnight is a whole number of days.
            DateTime currentDt = DateTime.Parse(DateTime.Now.ToString("yyyy/MM/dd 00:00:00"));
            DateTime rewardDt = DateTime.Parse(reward_time);

            TimeSpan timeSpan = currentDt - rewardDt;

            // On the same day a reward is allowed while the count is below the limit: 4 taken is
            // allowed, 5 is refused. On a later day SetRewardDate resets the count and the reward
            // is allowed.
            if (timeSpan.Days < DAY)
            {
                int reward_cnt = PlayerPrefs.GetInt(rewardCountKey, 0);
                if (reward_cnt < DAILY_REWARD_COUNT)
                {                    
                    state = true;

                }
            }
            else
            {
                SetRewardDate();
                
                state = true;
            }


        }
        
        return state;
    }

    private static void SetRewardDate()
    {
        string rewardDate = PlayerPrefs.GetString(rewardDateKey, "NONE");

        if (rewardDate == "NONE")
        {
            PlayerPrefs.SetInt(rewardCountKey, 0);
            PlayerPrefs.SetString(rewardDateKey, DateTime.Now.ToString("yyyy/MM/dd 00:00:00"));

            PlayerPrefs.Save();
        }        
        else
        {
            DateTime currentDt = DateTime.Parse(DateTime.Now.ToString("yyyy/MM/dd 00:00:00"));
            DateTime rewardDt = DateTime.Parse(rewardDate);

            TimeSpan timeSpan = currentDt - rewardDt;

            // Only a later day resets. A stored date in the future gives a negative span and keeps
            // the count.
            if (timeSpan.Days > 0)
            {
                PlayerPrefs.SetInt(rewardCountKey, 0);
                PlayerPrefs.SetString(rewardDateKey, DateTime.Now.ToString("yyyy/MM/dd 00:00:00"));

                PlayerPrefs.Save();
            }
        }
    }

    public static bool IsShowRewardAdAlertPopup()
    {
        bool state = false;
        // 0, the default, means the popup hasn't been shown yet.
        int show = PlayerPrefs.GetInt("REWARD_VIDEOAD_POPUP", 0);
        if(show == 0)
        {
            state = true;
        }

        return state;
    }

    public static void SetShowRewardAdAlertPopup()
    {
        PlayerPrefs.SetInt("REWARD_VIDEOAD_POPUP", 1);
        PlayerPrefs.Save();
    }
}
