using UnityEngine;

/// <summary>
/// Pooled lightning across a row.
/// </summary>
public class LightningFullHandler : PooledParticle
{
	public void Play()
	{
		PlayParticle();
	}
}
