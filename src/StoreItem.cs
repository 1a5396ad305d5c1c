/*
 * Holds one store entry's shop item id, buys that item through the store service, and afterwards
 * asserts that the wallet grew by the item's first reward count. SetForm caches that count, and
 * the check compares against the cached value, so SetForm is expected to run before a purchase.
 */
using UnityEngine;
using PriveLio;

/// <summary>
/// Store item.
/// </summary>
public class StoreItem : MonoBehaviour
{
    public GameObject icon;
    public string iap;
    int count = 0;
    string key = string.Empty;

    public void SetForm()
    {
        // The reward count is read once; after it is nonzero, later calls keep the cached value.
        if (count == 0)
        {
            var item = Context.UncleBill.GetShopItemByID(iap);

            ShopItem.Package reward = item.rewards[0];

            count = reward.count;
        }

    }

    public void OnClickCoin(System.Action<bool> callback)
    {
        BuyCoin(callback);
    }

    void BuyCoin(System.Action<bool> callback)
    {
        var item = Context.UncleBill.GetShopItemByID(iap);

        // Snapshot taken before buying; with the cached count it gives the expected total, e.g.
        // 100 coins plus a 90 reward must read 190 afterwards.
        int preItemCount = Wallet.GetItemCount(item.rewards[0].itemId);
        int addItemCount = count;

        Scene.Lock("Loading");

        StoreService.ProcessBuyItem(item, success =>
        {
            if (success)
            {
                PlayerPrefs.SetInt(key, 1);
                PlayerPrefs.Save();

                SetForm();


                DWATTHelper.logEvent("Buy_Coin", iap, string.Empty);

                if (DataContainer<Data.Root>.Data.userdata.record.isFirstBuyIAP)
                {
                    var stage = DataContainer<Data.Root>.Data.currentLevel != null ? DataContainer<Data.Root>.Data.currentLevel.levelNumber + 1 : Director.GetLastLevelNumber();
                    DWATTHelper.logEvent("FirstBuyIAP", string.Format("Level_{0}", stage), iap);
                    DataContainer<Data.Root>.Data.userdata.record.isFirstBuyIAP = false;
                    DataContainer<Data.Root>.Data.userdata.SaveContext();
                }

                int postItemCount = Wallet.GetItemCount(item.rewards[0].itemId);

                PriveLio.Diagnostics.Debugger.Assert(postItemCount == preItemCount + addItemCount,
                    string.Format("{0} purchase error", iap));
            }


            // The callback runs for success and failure alike, before Scene.Unlock releases the
            // loading lock.
            if (callback != null)
            {
                callback(success);
            }

            Scene.Unlock();
        });

    }
}
