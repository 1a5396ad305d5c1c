/*
 * Offers a reward video in exchange for 25 coins. OnClickOK checks the network, locks Scene and
 * plays the video. On success, CoRewardAnimation credits and saves the coins, flies five coin
 * objects to the top coin icon while CoCoinText counts the label up, and then closes the popup.
 * The isCloseable flag stays cleared for the whole ad and animation, so the No button cannot close
 * the popup midway.
 */
using UnityEngine;
using PriveLio;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class FreeCoinsPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	#region Export to Inspector.
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;

	public TextMeshPro coinText;
	public GameObject topCoinIcon;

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

		int count = Wallet.GetItemCount("coin");
		// The custom format "#,###" renders zero as an empty string, so zero is written out; 1234
		// becomes "1,234".
		coinText.text = count == 0 ? "0" : string.Format("{0:#,###}", count);
		isCloseable = true;

		DWATTHelper.logEvent("RewardAds", "FreeCoins", "Show");
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popup_out");
	}
	#endregion

	#region Handle UI Events.
	void OnClickOK()
	{
		isCloseable = false;
		BMSoundHelper.Play("common_button");

		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			DWATTHelper.logEvent("RewardAds", "FreeCoins", "Fail");

			Scene.ShowPopup("AlertPopup");
			isCloseable = true;
		}
		else
		{
            Scene.Lock();

			DWATTHelper.logEvent("RewardAds", "FreeCoins", "Impression");

			RewardVideoAd.ShowVideo((result)=>
				{
					Scene.Unlock();

					if(result)
					{
						DWATTHelper.logEvent("RewardAds", "FreeCoins", "Receive");
						// The coroutine is started by name, so renaming CoRewardAnimation breaks
						// this call without a compile error.
						StartCoroutine("CoRewardAnimation");
					}
					else	
					{
						DWATTHelper.logEvent("RewardAds", "FreeCoins", "Cancel");

						isCloseable = true;
					}
				});
		}
	}

	IEnumerator CoCoinText()
	{
		// The count is read before the wait, after the reward was already added, so the label
		// animates up to the new total.
		int coinCount = Wallet.GetItemCount("coin");
		yield return new WaitForSeconds(1.0f);
		Director.textMeshEx.IncreaseNumberWithAnimation(coinText, coinCount, 0.5f);
	}

	public IEnumerator CoRewardAnimation()
    {
		Wallet.Gain("coin", 25, "FreeCoins");
		Wallet.Save();
		yield return new WaitForSeconds(0.1f);
		
		StartCoroutine(CoCoinText());

		Vector3[] path = new Vector3[3];
		{
            // The loop uses coins[0] to coins[4], so the array needs at least five entries.
            for (int i = 0; i < 5; i++)
            {
                coins[i].SetActive(true);
                coins[i].transform.localPosition = Vector3.zero;

                path[0] = coins[i].transform.position;
                path[2] = topCoinIcon.transform.position;
                // The curve's middle point sits halfway between the start and the icon, shifted 2
                // units left in x: from (0,0) to (4,6) it is (0,3), with the start's z.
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
                coins[i].SetActive(false);
        }

		Scene.ClosePopup("FreeCoinsPopup", null);
		isCloseable = true;
    }

	void OnClickNo()
	{
		if(!isCloseable)
			return;

		BMSoundHelper.Play("common_button");
		
		Scene.ClosePopup("FreeCoinsPopup", null);
	}
	

	void OnEscape()
	{
		Scene.ClosePopup("FreeCoinsPopup", null);
	}
	#endregion
}
