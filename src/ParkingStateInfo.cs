using UnityEngine;

/// <summary>
/// Where the shot bubble will park: its cell and the world point the bounce is measured from.
/// </summary>
public class ParkingStateInfo
{
	public Point destPoint;
	public Vector3 destPosition;
}
