// Stand-in for the store/billing SDK: a product catalog; every purchase answers unpaid unless a test sets StoreService.TestPaid.
using System;
using System.Collections.Generic;
using UnityEngine;
using PriveLio;

namespace PriveLio
{
	public class ShopItem
	{
		public class Package
		{
			public string itemId;
			public int count;
			public Package(string itemId, int count) { this.itemId = itemId; this.count = count; }
		}

		public string id;
		public string price;
		public string serverPrice = "";  // no price from a store server
		public Package[] rewards;

		public ShopItem(string id, string price, params Package[] rewards) { this.id = id; this.price = price; this.rewards = rewards; }
	}
}

namespace PriveLio.Store
{
	public class UncleBill
	{
		static readonly Dictionary<string, ShopItem> catalog = new Dictionary<string, ShopItem>();

		static void Add(string id, string price, params ShopItem.Package[] rewards) { catalog[id] = new ShopItem(id, price, rewards); }
		static ShopItem.Package P(string itemId, int count) { return new ShopItem.Package(itemId, count); }

		static UncleBill()
		{
			Add("adfree", "$2.99", P("adfree", 1));
			Add("specialoffer1", "$1.99", P("coin", 500), P("fire", 2), P("lightning", 2), P("rainbow", 2), P("beam", 2), P("specialoffer1", 1));
			Add("holidaypack", "$4.99", P("coin", 1000), P("fire", 3), P("lightning", 3), P("rainbow", 3), P("beam", 3));
			Add("coin15", "$0.99", P("coin", 150));
			Add("coin90", "$4.99", P("coin", 900));
			Add("coin200", "$9.99", P("coin", 2000));
		}

		// No purchase is ever made here.
		public static bool IsRich { get { return false; } }

		public static void OpenStore() { Engine.Log("[billing] app store page opened"); }

		public ShopItem GetShopItemByID(string id)
		{
			ShopItem item;
			if (!catalog.TryGetValue(id, out item)) Engine.Log("[billing] unknown product " + id);
			return item;
		}
	}
}

public static class StoreService
{
	// Only a test may set this (and sets it back); then a purchase is paid.
	public static bool TestPaid;

	public static void ProcessBuyItem(ShopItem item, Action<bool> callback)
	{
		if (!TestPaid)
		{
			Engine.Log("[billing] " + item.id + " " + item.price + " declined");
			if (callback != null) callback(false);
			return;
		}
		foreach (var reward in item.rewards)
			Wallet.Gain(reward.itemId, reward.count, "IAP");
		Wallet.Save();
		Engine.Log("[billing] " + item.id + " " + item.price + " paid");
		if (callback != null) callback(true);
	}

	public static void ProcessRestoreAllPurchases(Action<bool> callback)
	{
		Engine.Log("[billing] restore: no purchases found");
		if (callback != null) callback(false);
	}
}
