/*
 * Sells a one-off action for 150 coins: with enough coins it deducts them and closes with true,
 * otherwise it opens the store, and the free-coins popup follows if the balance is still 75 or
 * less. A wallet callback registered on entry and removed on leave keeps the coin label current.
 */
using UnityEngine;
using PriveLio;

// 아이템 사용시 공간이 비좁을 경우 공간 만드는 팝업
public class MoreBubblesPopupHandler : MonoBehaviour, IPopupWnd
{
	[SerializeField]
	Camera cam;
	[SerializeField]
	GameObject curtain;
    public TMPro.TextMeshPro coinCount;

    private int itemPrice = 150;

    public void DoDataExchange() { }

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play("popup_in");
		
        SetText();

        Wallet.itemChangedCallback += OnChangedItem;
    }
	
	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popup_out");

		Wallet.itemChangedCallback -= OnChangedItem;
	}
	
	void OnClickItem()
	{
		BMSoundHelper.Play("common_button");

		if (PriveLio.Wallet.GetItemCount("coin") < itemPrice) // 비용이 부족하면
		{
			Scene.ShowPopup("StorePopup", null, (close) =>
			{
				int count = Wallet.GetItemCount("coin");

				// Offered only when the store closes with 75 coins or fewer.
				if(count <= 75)
				{
					Scene.ShowPopup("FreeCoinsPopup");
                }
			});
		}
		else // 결제
		{
            Wallet.Use("coin", itemPrice);

            Scene.ClosePopup("MoreBubblesPopup", true);
		}
	}
	void OnClickClose()
	{
		BMSoundHelper.Play("common_button");
		Scene.ClosePopup("MoreBubblesPopup", false);
    }
	void OnClickStore()
	{
		BMSoundHelper.Play("common_button");
		Scene.ShowPopup("StorePopup", null, ( close ) => {
			int count = Wallet.GetItemCount("coin");

			if (count <= 75)
			{
                Scene.ShowPopup("FreeCoinsPopup");
            }
		});
	}
    
    void OnChangedItem( InventoryItem item, int count )
    {
        SetText();
    }
    
    void SetText()
    {
        int count = Wallet.GetItemCount("coin");
        // The #,### pattern prints nothing for 0, so zero is written out; 1500 shows as 1,500.
        coinCount.text = count == 0 ? "0" : string.Format("{0:#,###}", count);
    }

    void OnEscape()
	{
		Scene.ClosePopup("MoreBubblesPopup", false);
	}
}
