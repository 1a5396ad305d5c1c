/*
 * Drives an overlay showing coin and star counters, the lucky spin button with its cooldown
 * countdown, and the special offer and holiday pack banners with their timers. OnEnterUIOveray
 * resets state, refreshes every element and subscribes to wallet item changes; OnLeaveUIOveray
 * removes that subscription, so the two calls must stay paired. Countdowns run as coroutines that
 * are started and stopped by name. Closing an auto-queued popup calls back into SetLuckySpin or
 * SetSpecialOffer to rebuild the view. HideOverlay and ShowOverlay slide the side items out and
 * back, and Update shows them again once hide requests stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;
using Data;
using Holoville.HOTween;

public class SettingOverlayHandler : MonoBehaviour, IUIOverlay, IHandlerBase {

    [SerializeField]UnityEngine.Camera cam;
    [SerializeField]GameObject curtain;

    public GameObject bottom;
    public TMPro.TextMeshPro coincount;
    public TMPro.TextMeshPro starcount;
    public TMPro.TextMeshPro dataSet;
    public TMPro.TextMeshPro luckySpinText;
    public TMPro.TextMeshPro specialOfferText;
    public TMPro.TextMeshPro holidayPackText;
    public BoxCollider luckySpin;
    public GameObject luckySpinLockSprite;
    public GameObject specialOffer;
    public GameObject holidayPack;

    public GameObject[] rightItem;
    public GameObject[] leftItem;

    /// <summary>
    /// Local positions captured in Awake, index-matched to rightItem and leftItem. The restore and
    /// slide code both rely on them, so the item arrays must not change length after Awake.
    /// </summary>
    private Vector3[] orgRightItemPos;
    private Vector3[] orgLeftItemPos;

    /// <summary>
    /// isHide and hideTime form a timeout: HideOverlay must keep being called, or Update shows the
    /// overlay again 0.1 seconds after the last call.
    /// </summary>
    private bool isHide;
    private float hideTime;
    private Sequence seq;

    void Awake()
    {
        orgRightItemPos = new Vector3[rightItem.Length];
        for(int i = 0, max = rightItem.Length ; i < max ; ++i)
        {
            orgRightItemPos[i] = rightItem[i].transform.localPosition;
        }

        orgLeftItemPos = new Vector3[leftItem.Length];
        for (int i = 0, max = leftItem.Length; i < max; ++i)
        {
            orgLeftItemPos[i] = leftItem[i].transform.localPosition;
        }
    }

    public void DoDataExchange()
    {
        
    }

    public void OnEnterUIOveray(object param)
    {
        BunnyBannerAnchor.SetBottomPosition(bottom);

        // Kills any slide tween still running so it cannot move items after SetItemPosition snaps
        // them back below.
        if(seq != null)
            HOTween.Kill(seq);

        hideTime = 0;
        isHide = false;

        SetText();
        SetStarCount();
        SetItemPosition();
        SetLuckySpin();
        SetSpecialOffer(true);


        if (Profile.IsEnableCheat)
        {
            dataSet.gameObject.SetActive(true);
            dataSet.text = string.Format("DataSet : {0}", DataContainer<Data.Root>.GetPostfix());
        }
        else
            dataSet.gameObject.SetActive(false);

        // Removed again in OnLeaveUIOveray; entering twice without leaving registers the handler
        // twice.
        PriveLio.Wallet.itemChangedCallback += OnChangedItem;
    }

    public void OnLeaveUIOveray()
    {
        PriveLio.Wallet.itemChangedCallback -= OnChangedItem;
    }

    void SetLuckySpin()
    {
        // Stopping by name only affects coroutines started with the same string, which is how
        // every timer here is started. This prevents duplicate countdowns on re-entry.
        StopCoroutine("CoStartTimer");

        // Index 18 is the nineteenth level of the first package, matching the locked label below.
        if (DataContainer<Data.Root>.Data.packages[0].levels[18].record.isClear)
        {
            StartCoroutine("CoStartTimer");
            luckySpinLockSprite.SetActive(false);
            luckySpin.enabled = true;
        }
        else
        {
            luckySpinLockSprite.SetActive(true);
            luckySpinText.text = "Win LV.19";
            luckySpin.enabled = false;
        }
    }

    IEnumerator CoStartTimer()
    {
        DateTime rewardTime = new DateTime();
        // If the stored string is missing or unparsable, rewardTime stays DateTime.MinValue, the
        // remaining time is negative, and the button reads Spin! at once.
        DateTime.TryParse(PlayerPrefs.GetString("SPIN_REWARD_TIME"), out rewardTime);

        TimeSpan remain = rewardTime - DateTime.Now;

        while (remain.TotalSeconds > 0)
        {
            remain = rewardTime - DateTime.Now;
            luckySpinText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remain.Hours, remain.Minutes, remain.Seconds); ;
            yield return new WaitForSeconds(1f);
        }

        luckySpinText.text = "Spin!";

        // Director.isOpenSpin stops this countdown from queueing the spin popup again. It is set
        // here and by OnClickLuckySpin, and closing the popup re-runs SetLuckySpin to restart the
        // countdown.
        if(!Director.isOpenSpin && !Scene.IsPopupOpen("LuckySpinPopup"))
        {
            Director.isOpenSpin = true;

            Scene.QueuePopup("LuckySpinPopup", null, (result) =>
            {
                SetLuckySpin();
            });
        }
    }

    void SetSpecialOffer(bool isShowPopup)
    {
        specialOffer.SetActive(false);
        holidayPack.SetActive(false);

        StopCoroutine("CoStartSpecialOfferTimer");
        StopCoroutine("CoStartHolidayPackTimer");

        //스페셜 팩이 최초 띄우기
        if (Wallet.GetItemCount("specialoffer1") < 1 && !DataContainer<Data.Root>.Data.userdata.record.isOpendSpecialOffer)
        {
            // The offer becomes eligible when isFirstCoinPoor is false or the current level number
            // is 15 or more. It then gets a three-day window, which is saved before the popup is
            // queued.
            if(DataContainer<Data.Root>.Data.userdata.record.isFirstCoinPoor == false ||
                DataContainer<Data.Root>.Data.currentLevel.levelNumber >= 15)
            {
                DataContainer<Data.Root>.Data.userdata.record.isOpendSpecialOffer = true;
                DataContainer<Data.Root>.Data.userdata.record.specialOfferImpressionTime = DateTime.Now.AddDays(3).ToString("yyyy/MM/dd HH:mm:ss");
                DataContainer<Data.Root>.Data.userdata.SaveContext();

                BunnyPopAlarm.RegisterSpecialOfferAlarm();

                Scene.QueuePopup("SpecialOfferPopup", null, (isClose) =>
                {
                    // Re-running with false refreshes the banner without letting the holiday pack
                    // popup chain from this close.
                    SetSpecialOffer(false);
                });
            }
        }

        DateTime impressionTime = new DateTime();
        DateTime.TryParse(DataContainer<Data.Root>.Data.userdata.record.specialOfferImpressionTime, out impressionTime);

        // Example: an impression time three days ahead leaves about 72 hours, so the banner shows.
        // Once that time passes, or if the item is owned, the else branch is tried instead.
        TimeSpan remain = impressionTime - DateTime.Now;

        //스페셜 오퍼가 보일떄
        if (Wallet.GetItemCount("specialoffer1") <= 0 && remain.TotalSeconds > 0) {
            specialOffer.SetActive(true);
            StartCoroutine("CoStartSpecialOfferTimer");
        }
        else if(isShowPopup && DataContainer<Data.Root>.Data.userdata.record.isOpendSpecialOffer)
        {
            // The holiday popup is queued once, tracked by isOpendHolidayPack. Its close calls
            // back with true, which no longer re-queues it because the flag is already saved.
            if(!DataContainer<Data.Root>.Data.userdata.record.isOpendHolidayPack)
            {
                DataContainer<Data.Root>.Data.userdata.record.isOpendHolidayPack = true;
                DataContainer<Data.Root>.Data.userdata.SaveContext();

                BunnyPopAlarm.RegisterXmasPackAlarm();

                Scene.QueuePopup("HolidayPackPopup", null, (isClose) =>
                {
                    SetSpecialOffer(true);
                });
            }

            if (!DataContainer<Data.Root>.Data.userdata.record.isBuyHolidayPack)
            {
                // The window runs from December 5 to December 26 of the current year, both at
                // midnight, and is compared with today's date inclusively.
                DateTime christmasStart = DateTime.Parse(DateTime.Today.Year + "/12/05");
                DateTime christmasEnd = DateTime.Parse(DateTime.Today.Year + "/12/26");

                DateTime today = DateTime.Today;
                if(christmasStart <= today && today <= christmasEnd)
                {
                    holidayPack.SetActive(true);
                    StartCoroutine("CoStartHolidayPackTimer");
                }
            }
        }
    }

    IEnumerator CoStartSpecialOfferTimer()
    {
        DateTime impressionTime = new DateTime();
        DateTime.TryParse(DataContainer<Data.Root>.Data.userdata.record.specialOfferImpressionTime, out impressionTime);
        TimeSpan remain = impressionTime - DateTime.Now;

        while (remain.TotalSeconds > 0)
        {
            remain = impressionTime - DateTime.Now;
            // TotalHours is cast so hours keep counting past a day: 2 days 3 h 4 m 5 s shows as
            // 51:04:05.
            specialOfferText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)remain.TotalHours, remain.Minutes, remain.Seconds);
            yield return new WaitForSeconds(1f);
        }

        specialOffer.SetActive(false);
    }

    IEnumerator CoStartHolidayPackTimer()
    {
        DateTime christmasStart = DateTime.Parse(DateTime.Today.Year + "/12/05");
        DateTime christmasEnd = DateTime.Parse(DateTime.Today.Year + "/12/26");

        // Counts down to midnight at the start of December 26, the same end bound SetSpecialOffer
        // checks.
        TimeSpan remain = christmasEnd - DateTime.Now;

        while (remain.TotalSeconds > 0)
        {
            remain = christmasEnd - DateTime.Now;
            holidayPackText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)remain.TotalHours, remain.Minutes, remain.Seconds);
            yield return new WaitForSeconds(1f);
        }

        holidayPack.SetActive(false);
    }

    void OnClickStore()
    {
        BMSoundHelper.Play("common_button", false);
        Scene.ShowPopup("StorePopup", null, (close) =>
        {
            int coinCount = Wallet.GetItemCount("coin");
            // After the store closes, a balance of 75 coins or fewer leads straight to the free
            // coins popup.
            if (coinCount <= 75)
            {
                Scene.ShowPopup("FreeCoinsPopup");
            }
        });
    }

    void OnClickSetting()
    {
        BMSoundHelper.Play("common_button", false);
        Scene.QueuePopup("SettingPopup", "Setting");
    }

    void OnClickLuckySpin()
    {
        BMSoundHelper.Play("common_button", false);
        // Stops the countdown and sets the flag so CoStartTimer cannot queue a second spin popup
        // while this one is pending.
        StopCoroutine("CoStartTimer");
        Director.isOpenSpin = true;

        Scene.QueuePopup("LuckySpinPopup", null, (result) =>
        {
            SetLuckySpin();
        });
    }

    void OnClickSpecialOffer()
    {
        BMSoundHelper.Play("common_button", false);
        StopCoroutine("CoStartSpecialOfferTimer");
        Scene.QueuePopup("SpecialOfferPopup", null, (result) =>
        {
            SetSpecialOffer(false);
        });
    }

    void OnClickHolidayPack()
    {
        BMSoundHelper.Play("common_button", false);
        StopCoroutine("CoStartSpecialOfferTimer");

        Scene.QueuePopup("HolidayPackPopup", null, (result) =>
        {
            SetSpecialOffer(true);
        });
    }

    void OnClickDataSet()
    {
        // Toggles between data sets A and B and reloads, then refreshes the star count and asks
        // LevelSceneHandler to refresh.
        if (DataContainer<Data.Root>.GetPostfix() == "A")
            DataContainer<Data.Root>.SetPostfix("B");
        else
            DataContainer<Data.Root>.SetPostfix("A");

        DataContainer<Data.Root>.Reload();

        dataSet.text = string.Format("DataSet : {0}", DataContainer<Data.Root>.GetPostfix());
        SetStarCount();
        Scene.SendMessage<LevelSceneHandler>("Refresh");
    }

    void OnChangedItem(InventoryItem item, int count)
    {
        SetText();
    }

    //성능상에 중요할수도 있기때문에 이벤트가 올때만 바꿔줌
    void SetText()
    {
        int coinCount = Wallet.GetItemCount("coin");
        // The #,### format renders zero as an empty string, hence the explicit 0. For example,
        // 1234567 becomes 1,234,567.
        coincount.text = coinCount == 0 ? "0" : string.Format("{0:#,###}", coinCount);
    }

    void SetStarCount()
    {
        int starCount = DataContainer<Data.Root>.Data.StarCount();
        starcount.text = starCount == 0 ? "0" : string.Format("{0:#,###}", starCount);
    }

    void SetItemPosition()
    {
        // Snaps items to their cached positions so a slide left mid-way on an earlier visit does
        // not carry over.
        for (int i = 0, max = rightItem.Length; i < max; ++i)
        {
            rightItem[i].transform.localPosition = orgRightItemPos[i];
        }

        for (int i = 0, max = leftItem.Length; i < max; ++i)
        {
            leftItem[i].transform.localPosition = orgLeftItemPos[i];
        }        
    }

    public void ShowOverlay()
    {
        // Only acts while hidden, so repeated calls do not restart the slide-in.
        if (isHide == false)
            return;

        if (seq != null)
            HOTween.Kill(seq);

        isHide = false;

        seq = new Sequence(
            new SequenceParms().OnComplete(() =>
            {

            }));

        for (int i = 0, max = rightItem.Length; i < max; ++i)
        {
            seq.Insert(0f, HOTween.To(rightItem[i].transform, 0.5f, "localPosition", orgRightItemPos[i]));
        }

        for (int i = 0, max = leftItem.Length; i < max; ++i)
        {
            seq.Insert(0f, HOTween.To(leftItem[i].transform, 0.5f, "localPosition", orgLeftItemPos[i]));
        }

        seq.Play();
    }

    void Update()
    {
        if(isHide)
        {
            // Because HideOverlay resets hideTime on each call, this reaches 0.1 seconds only
            // after hide requests stop.
            hideTime += Time.deltaTime;
            if (hideTime >= 0.1f)
                ShowOverlay();
        }
    }

    public void HideOverlay()
    {
        // Reset before the early return so that calls made while already hidden extend the hidden
        // period.
        hideTime = 0;

        if (isHide == true)
            return;

        isHide = true;

        if (seq != null)
        {
            HOTween.Kill(seq);
        }

        seq = new Sequence(
            new SequenceParms().OnComplete(() =>
            {

            }));

        for (int i = 0 ,max = rightItem.Length; i < max; ++i)
        {
            // Over 0.5 seconds, right items slide 10 units right of their cached positions and
            // left items 10 units left. ShowOverlay tweens them back to the cached positions.
            seq.Insert(0f, HOTween.To(rightItem[i].transform, 0.5f, "localPosition", orgRightItemPos[i] + new Vector3(10, 0, 0)));
        }

        for (int i = 0 ,max = leftItem.Length; i < max; ++i)
        {
            seq.Insert(0f, HOTween.To(leftItem[i].transform, 0.5f, "localPosition", orgLeftItemPos[i] + new Vector3(-10, 0, 0)));
        }

        seq.Play();
    }
}
