using UnityEngine;

/// <summary>
/// Pooled splinters of a hit wood bubble, with its sound if isSound.
/// </summary>
public class WoodCrashHandler : PooledParticle
{
	public void Play(bool isSound)
	{
		if (isSound)
		{
			BMSoundHelper.Play("bubble_wood", false);
		}
		PlayParticle();
	}
}
