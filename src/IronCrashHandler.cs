using UnityEngine;

/// <summary>
/// Pooled pieces of a crushed metal bubble.
/// </summary>
public class IronCrashHandler : PooledParticle
{
	public void Play()
	{
		PlayParticle();
	}
}
