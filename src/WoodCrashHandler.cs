using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Pooled splinters of a hit wood bubble, with its sound if isSound; goes back to the pool when its
/// particles end.
/// </summary>
public class WoodCrashHandler : BMRecycler
{
	public ParticleSystem particle;

	public void Play(bool isSound)
	{
		if (isSound)
		{
			BMSoundHelper.Play("bubble_wood", false);
		}
		particle.Play();
		Sequence seq = new Sequence(new SequenceParms().OnComplete(() => BMPool.Abandon(gameObject)));
		seq.AppendInterval(particle.duration);
		seq.Play();
	}
}
