/*
 * Offers a way to keep playing and closes with a CONTINUEPOPUP_RESULT. Paying 150 coins gives
 * ADDFIVEMOVE, a watched video gives ADDTHREEMOVE, and No or escape gives STOP. While open it
 * subscribes to Wallet.itemChangedCallback, so the coin label follows balance changes such as a
 * store purchase, and it unsubscribes on leave.
 */
using UnityEngine;
using TMPro;
using PriveLio;

public class ContinuePopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    Camera  cam;
    [SerializeField]
    GameObject              curtain;
    public TextMeshPro coinCount;


    public GameObject watchAndPlay;

    
    private int itemPrice = 150;

    public enum CONTINUEPOPUP_RESULT
    {
        ADDFIVEMOVE,
        ADDTHREEMOVE,
        STOP
    }

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_outofmoves");

        // param is an int, and the video option appears only when it is 0 and a video can be
        // shown.
        int tryCount = (int)param;
        SetText();
        if (tryCount == 0 && RewardVideoAd.IsPossibleToShowVideo() )
        {
            watchAndPlay.SetActive(true);

            DWATTHelper.logEvent("RewardAds", "ContinuePopup", "Show");
	    }
        else
        {
            watchAndPlay.SetActive(false);
            DWATTHelper.logEvent("RewardAds", "ContinuePopup", "Hide");
        }
        Wallet.itemChangedCallback += OnChangedItem;
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
        Wallet.itemChangedCallback -= OnChangedItem;
    }

    void OnClickOK()
    {
        BMSoundHelper.Play("common_button");

        // With too few coins the store opens instead, and this popup stays open so the player can
        // retry after buying.
        if (Wallet.GetItemCount("coin") >= itemPrice)
        {
            Wallet.Use("coin", itemPrice);
        }
        else
        {
            OnClickStore();
            return;
        }

        Scene.ClosePopup("ContinuePopup", CONTINUEPOPUP_RESULT.ADDFIVEMOVE);
    }

    void OnClickWatchAndPlay()
    {
        BMSoundHelper.Play("common_button");

        // Without network an alert is shown. A cancelled video also leaves the popup open for
        // another choice.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Scene.ShowPopup("AlertPopup");
            DWATTHelper.logEvent("RewardAds", "ContinuePopup", "Fail");
            return;
        }
        
	
	    Scene.Lock();
        DWATTHelper.logEvent("RewardAds", "ContinuePopup", "Impression");
        RewardVideoAd.ShowVideo((result) =>
        {
            Scene.Unlock();

            if (result)
            {
                DWATTHelper.logEvent("RewardAds", "ContinuePopup", "Receive");
                Scene.ClosePopup("ContinuePopup", CONTINUEPOPUP_RESULT.ADDTHREEMOVE);
            }
            else
            {
                DWATTHelper.logEvent("RewardAds", "ContinuePopup", "Cancel");
            }
        });
	}

    void OnClickNo()
    {
        BMSoundHelper.Play("common_button");
        Scene.ClosePopup("ContinuePopup", CONTINUEPOPUP_RESULT.STOP);
    }

    void OnClickStore()
    {
        BMSoundHelper.Play("common_button");
        // After the store closes, a balance of 75 coins or fewer leads on to the free-coins offer.
        Scene.ShowPopup("StorePopup", closeParam: (close) =>
        {
            int coin = Wallet.GetItemCount("coin");
            if (coin <= 75)
            {
                Scene.ShowPopup("FreeCoinsPopup");
            }
        });
    }

    private void OnChangedItem(InventoryItem item, int count)
    {
        SetText();
    }

    private void SetText()
    {
        int coin = Wallet.GetItemCount("coin");
        coinCount.text = coin == 0 ? "0" : string.Format("{0:#,###}", coin);
    }

    private void OnEscape()
    {
        Scene.ClosePopup("ContinuePopup", CONTINUEPOPUP_RESULT.STOP);
    }
}
