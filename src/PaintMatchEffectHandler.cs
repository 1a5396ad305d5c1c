using UnityEngine;

/// <summary>
/// Pooled splash of a popping paint bubble.
/// </summary>
public class PaintMatchEffectHandler : PooledParticle
{
	public void StartAnimation()
	{
		PlayParticle();
	}
}
