using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Pooled puff where a bubble starts to drop; goes back to the pool when its particles end.
/// </summary>
public class DropAnimationHandler : BMRecycler
{
	public ParticleSystem particle;

	public void StartAnimation()
	{
		particle.Play();
		Sequence seq = new Sequence(new SequenceParms().OnComplete(() => BMPool.Abandon(gameObject)));
		seq.AppendInterval(particle.duration);
		seq.Play();
	}
}
