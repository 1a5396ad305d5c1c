/*
 * Shows the Fail2Popup window for a lost level and closes it with a FAILPOPUP_RESULT chosen by the
 * player. OnEnterPopup takes a Data.Level, shows its one-based number and picks which retry button
 * is visible. The click handlers then close the popup with RETRY, STOP or, after a finished reward
 * video, ADDBEAM. Every close goes through Scene and is guarded by Scene.IsPopupOpen.
 */
using UnityEngine;
using PriveLio;
using TMPro;

public class Fail2PopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	#region Export to Inspector.
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;

	public TextMeshPro title;

	public GameObject btnRetry;
	public GameObject btnRetry2;
	#endregion

	#region IPopupWnd
	public void DoDataExchange()
	{

	}

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play("popup_in");

		Data.Level level = (Data.Level)param;
		title.text = string.Format("Level {0}", (level.levelNumber + 1));

		// The video retry button is shown only from level index 6 (titled Level 7), and only when
		// an ad can be shown; otherwise the plain retry button is used and a Hide event is logged.
		if(level.levelNumber >= 6 && RewardVideoAd.IsPossibleToShowVideo())
		{
			btnRetry.SetActive(false);
			btnRetry2.SetActive(true);

			DWATTHelper.logEvent("RewardAds", "FailPopup", "Show");
		}
		else
		{
			btnRetry.SetActive(true);
			btnRetry2.SetActive(false);

			DWATTHelper.logEvent("RewardAds", "FailPopup", "Hide");
		}

	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popup_out");
	}
	#endregion

	#region Handle UI Events.
	

	void OnClickRetry()
	{
		BMSoundHelper.Play("common_button");

		if(Scene.IsPopupOpen("Fail2Popup"))
			Scene.ClosePopup("Fail2Popup", FAILPOPUP_RESULT.RETRY);
	}

	void OnClickRetry2()
	{
		BMSoundHelper.Play("common_button");

		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			DWATTHelper.logEvent("RewardAds", "FailPopup", "Fail");

			if(Scene.IsPopupOpen("Fail2Popup"))
				Scene.ClosePopup("Fail2Popup", FAILPOPUP_RESULT.RETRY);
		}
		else
		{
			// Scene stays locked while the video plays and is unlocked first thing in the
			// callback, on both success and cancel.
			Scene.Lock();

			DWATTHelper.logEvent("RewardAds", "FailPopup", "Impression");

			RewardVideoAd.ShowVideo((result)=>
				{
					Scene.Unlock();

					if(result)
					{
						DWATTHelper.logEvent("RewardAds", "FailPopup", "Receive");

						if(Scene.IsPopupOpen("Fail2Popup"))
							Scene.ClosePopup("Fail2Popup", FAILPOPUP_RESULT.ADDBEAM);
					}
					else
					{
						DWATTHelper.logEvent("RewardAds", "FailPopup", "Cancel");

						if(Scene.IsPopupOpen("Fail2Popup"))
							Scene.ClosePopup("Fail2Popup", FAILPOPUP_RESULT.RETRY);
					}
				});
		}
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("common_button");

		if(Scene.IsPopupOpen("Fail2Popup"))
			Scene.ClosePopup("Fail2Popup", FAILPOPUP_RESULT.STOP);
	}
	

	void OnEscape()
	{
		if(Scene.IsPopupOpen("Fail2Popup"))
			Scene.ClosePopup("Fail2Popup", FAILPOPUP_RESULT.STOP);
	}
	#endregion
}
