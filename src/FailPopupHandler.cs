/*
 * Runs the FailPopup window after a level is lost and returns the player's choice to the caller
 * through Scene.ClosePopup. OnEnterPopup casts its parameter to Data.Level, so any other argument
 * throws. It titles the popup with levelNumber + 1, so index 0 gives Level 1, and toggles between
 * two retry buttons. The button handlers and OnEscape then close with RETRY, STOP or ADDBEAM.
 */
using UnityEngine;
using PriveLio;
using TMPro;

public class FailPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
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

		if(Scene.IsPopupOpen("FailPopup"))
			Scene.ClosePopup("FailPopup", FAILPOPUP_RESULT.RETRY);
	}

	void OnClickRetry2()
	{
		BMSoundHelper.Play("common_button");

		// With no network the video path is skipped and the popup closes with a plain RETRY,
		// logging a Fail event.
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			DWATTHelper.logEvent("RewardAds", "FailPopup", "Fail");

			if(Scene.IsPopupOpen("FailPopup"))
				Scene.ClosePopup("FailPopup", FAILPOPUP_RESULT.RETRY);
		}
		else
		{
			Scene.Lock();

			DWATTHelper.logEvent("RewardAds", "FailPopup", "Impression");

			RewardVideoAd.ShowVideo((result)=>
				{
					Scene.Unlock();

					if(result)
					{
						DWATTHelper.logEvent("RewardAds", "FailPopup", "Receive");

						// Only a completed video yields ADDBEAM. The open check skips the close if
						// the popup was already closed while the video played.
						if(Scene.IsPopupOpen("FailPopup"))
							Scene.ClosePopup("FailPopup", FAILPOPUP_RESULT.ADDBEAM);
					}
					else
					{
						DWATTHelper.logEvent("RewardAds", "FailPopup", "Cancel");

						if(Scene.IsPopupOpen("FailPopup"))
							Scene.ClosePopup("FailPopup", FAILPOPUP_RESULT.RETRY);
					}
				});
		}
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("common_button");

		if(Scene.IsPopupOpen("FailPopup"))
			Scene.ClosePopup("FailPopup", FAILPOPUP_RESULT.STOP);
	}
	

	void OnEscape()
	{
		if(Scene.IsPopupOpen("FailPopup"))
			Scene.ClosePopup("FailPopup", FAILPOPUP_RESULT.STOP);
	}
	#endregion
}
