/*
 * Shows a one-item offer popup with the player's coin total and a countdown, sells that item
 * through the store service, and on success flies five coin sprites to a top icon before closing
 * itself. Entering the popup hides the coin sprites, fills the coin text and starts the countdown
 * coroutine. A click runs the purchase; its callback starts the coin animation, which starts the
 * animated coin text and ends by closing the popup. The isCloseable flag is shared by the click,
 * close and escape handlers, so nothing closes or buys again while a purchase or its animation is
 * running.
 */
using UnityEngine;
using System.Collections;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using TMPro;

/// <summary>
/// Special offer popup handler.
/// </summary>
public class SpecialOfferPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;

    public TextMeshPro coinCount;
    public TextMeshPro timerText;
    public tk2dSprite topItemIcon;

    public GameObject[] coins;

    bool isCloseable = false;
    

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");

        SetText();

        // Indexes 0 to 4 are used here and in CoCoinAnimation, so coins needs at least five
        // entries.
        for (var i = 0; i < 5; i++)
        {
            coins[i].gameObject.SetActive(false);
        }

        StartCoroutine("CoStartTimer");

        isCloseable = true;
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
    }

    IEnumerator CoStartTimer()
    {
        DateTime impressionTime = new DateTime();
        // If the stored string does not parse, impressionTime stays the default DateTime, remain
        // is negative, and the loop never runs, leaving timerText unchanged.
        DateTime.TryParse(DataContainer<Data.Root>.Data.userdata.record.specialOfferImpressionTime, out impressionTime);

        DateTime endTime = impressionTime;
        TimeSpan remain = endTime - DateTime.Now;

        while (remain.TotalSeconds > 0)
        {
            remain = endTime - DateTime.Now;
            // Hours come from TotalHours, so a span over a day keeps counting up, e.g. 26 h 5 m 9
            // s shows "26:05:09".
            timerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)remain.TotalHours, remain.Minutes, remain.Seconds);

            yield return new WaitForSeconds(1f);
        }
    }

    IEnumerator CoCoinText()
    {
        yield return new WaitForSeconds(1f);
        // Starts about 1.1 s into the animation, when the first coin's 1 s flight ends, and
        // animates the text to the wallet's current coin count.
        Director.textMeshEx.IncreaseNumberWithAnimation(coinCount, PriveLio.Wallet.GetItemCount("coin"), 0.5f);
    }

    public IEnumerator CoCoinAnimation()
    {
        yield return new WaitForSeconds(0.1f);

        StartCoroutine(CoCoinText());

        Vector3[] path = new Vector3[3];

        for (var i = 0; i < 5; i++)
        {
            coins[i].SetActive(true);
            coins[i].transform.localPosition = Vector3.zero;

            path[0] = coins[i].transform.position;
            path[2] = topItemIcon.transform.position;
            // The control point is the midpoint pulled 2 units left, e.g. start (0,0) and target
            // (4,6) give (0,3), which bends the curved path.
            path[1] = new Vector3((path[0].x + path[2].x) / 2 - 2f, (path[0].y + path[2].y) / 2, path[0].z);

            var parms = new TweenParms()
                .Prop("position", new PlugVector3Path(path, PathType.Curved))
                .OnComplete(() =>
                {
                    
                });

            HOTween.To(coins[i].transform, 1f, parms);

            // Coins launch 0.1 s apart, so the fifth starts about 0.4 s after the first.
            yield return new WaitForSeconds(0.1f);
            BMSoundHelper.Play("common_getcoin");

        }

        // This second covers the last coin's 1 s tween before all five are hidden.
        yield return new WaitForSeconds(1f);

        for (var i = 0; i < 5; i++)
        {
            coins[i].gameObject.SetActive(false);
        }

        isCloseable = true;

        // Closes with true, unlike the false passed by the close and escape handlers.
        Scene.ClosePopup("SpecialOfferPopup", true);
    }

    void OnClickItem()
    {
        BMSoundHelper.Play("common_button");

        // An already owned offer item makes the click do nothing beyond the button sound.
        if (PriveLio.Wallet.GetItemCount("specialoffer1") > 0)
        {
            return;
        }

        if (!isCloseable)
        {
            return;
        }

        // Cleared before the asynchronous purchase so repeat clicks, close and escape are ignored
        // until the failure branch or the finished animation sets it back.
        isCloseable = false;

        var item = PriveLio.Context.UncleBill.GetShopItemByID("specialoffer1");
        

        Scene.Lock("Loading");

        StoreService.ProcessBuyItem(item, success =>
        {
            Scene.Unlock();

            if (success)
            {
                var count = PriveLio.Wallet.GetItemCount(item.rewards[0].itemId);

                // The first-purchase event fires once because the flag is cleared and saved right
                // after logging; stage is the current level number plus one, or
                // Director.GetLastLevelNumber() when no level is current.
                if (DataContainer<Data.Root>.Data.userdata.record.isFirstBuyIAP)
                {
                    var stage = DataContainer<Data.Root>.Data.currentLevel != null ? DataContainer<Data.Root>.Data.currentLevel.levelNumber + 1 : Director.GetLastLevelNumber();
                    DWATTHelper.logEvent("FirstBuyIAP", string.Format("Level_{0}", stage), "specialoffer1");
                    DataContainer<Data.Root>.Data.userdata.record.isFirstBuyIAP = false;
                    DataContainer<Data.Root>.Data.userdata.SaveContext();
                }

                StartCoroutine(CoCoinAnimation());

            }else
            {
                isCloseable = true;
            }
        });
    }

    void OnClickClose()
    {
        if (!isCloseable)
        {
            return;
        }

        BMSoundHelper.Play("common_button");
        Scene.ClosePopup("SpecialOfferPopup", false);
    }

    void SetText()
    {
        int total = PriveLio.Wallet.GetItemCount("coin");

        // "#,###" formats 0 as an empty string, so zero is written as "0"; 12345 becomes "12,345".
        coinCount.text = total == 0 ? "0" : string.Format("{0:#,###}", total);
        
    }

    private void OnEscape()
    {
        if (!isCloseable)
        {
            return;
        }

        Scene.ClosePopup("SpecialOfferPopup", false);
    }
}
