/// <summary>
/// The items sold in the item store.
/// </summary>
public enum BubbleItems
{
	Fire = 0,
	Rainbow,
	Lightning,
	Beam
}
