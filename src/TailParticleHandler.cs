using UnityEngine;

/// <summary>
/// Pooled trail behind a flying bubble; the bubble gives it back when it lands.
/// </summary>
public class TailParticleHandler : BMRecycler
{
	public ParticleSystem particle;

	/// <summary>
	/// Starts the trail afresh, so no old particles trail from the last position.
	/// </summary>
	public void Clear()
	{
		particle.Stop();
		particle.Play();
	}
}
