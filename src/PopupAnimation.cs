using UnityEngine;

/// <summary>
/// How a popup leaves: the way it slides out and how long that takes.
/// </summary>
public class PopupAnimation : MonoBehaviour
{
	public DIRECTION CloseDirection = DIRECTION.NONE;
	public float CloseDuration = 0.3f;
}
