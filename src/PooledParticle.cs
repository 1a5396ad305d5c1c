using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Base of the pooled particle effects: plays its particles, then goes back to the pool when they end.
/// </summary>
public class PooledParticle : BMRecycler
{
	public ParticleSystem particle;

	protected void PlayParticle()
	{
		particle.Play();
		Sequence seq = new Sequence(new SequenceParms().OnComplete(() => BMPool.Abandon(gameObject)));
		seq.AppendInterval(particle.duration);
		seq.Play();
	}
}
