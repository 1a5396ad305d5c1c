/*
 * Runs a seven-day reward sequence. OnEnterPopup reads per-day claimed flags from PlayerPrefs and
 * stamps the current time under REWARD_TIME. It makes the first unclaimed day today and lays out
 * each DailyItem by its offset from today. The popup can only be left through the claim button:
 * CoDailyReward grants and saves today's reward, marks it claimed, flies five coins to the top
 * icon, then closes the popup itself.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using PriveLio;
using PriveLio.Diagnostics;

public class DailyItem : MonoBehaviour
{
    public GameObject item;
    public GameObject day;
    public GameObject today;

    public GameObject checkIcon;
    public GameObject curtain;
    public GameObject rewardBox;
    public GameObject rewardList;

    /// <summary>
    /// i is a day's offset from today. Negative means claimed (checkmark and curtain), 0 is today's
    /// highlight, 1 is the next day with its items shown, and 2 or more shows a box in place of the
    /// reward list.
    /// </summary>
    public void SetUI(int i)
    {
        if(i < 0)
        {
            item.SetActive(true);
            day.SetActive(true);
            today.SetActive(false);
            checkIcon.SetActive(true);
            curtain.SetActive(true);
            rewardBox.SetActive(false);
            rewardList.SetActive(true);
        }
        else if(i == 0)
        {
            item.SetActive(true);
            day.SetActive(false);
            today.SetActive(true);
            checkIcon.SetActive(false);
            curtain.SetActive(false);
            rewardBox.SetActive(false);
            rewardList.SetActive(true);
        }
        else if (i == 1)
        {
            item.SetActive(true);
            day.SetActive(true);
            today.SetActive(false);
            checkIcon.SetActive(false);
            curtain.SetActive(false);
            rewardBox.SetActive(false);
            rewardList.SetActive(true);
        }
        else
        {
            item.SetActive(false);
            day.SetActive(true);
            today.SetActive(false);
            checkIcon.SetActive(false);
            curtain.SetActive(false);
            rewardBox.SetActive(true);
            rewardList.SetActive(false);
        }
    }

    public void GetReward()
    {
        curtain.SetActive(true);
        checkIcon.SetActive(true);
    }
}

public class DailyPopupHandler : MonoBehaviour, IPopupWnd
{

    public DailyItem[] daily;

    public GameObject closeButton;
    public GameObject claimButton;

    public GameObject coinsRoot;
    public TextMeshPro coinText;

    public GameObject topCoinIcon;

    public GameObject[] coins;

    /// <summary>
    /// Seven "0"/"1" flags split from the comma-separated REWARD preference; "1" means claimed.
    /// </summary>
    string[] dailyRewardInfo;
    bool isCloseable;
    int coinCount = 0;
    /// <summary>
    /// Index of the first unclaimed day; it stays -1 until OnEnterPopup finds one.
    /// </summary>
    int today;

    public void DoDataExchange()
    {
    }


    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");

        
        // With no saved value every day starts unclaimed. The loop below reads seven entries.
        string rewardString = PlayerPrefs.GetString("REWARD", "0,0,0,0,0,0,0");
        PlayerPrefs.SetString("REWARD_TIME", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
        PlayerPrefs.Save();

        dailyRewardInfo = rewardString.Split(',');

        coinCount = Wallet.GetItemCount("coin");
        coinText.text = coinCount + string.Empty;

        today = -1;
        for(int i=0; i<7; ++i)
        {
            // The first unclaimed day becomes today. It is marked claimed and saved when its reward
            // is granted.
            if(today == -1 && dailyRewardInfo[i] == "0")
            {
                today = i;
                daily[i].SetUI(0);
                daily[i].transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            }
            else if(dailyRewardInfo[i] == "0")
            {
                // Later unclaimed days get their offset, so the day after today is 1 and the rest
                // are 2 or more.
                daily[i].SetUI(i - today);
                daily[i].transform.localScale = Vector3.one;
            }
            else
            {
                daily[i].SetUI(-1);
                daily[i].transform.localScale = Vector3.one;
            }
        }

        claimButton.SetActive(true);

        for (int i = 0; i < 5; ++i)
        {
            coins[i].SetActive(false);
        }

        // Close and escape are ignored until the claim finishes.
        isCloseable = false;
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
    }

    /// <summary>
    /// Rejoins the seven flags in order and saves them, the inverse of the split in OnEnterPopup.
    /// </summary>
    void SetDailyReward()
    {
        string rewardString = dailyRewardInfo[0];
        for (int i = 1; i < 7; ++i)
        {
            rewardString = rewardString + "," + dailyRewardInfo[i];
        }

        PlayerPrefs.SetString("REWARD", rewardString);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Example: day 2 gives 40 coins and one beam, and day 6 gives 100 coins plus one fire and one
    /// beam. An index above 6 grants nothing but still saves the wallet.
    /// </summary>
    void RewardItem(int day)
    {
        Debugger.Assert(day >= 0, "DailyPopupHandler day >= 0");

        switch (day)
        {
            case 0:
                Wallet.Gain("coin", 20, "daily");
                break;
            case 1:
                Wallet.Gain("coin", 30, "daily");
                Wallet.Gain("fire", 1, "daily");
                break;
            case 2:
                Wallet.Gain("coin", 40, "daily");
                Wallet.Gain("beam", 1, "daily");
                break;
            case 3:
                Wallet.Gain("coin", 60, "daily");                
                break;
            case 4:
                Wallet.Gain("coin", 70, "daily");                
                break;
            case 5:
                Wallet.Gain("coin", 80, "daily");                
                break;
            case 6:
                Wallet.Gain("coin", 100, "daily");
                Wallet.Gain("fire", 1, "daily");
                Wallet.Gain("beam", 1, "daily");
                break;
            default: break;
        }
        Wallet.Save();
    }

    void OnClickClaim()
    {
        BMSoundHelper.Play("common_button");
        StartCoroutine(CoDailyReward());

        // Hiding the button stops a second claim of the same day.
        claimButton.SetActive(false);
    }

    IEnumerator CoCoinText()
    {
        coinCount = Wallet.GetItemCount("coin");
        yield return new WaitForSeconds(1f);
        Director.textMeshEx.IncreaseNumberWithAnimation(coinText, coinCount, 0.5f);
    }

    IEnumerator CoDailyReward()
    {
        // The grant and its persistence happen before the first yield, so they finish in the
        // click's frame even if the animation is cut short.
        daily[today].GetReward();
        RewardItem(today);
        dailyRewardInfo[today] = "1";
        SetDailyReward();

        coinsRoot.transform.position = daily[today].item.transform.position;

        yield return new WaitForSeconds(0.2f);
        StartCoroutine(CoCoinText());
        Vector3[] path = new Vector3[3];
        for (int i = 0; i < 5; ++i)
        {
            coins[i].SetActive(true);
            // Coins start three units along negative z from the day's item. The path's first two
            // points take that depth, while the end keeps the icon's depth.
            coins[i].transform.position = daily[today].item.transform.position + Vector3.back * 3;

            path[0] = daily[today].item.transform.position;
            path[2] = topCoinIcon.transform.position;
            path[1] = new Vector3((path[0].x + path[2].x) / 2 - 2, (path[0].y + path[2].y) / 2, path[0].z);
            path[0].z = coins[i].transform.position.z;
            path[1].z = path[0].z;

            var parms = new TweenParms()
                        .Prop("position", new PlugVector3Path(path))
                        .OnComplete(() =>
                        {
                        });

            HOTween.To(coins[i].transform, 1.0f, parms);
            yield return new WaitForSeconds(0.1f);
            BMSoundHelper.Play("common_getcoin");
        }

        yield return new WaitForSeconds(1);
        for (int i = 0; i < 5; ++i)
        {
            coins[i].SetActive(false);
        }

        isCloseable = true;
        Scene.ClosePopup("DailyPopup");
    }

    void OnClickClose()
    {
        if (!isCloseable)
            return;

        BMSoundHelper.Play("common_button");
        Scene.ClosePopup("DailyPopup");
    }

    private void OnEscape()
    {
        if (!isCloseable)
            return;

        Scene.ClosePopup("DailyPopup");
    }
}
