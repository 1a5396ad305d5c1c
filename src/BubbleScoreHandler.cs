/// <summary>
/// Pooled points over a popped or dropped bubble.
/// </summary>
public class BubbleScoreHandler : PooledRisingText
{
	public void SetData(string score)
	{
		Rise(score, 0.6f, false);
	}
}
