/*
 * Minimal popup handler whose only behaviour is closing the popup named "UpdatePopup"; entering,
 * leaving and data exchange do nothing.
 */
using UnityEngine;
using PriveLio;

public class UpdatePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
    [SerializeField]UnityEngine.Camera cam;
    [SerializeField]GameObject curtain;

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {

    }

    public void OnLeavePopup()
    {

    }

    private void Close()
    {
        Scene.ClosePopup("UpdatePopup");
    }
}
