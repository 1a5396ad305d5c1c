/*
 * Asks whether to quit. OK closes the popup with EXIT_RESULT.QUIT, while the close button and
 * escape close it with STAY. Entering and leaving only play sounds.
 */
using UnityEngine;

public class ExitPopupHandler : MonoBehaviour, IPopupWnd
{
    public enum EXIT_RESULT
    {
        STAY,
        QUIT,
    }

    [SerializeField]
    tk2dCamera  cam;
    [SerializeField]
    GameObject              curtain;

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

    void OnClickClose()
    {
        BMSoundHelper.Play("common_button");
        Scene.ClosePopup("ExitPopup", EXIT_RESULT.STAY);
    }

    void OnClickOk()
    {
        BMSoundHelper.Play("common_button");
        Scene.ClosePopup("ExitPopup", EXIT_RESULT.QUIT);
    }

    /// <summary>
    /// Escape keeps the app running, like the close button, but without its click sound.
    /// </summary>
    private void OnEscape()
    {
        Scene.ClosePopup("ExitPopup", EXIT_RESULT.STAY);
    }
}
