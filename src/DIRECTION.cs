/// <summary>
/// Where a popup slides when it closes.
/// </summary>
public enum DIRECTION
{
	NONE = 0,
	UP
}
