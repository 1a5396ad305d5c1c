using UnityEngine;

/// <summary>
/// Pooled pieces of cracked ice.
/// </summary>
public class IceCrackerHandler : PooledParticle
{
	public void Play()
	{
		PlayParticle();
	}
}
