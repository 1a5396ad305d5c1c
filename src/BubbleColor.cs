/// <summary>
/// Colour ids as the editor's colour buttons write them (c of a level bubble).
/// </summary>
public enum BubbleColor
{
	Red = 0,
	Green = 1,
	Blue = 2,
	Yellow = 3,
	Purple = 4,
	Orange = 5
}
