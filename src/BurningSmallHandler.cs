using UnityEngine;

/// <summary>
/// Pooled flames on a bubble a bomb pops.
/// </summary>
public class BurningSmallHandler : PooledParticle
{
	public void Play()
	{
		PlayParticle();
	}
}
