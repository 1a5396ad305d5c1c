using UnityEngine;

/// <summary>
/// Pooled blast of a bomb bubble.
/// </summary>
public class BurningBigHandler : PooledParticle
{
	public void Play()
	{
		PlayParticle();
	}
}
