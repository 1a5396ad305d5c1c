/*
 * Sells a pack of three of one bubble item for coins. OnEnterPopup maps the BubbleItems parameter
 * to a name, description, icon, price and wallet key, and subscribes to wallet changes so the coin
 * label refreshes while the popup is open; OnLeavePopup unsubscribes. Buying with too few coins
 * opens StorePopup instead, and when that closes with 75 coins or fewer, FreeCoinsPopup follows.
 */
using UnityEngine;
using PriveLio;
using TMPro;

public class ItemStorePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	#region Export to Inspector.
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;

	public TextMeshPro itemName;
	public TextMeshPro text;
	public TextMeshPro coinCount;
	public TextMeshPro price;
	public tk2dSprite icon;
	#endregion

	#region Members.
	BubbleItems item;
	int itemPrice;
	/// <summary>
	/// This is the wallet key of the item sold; it stays rainbow when the parameter matches none of
	/// the four cases.
	/// </summary>
	string storeItemName = "rainbow";
	#endregion

	#region IPopupWnd
	public void DoDataExchange()
	{

	}

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play("popup_in");

		item = (BubbleItems)param;
		SetText();
		
		if(item == BubbleItems.Fire)
		{
			itemName.text = "Bomb";
			text.text = "Removes everything\nin a radius of 2!";
			itemPrice = 150;
			icon.spriteName = "icon_bomb";
			storeItemName = "fire";
        }
        else if (item == BubbleItems.Rainbow)
        {
			itemName.text = "Rainbow";
			text.text = "Can be matched\nwith any bubbles!";
			itemPrice = 100;
			icon.spriteName = "icon_rainbow";
			storeItemName = "rainbow";
        }
		else if (item == BubbleItems.Lightning)
		{
			itemName.text = "Lightning";
			text.text = "Removes a row of everything!";
			itemPrice = 150;
			icon.spriteName = "icon_lightning";
			storeItemName = "lightning";
		}
		else if (item == BubbleItems.Beam)
		{
			itemName.text = "Beam Shot";
			text.text = "Removes everything in its way!";
			itemPrice = 200;
			icon.spriteName = "icon_beam";
			storeItemName = "beam";
		}

		price.text = string.Format("{0}", itemPrice);

		// Each subscription here must be paired with the removal in OnLeavePopup, or the label
		// update keeps firing after the popup is gone.
		Wallet.itemChangedCallback += OnChangedItem;
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popup_out");

		Wallet.itemChangedCallback -= OnChangedItem;
	}
	#endregion

	#region Handle UI Events.
	void OnClickItem()
	{
		BMSoundHelper.Play("common_button");
		
		if(Wallet.GetItemCount("coin") < itemPrice)
		{
			Scene.ShowPopup("StorePopup", null, (close)=>
			{
				int count = Wallet.GetItemCount("coin");

				if(count <= 75)
					Scene.ShowPopup("FreeCoinsPopup");
			});
		}
		else
		{
			// For example, a Bomb at 150 bought with 200 coins leaves 50 coins and adds 3 to the
			// fire item.
			Wallet.Gain(storeItemName, 3);
			Wallet.Use("coin", itemPrice);

			DWATTHelper.logEvent("Buy_Item", storeItemName, "3");

            Scene.ClosePopup("ItemStorePopup", true); // true = play
		}
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("common_button");
		
		Scene.ClosePopup("ItemStorePopup", false);
	}

	void OnClickStore()
	{
		BMSoundHelper.Play("common_button");

		Scene.ShowPopup("StorePopup", null, (close) =>
		{
			int count = Wallet.GetItemCount("coin");

			if(count <= 75)
				Scene.ShowPopup("FreeCoinsPopup");
		});
	}
	#endregion

	#region Handle Wallet Events.
	void OnChangedItem(InventoryItem item, int count)
	{
		// Any wallet item change refreshes only the coin label, whatever item changed.
		SetText();
	}
	#endregion

	#region Private Methods.
	void SetText()
	{
		int count = Wallet.GetItemCount("coin");
		coinCount.text = count == 0 ? "0" : string.Format("{0:#,###}", count);
	}

	void OnEscape()
	{
		Scene.ClosePopup("ItemStorePopup", false);
	}
	#endregion
}
