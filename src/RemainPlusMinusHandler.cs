/// <summary>
/// Pooled change of the moves left ("+2", "-4") over the shooter.
/// </summary>
public class RemainPlusMinusHandler : PooledRisingText
{
	public void SetData(int changeCount)
	{
		Rise(changeCount > 0 ? "+" + changeCount : changeCount.ToString(), 0.8f, true);
	}
}
