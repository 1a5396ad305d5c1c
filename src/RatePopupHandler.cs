/*
 * Asks the player to rate the game: OK opens the store page, closes this popup and then shows a
 * follow-up popup; close or escape just closes it.
 */
using UnityEngine;
using PriveLio;

// 스토어 이동에 관한 팝업
public class RatePopupHandler : MonoBehaviour, IPopupWnd
{
	[SerializeField]
	tk2dCamera			cam;
    [SerializeField]
    GameObject			curtain;

	public void DoDataExchange() { }

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play("popup_in");
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popup_out");
	}
	
	void OnClickOk()
	{
        BMSoundHelper.Play("common_button");
        PriveLio.Store.UncleBill.OpenStore();
        Scene.ClosePopup("RatePopup");

        // The follow-up opens only after this popup has been closed.
        Scene.ShowPopup("HavingFunCompletePopup");
    }

    void OnClickClose()
	{
		BMSoundHelper.Play("common_button");
		Scene.ClosePopup("RatePopup");
	}

	void OnEscape()
	{
		Scene.ClosePopup("RatePopup");
	}
}
