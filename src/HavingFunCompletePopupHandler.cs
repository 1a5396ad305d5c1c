/*
 * Shows the thank-you popup after feedback. On entering, it records in the user data that the
 * review prompt has been shown and saves it.
 */
using UnityEngine;
using PriveLio;
using TMPro;

public class HavingFunCompletePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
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

		// 별점 보여주기 완료.
		DataContainer<Data.Root>.Data.userdata.record.isOpendReview = true;
		// Saving on entry rather than on close keeps the flag however the popup is dismissed.
		DataContainer<Data.Root>.Data.userdata.SaveContext();
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popup_out");
	}
	#endregion

	#region Handle UI Events.
	

	void OnClickClose()
	{
		BMSoundHelper.Play("common_button");
		
		Scene.ClosePopup("HavingFunCompletePopup", null);
	}
	

	void OnEscape()
	{
		Scene.ClosePopup("HavingFunCompletePopup", null);
	}
	#endregion
}
