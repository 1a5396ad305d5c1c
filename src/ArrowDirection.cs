/// <summary>
/// Where a tutorial's pointing arrow points.
/// </summary>
public enum ArrowDirection
{
	None = 0,
	Up,
	Down,
	Left,
	RightUp,
	RightDown
}
