/// <summary>
/// How the fail popup closed. The popups leave with STOP and the play scene leaves the level on
/// QUIT: one result.
/// </summary>
public enum FAILPOPUP_RESULT
{
	RETRY = 0,
	STOP,
	QUIT = STOP,
	ADDBEAM
}
