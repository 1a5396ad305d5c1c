/*
 * Asks whether the player is having fun and routes them onward. Review closes it and opens
 * RatePopup, Mail closes it and opens FeedBackPopup, and Close or escape just closes it with a
 * null result.
 */
using UnityEngine;
using PriveLio;
using TMPro;

public class HavingFunPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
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
	void OnClickReview()
	{
		BMSoundHelper.Play("common_button");

		Scene.ClosePopup("HavingFunPopup", null);
		Scene.ShowPopup("RatePopup");
	}

	/// <summary>
	/// Mail leads to FeedBackPopup, whose send button in turn opens HavingFunCompletePopup.
	/// </summary>
	void OnClickMail()
	{
		BMSoundHelper.Play("common_button");

		Scene.ClosePopup("HavingFunPopup", null);
		Scene.ShowPopup("FeedBackPopup");
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("common_button");
		
		Scene.ClosePopup("HavingFunPopup", null);
	}
	

	void OnEscape()
	{
		Scene.ClosePopup("HavingFunPopup", null);
	}
	#endregion
}
