using UnityEngine;

/// <summary>
/// Pooled puff where a bubble starts to drop.
/// </summary>
public class DropAnimationHandler : PooledParticle
{
	public void StartAnimation()
	{
		PlayParticle();
	}
}
