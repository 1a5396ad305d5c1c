/// <summary>
/// The button that closed the level clear popup.
/// </summary>
public enum ClearType
{
	Next = 0,
	Close,
	Replay
}
