/// <summary>
/// Pooled "+2" or "-2" over a popped plus or minus bubble (the moves it gives or takes).
/// </summary>
public class PlusMinusHandler : PooledRisingText
{
	public void SetData(int bubbleType)
	{
		Rise(bubbleType == (int)BubbleType.Plus ? "+2" : "-2", 0.8f, false);
	}
}
