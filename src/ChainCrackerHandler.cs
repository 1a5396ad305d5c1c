using UnityEngine;

/// <summary>
/// Pooled pieces of a broken chain.
/// </summary>
public class ChainCrackerHandler : PooledParticle
{
	public void Play()
	{
		PlayParticle();
	}
}
