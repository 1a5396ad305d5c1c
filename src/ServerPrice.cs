/*
 * Returns a shop item's server price string, or the item's local price when the server price is
 * empty.
 */
using UnityEngine;
using Data;

public static class ServerPrice
{
    public static string GetItemPrice(string itemName)
    {
        string price =  PriveLio.Context.UncleBill.GetShopItemByID(itemName).serverPrice;
        if(price.Equals(string.Empty))
        {
            price = PriveLio.Context.UncleBill.GetShopItemByID(itemName).price;
        }
        return price;
    }
}
