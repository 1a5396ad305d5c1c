/*
 * Renders one item slot's icon, count, plus, lock and unlimited badges from the values passed in;
 * nothing is stored between calls.
 */
using UnityEngine;

using TMPro;

public class Item : MonoBehaviour {
	public tk2dSprite item;
	public tk2dSprite itemBg;
	public tk2dSprite itemCountBg;
	public tk2dSprite itemPlus;
	public tk2dSprite itemUnlimit;
	public TextMeshPro itemCount;
	public GameObject itemLock;

	/// <summary>
	/// Inactive items draw at half alpha. Unlimited wins over count and hides count, plus and lock.
	/// Otherwise a positive count shows the number, zero or a negative count shows the plus, and
	/// the lock appears only when isUnlock is false.
	/// </summary>
	public void SetItemActive(bool isActive, bool isUnlock, bool isUnlimit, int _itemCount) {
		float alpha;
		if (isActive == true) {
			alpha = 1.0f;
		} else {
			alpha = 0.5f;
		}
		item.color = new Color(1, 1, 1, alpha);
		itemBg.color = new Color(1, 1, 1, alpha);
		itemCountBg.color = new Color(1, 1, 1, alpha);
		itemPlus.color = new Color(1, 1, 1, alpha);
		itemCount.color = new Color(1, 1, 1, alpha);
		itemUnlimit.color = new Color(1, 1, 1, alpha);

		if (isUnlimit == true) {
			itemUnlimit.gameObject.SetActive(true);
			itemLock.SetActive(false);
			itemPlus.gameObject.SetActive(false);
			itemCountBg.gameObject.SetActive(false);
		} else if (_itemCount > 0) {
			itemUnlimit.gameObject.SetActive(false);
			itemCount.text = string.Format("{0}", _itemCount);
			itemCountBg.gameObject.SetActive(true);
			itemPlus.gameObject.SetActive(false);
			itemLock.SetActive(false == isUnlock);
		} else {
			itemUnlimit.gameObject.SetActive(false);
			itemCountBg.gameObject.SetActive(false);
			itemPlus.gameObject.SetActive(true);
			itemLock.SetActive(false == isUnlock);
		}
	}

	/// <summary>
	/// Forces full alpha only on the icon and background; itemCount and itemUnlimit keep their
	/// previous color and visibility.
	/// </summary>
	public void SetBooster() {
		item.color = new Color(1, 1, 1, 1f);
		itemBg.color = new Color(1, 1, 1, 1f);
		itemLock.SetActive(false);
		itemPlus.gameObject.SetActive(false);
		itemCountBg.gameObject.SetActive(false);
	}
}
