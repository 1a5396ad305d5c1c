/// <summary>
/// Stay (0) lets the player aim and press the item buttons; None blocks input; Move is the
/// flight, Park the landing.
/// </summary>
public enum ShooterState
{
	Stay = 0,
	None,
	Move,
	Park
}
