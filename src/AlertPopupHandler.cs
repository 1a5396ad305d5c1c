/*
 * Plays popup sounds when the alert popup opens and closes. The close button, the OK button and
 * the escape key all close "AlertPopup" with a null result, and both buttons play a click sound
 * first.
 */
using UnityEngine;
using PriveLio.Binding;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using SimpleJSON;

public class AlertPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	public enum EXIT_RESULT
	{
		STAY = 0,
		RETRY,
		QUIT
	}
	
	#region Serialized Fields
	[SerializeField] private tk2dCamera cam;
	[SerializeField] private GameObject curtain;
	#endregion

	#region Field
	#endregion

	#region IPopupWnd implimentation
	public void DoDataExchange() {}

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play("popup_in");
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popup_out");
	}
	#endregion

	#region Event
	private void OnClickClose() {
		BMSoundHelper.Play("common_button");
		Scene.ClosePopup("AlertPopup", null);
    }

	private void OnClickOk() {
        BMSoundHelper.Play("common_button");
        Scene.ClosePopup("AlertPopup", null);
    }

	/// <summary>
	/// Escape closes the popup without the button sound.
	/// </summary>
	private void OnEscape() {
		Scene.ClosePopup("AlertPopup", null);
	}
	#endregion
}
