using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Pooled lightning across a row; goes back to the pool when its particles end.
/// </summary>
public class LightningFullHandler : BMRecycler
{
	public ParticleSystem particle;

	public void Play()
	{
		particle.Play();
		Sequence seq = new Sequence(new SequenceParms().OnComplete(() => BMPool.Abandon(gameObject)));
		seq.AppendInterval(particle.duration);
		seq.Play();
	}
}
