/*
 * Handles the feedback popup: entering and leaving play sounds, the mail button sends feedback,
 * and the close button or escape just closes it with a null result.
 */
using UnityEngine;
using PriveLio;
using TMPro;

public class FeedBackPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	#region Export to Inspector.
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	#endregion

	#region IPopupWnd
	public void DoDataExchange()
	{

	}

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play("popup_in");
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popup_out");
	}
	#endregion

	#region Handle UI Events.
	

	void OnClickMail()
	{
		BMSoundHelper.Play("common_button");
		// After sending feedback, the popup closes and HavingFunCompletePopup opens, which records
		// that the review prompt was shown.
		BMCommon.Share.SendFeedback();

		Scene.ClosePopup("FeedBackPopup", null);
		Scene.ShowPopup("HavingFunCompletePopup");
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("common_button");
		Scene.ClosePopup("FeedBackPopup", null);
	}
	

	void OnEscape()
	{
		Scene.ClosePopup("FeedBackPopup", null);
	}
	#endregion
}
