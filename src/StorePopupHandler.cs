/*
 * Shows the store: a vertical list of coin packs plus a remove-ads row, a coin total, buy and
 * restore buttons, and a coin-flight animation after a coin purchase. While the popup is open it
 * listens to wallet changes and rebuilds the list on each one, so once "adfree" is owned that row
 * is dropped and the packs move up. Coin purchases are handed to the StoreItem on the clicked
 * button's parent, whose callback starts the animation here.
 */
using UnityEngine;
using System.Collections;
using PriveLio;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using TMPro;

/// <summary>
/// Store popup handler.
/// </summary>
public class StorePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField] private tk2dCamera cam;
    [SerializeField] private GameObject curtain;

    public GameObject topCoinIcon;
    public GameObject removeads;
    public GameObject coin15;
    public GameObject coin90;
    public GameObject coin200;

    public StoreItem[] storeItems;

    public GameObject[] coins;

    /// <summary>
    /// Rows in display order; SetItemList clears and refills it on every call.
    /// </summary>
    List<GameObject> items = new List<GameObject>();
    public TextMeshPro coincount;


    int itemCount = 0;

    public void DoDataExchange()
    {
        SetItemList();

        SetText();
    }

    void SetItemList()
    {
        items.Clear();

        // With "adfree" owned, the remove-ads row is hidden and left out, so only the three coin
        // packs are placed.
        if (Wallet.GetItemCount("adfree") > 0)
        {
            removeads.SetActive(false);
            items.Add(coin15);
            items.Add(coin90);
            items.Add(coin200);
        }
        else
        {
            removeads.SetActive(true);
            items.Add(removeads);
            items.Add(coin15);
            items.Add(coin90);
            items.Add(coin200);
        }

        // Rows start at y 0.87 and step down 1.67 each, so four rows sit at 0.87, -0.80, -2.47 and
        // -4.14, and three rows stop at -2.47.
        Vector3 position = new Vector3(0f, 0.87f, -5f);

        for (int i = 0, iMax = items.Count; i < iMax; i++)
        {

            items[i].transform.localPosition = position;

            position.y -= 1.67f;

        }
    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");

        // Each entry adds one subscription, so OnLeavePopup must remove it to stop wallet changes
        // from rebuilding the list after the popup leaves.
        Wallet.itemChangedCallback += OnChangedItem;

        SetForm();

        for (var i = 0; i < 5; i++)
        {
            // Indexes 0 to 4 are used here and in CoAnimationCoin, so coins needs at least five
            // entries.
            coins[i].SetActive(false);
        }
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");

        Wallet.itemChangedCallback -= OnChangedItem;
    }

    void SetForm()
    {
        for (int i = 0, iMax = storeItems.Length; i < iMax; i++)
        {
            storeItems[i].SetForm();
        }
    }

    void OnClickRestore()
    {
        BMSoundHelper.Play("common_button");

        Scene.Lock("Loading");

        // The scene is unlocked whatever the result; nothing else reacts to success here.
        StoreService.ProcessRestoreAllPurchases(success =>
        {
            if (success)
            {
            }

            Scene.Unlock();
        });
    }

    void OnClickRemoveads()
    {
        BMSoundHelper.Play("common_button");

        if (Wallet.GetItemCount("adfree") > 0)
        {
            return;
        }

        var item = Context.UncleBill.GetShopItemByID("adfree");
        // Kept in a field so the purchase callback can check that the wallet count equals this
        // value plus the first reward's count.
        itemCount = Wallet.GetItemCount(item.rewards[0].itemId);

        Scene.Lock("Loading");

        StoreService.ProcessBuyItem(item, success =>
        {
            Scene.Unlock();

            if (success)
            {

                removeads.SetActive(false);

                var count = Wallet.GetItemCount(item.rewards[0].itemId);

                PriveLio.Diagnostics.Debugger.Assert(count == itemCount + item.rewards[0].count,
                    string.Format("{0} purchase error", name));

                // Same once-only first-purchase event as the other purchases, tagged "adfree".
                if (DataContainer<Data.Root>.Data.userdata.record.isFirstBuyIAP)
                {
                    var stage = DataContainer<Data.Root>.Data.currentLevel != null ? DataContainer<Data.Root>.Data.currentLevel.levelNumber + 1 : Director.GetLastLevelNumber();
                    DWATTHelper.logEvent("FirstBuyIAP", string.Format("Level_{0}", stage), "adfree");
                    DataContainer<Data.Root>.Data.userdata.record.isFirstBuyIAP = false;
                    DataContainer<Data.Root>.Data.userdata.SaveContext();
                }
            }
        });
    }

    void OnClickCoin(tk2dUIItem item)
    {
        BMSoundHelper.Play("common_button");

        // The clicked UI item's parent must carry a StoreItem; the animation starts only when its
        // purchase succeeds.
        item.transform.parent.GetComponent<StoreItem>().OnClickCoin(success =>
        {
            if (success)
            {
                StartCoroutine(CoAnimationCoin(item));
            }

        });

    }

    IEnumerator CoCoinText()
    {
        yield return new WaitForSeconds(1f);
        Director.textMeshEx.IncreaseNumberWithAnimation(coincount, PriveLio.Wallet.GetItemCount("coin"), 0.5f);
    }

    IEnumerator CoAnimationCoin(tk2dUIItem item)
    {
        GameObject icon = item.transform.parent.GetComponent<StoreItem>().icon;

        StartCoroutine(CoCoinText());

        Vector3[] path = new Vector3[3];

        for (var i = 0; i < 5; i++)
        {
            coins[i].SetActive(true);
            // Each coin starts 20 units along Vector3.back from the pack icon; the two lines after
            // the midpoint copy that z to the control and end points so the whole curve stays at
            // that depth.
            coins[i].transform.position = icon.transform.position + Vector3.back * 20;

            path[0] = coins[i].transform.position;
            path[2] = topCoinIcon.transform.position;
            // The same 2-unit leftward bend as the offer popup, e.g. start (1,2) and target (5,8)
            // give (1,5).
            path[1] = new Vector3((path[0].x + path[2].x) / 2 - 2f, (path[0].y + path[2].y) / 2, path[0].z);
            path[1].z = path[0].z;
            path[2].z = path[0].z;

            var parms = new TweenParms()
                .Prop("position", new PlugVector3Path(path, PathType.Curved))
                .OnComplete(() =>
                {

                });

            HOTween.To(coins[i].transform, 1f, parms);

            yield return new WaitForSeconds(0.1f);
            BMSoundHelper.Play("common_getcoin");

        }

        // Waits out the last coin's 1 s flight, then hides all five; the store stays open.
        yield return new WaitForSeconds(1f);

        for (var i = 0; i < 5; i++)
        {
            coins[i].SetActive(false);
        }
    }

    void OnClickClose()
    {
        BMSoundHelper.Play("common_button");
        Scene.ClosePopup("StorePopup");
    }

    /// <summary>
    /// Only the list is rebuilt on a wallet change; the coin text changes through CoCoinText after
    /// coin purchases.
    /// </summary>
    void OnChangedItem(InventoryItem item, int count)
    {
        SetItemList();
    }

    void SetText()
    {
        int total = PriveLio.Wallet.GetItemCount("coin");

        // Zero is written as "0" because "#,###" renders it as an empty string.
        coincount.text = total == 0 ? "0" : string.Format("{0:#,###}", total);
    }

    /// <summary>
    /// Closes with no busy check, so escape works even while a purchase is pending.
    /// </summary>
    private void OnEscape()
    {
        Scene.ClosePopup("StorePopup");
    }

}
