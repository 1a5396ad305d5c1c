using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Pooled splash of a popping paint bubble; goes back to the pool when its particles end.
/// </summary>
public class PaintMatchEffectHandler : BMRecycler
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
