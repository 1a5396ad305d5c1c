/// <summary>
/// Change while the shooter queue is animating; input waits for None.
/// </summary>
public enum BallChangeState
{
	None = 0,
	Change
}
