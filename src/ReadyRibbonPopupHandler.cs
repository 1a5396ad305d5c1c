/*
 * Plays the ready sound, shows the ribbon and closes it by itself one second later; leaving does
 * nothing.
 */
using UnityEngine;
using System.Collections;

// 게임 시작 전 준비 리본 팝업
public class ReadyRibbonPopupHandler : MonoBehaviour, IPopupWnd 
{
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;

	public void DoDataExchange() {}

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play("play_ready");
        StartCoroutine(CoReadyRibbonPopupAnimation());
	}

	public void OnLeavePopup()
	{ 
	}

	private IEnumerator CoReadyRibbonPopupAnimation()
	{
        yield return new WaitForSeconds(1f);
        Scene.ClosePopup("ReadyRibbonPopup");
	}
}
