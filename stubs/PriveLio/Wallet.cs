// Replacement for the framework's wallet: item counts by id kept in PlayerPrefs.
using System;
using UnityEngine;

namespace PriveLio
{
	public static class Wallet
	{
		// Called on each change with the item and the change (negative when used): Director.OnChangedItem tests count < 0.
		public static Action<InventoryItem, int> itemChangedCallback;
		static Wallet() { Engine.OnReset += () => itemChangedCallback = null; }

		public static int GetItemCount(string itemId) { return PlayerPrefs.GetInt("Wallet_" + itemId, 0); }
		public static void Gain(string itemId, int count, string reason = null) { Change(itemId, count); }
		public static void Use(string itemId, int count, string reason = null) { Change(itemId, -count); }
		public static void Save() { PlayerPrefs.Save(); }

		static void Change(string itemId, int delta)
		{
			PlayerPrefs.SetInt("Wallet_" + itemId, GetItemCount(itemId) + delta);
			if (itemChangedCallback != null)
				itemChangedCallback(new InventoryItem(itemId), delta);
		}
	}
}
