/*
 * Sells the one-time holiday pack through the store and celebrates a purchase with a coin
 * animation. OnEnterPopup shows the coin total, hides the five coin objects and starts a countdown
 * to the end of the holiday window. OnClickItem buys the pack through StoreService; on success it
 * sets the purchase and first-purchase flags, saves, and runs CoCoinAnimation, which closes the
 * popup with true. isCloseable stays false from the buy tap until the purchase fails or the
 * animation ends, blocking Close, escape and repeated buys.
 */
using System;
using UnityEngine;
using PriveLio;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Data;

public class HolidayPackPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	#region Export to Inspector.
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;

	public TextMeshPro coinCount;
	public TextMeshPro timerText;
	public tk2dSprite topItemIcon;

	public GameObject[] coins;
	#endregion

	#region Members.
	bool isCloseable;
	#endregion

	#region IPopupWnd
	public void DoDataExchange()
	{

	}

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play("popup_in");
		SetText();

        for (int i = 0; i < 5; i++)
        {
			coins[i].gameObject.SetActive(false);
		}

		// The coroutine is started by name, so the string must match CoStartTimer.
		StartCoroutine("CoStartTimer");
		isCloseable = true;
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popup_out");
	}
	#endregion

	IEnumerator CoStartTimer()
	{
		// Both bounds are midnight dates in the current year, so the end bound is the very start
		// of its day. On that day the remaining time is already negative and no countdown is
		// shown.
		DateTime christmasStart = DateTime.Parse(string.Format("{0}/12/05", DateTime.Today.Year));
		DateTime christmasEnd = DateTime.Parse(string.Format("{0}/12/26", DateTime.Today.Year));

		DateTime today = DateTime.Today;

		if(christmasStart <= today && today <= christmasEnd)
		{
			TimeSpan remain = (christmasEnd - DateTime.Now);

			while(remain.TotalSeconds > 0)
			{
				remain = (christmasEnd - DateTime.Now);

				// Hours come from TotalHours, so they can exceed 24: 50 h 3 min 7 s left shows
				// "50:03:07".
				timerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)remain.TotalHours, remain.Minutes, remain.Seconds);

				yield return new WaitForSeconds(1.0f);
            }
		}
	}
	
	IEnumerator CoCoinText()
	{
		
		yield return new WaitForSeconds(1.0f);
		// The target value is read after the one-second wait, while the coin flight is under way.
		Director.textMeshEx.IncreaseNumberWithAnimation(coinCount, Wallet.GetItemCount("coin"), 0.5f);
	}

	public IEnumerator CoCoinAnimation()
    {
        yield return new WaitForSeconds(0.1f);

        StartCoroutine(CoCoinText());

        Vector3[] path = new Vector3[3];
        {
            for (int i = 0; i < 5; i++)
            {
                coins[i].SetActive(true);
                coins[i].transform.localPosition = Vector3.zero;

                path[0] = coins[i].transform.position;
                path[2] = topItemIcon.transform.position;
                path[1] = new Vector3((path[0].x + path[2].x) / 2.0f - 2.0f, (path[0].y + path[2].y) / 2.0f, path[0].z);
                var tweenParms = new Holoville.HOTween.TweenParms()
                    .Prop("position", new Holoville.HOTween.Plugins.PlugVector3Path(path, Holoville.HOTween.PathType.Curved))
                    .OnComplete(() =>
                    {

                    });

                Holoville.HOTween.HOTween.To(coins[i].transform, 1.0f, tweenParms);
                yield return new WaitForSeconds(0.1f);

				BMSoundHelper.Play("common_getcoin");
            }
        }

        yield return new WaitForSeconds(1.0f);
        {
            for (int i = 0; i < 5; i++)
                coins[i].gameObject.SetActive(false);
        }

		isCloseable = true;
		Scene.ClosePopup("HolidayPackPopup", true);
    }

	#region Handle UI Events.
	void OnClickItem()
	{
		BMSoundHelper.Play("common_button");

		// Once the pack is bought, the item button does nothing, and it also does nothing while a
		// purchase is already in progress.
		if(DataContainer<Root>.Data.userdata.record.isBuyHolidayPack)
			return;

		if(!isCloseable)
			return;

		isCloseable = false;

		PriveLio.ShopItem item = Context.UncleBill.GetShopItemByID("holidaypack");

		Scene.Lock("Loading");
		StoreService.ProcessBuyItem(item, (success)=>
		{
			Scene.Unlock();

			if(success)
			{
				int autoCount = Wallet.GetItemCount(item.rewards[0].itemId);

				// 크리스마스팩 구입했다.
				DataContainer<Root>.Data.userdata.record.isBuyHolidayPack = true;

				// First buy
				if(DataContainer<Root>.Data.userdata.record.isFirstBuyIAP)
				{
					// The logged stage is one-based: current level index 4 gives "Level_5".
					// Without a current level, Director's last level number is used.
					int stage = DataContainer<Root>.Data.currentLevel != null ? DataContainer<Root>.Data.currentLevel.levelNumber + 1 : Director.GetLastLevelNumber();
					DWATTHelper.logEvent("FirstBuyIAP", string.Format("Level_{0}", stage), "holidaypack");
					// Clearing the flag means only the first purchase is logged under FirstBuyIAP.
					DataContainer<Root>.Data.userdata.record.isFirstBuyIAP = false;
				}

				DataContainer<Root>.Data.userdata.SaveContext();
				
				StartCoroutine(CoCoinAnimation());
			}
			else 
			{
				isCloseable = true;
			}
		});
	}

	void OnClickClose()
	{
		if(!isCloseable)
			return;

		BMSoundHelper.Play("common_button");
		
		Scene.ClosePopup("HolidayPackPopup", false);
	}
	#endregion

	#region Private Methods
	void SetText()
	{
		int count = Wallet.GetItemCount("coin");
		coinCount.text = count == 0 ? "0" : string.Format("{0:#,###}", count);
	}

	void OnEscape()
	{
		if(!isCloseable)
			return;

		Scene.ClosePopup("HolidayPackPopup", false);
	}
	#endregion
}
