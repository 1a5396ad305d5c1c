using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Pooled burst of a popping bubble in its colour: it grows and fades, then goes back to the pool.
/// </summary>
public class MatchAnimationHandler : BMRecycler
{
	// Colour ids 0..5 in the order of BubbleHandler's sprites.
	static readonly string[] colorNames = { "red", "green", "blue", "orange", "pink", "sky" };

	public tk2dSprite sprite;

	/// <summary>
	/// A two-colour code shows its main (units) colour.
	/// </summary>
	public void StartAnimation(int color)
	{
		int index = color % 10;
		Pop(index >= 0 && index < colorNames.Length ? "pop_" + colorNames[index] : "pop_rainbow");
	}

	public void StartRainbowAnimation()
	{
		Pop("pop_rainbow");
	}

	void Pop(string spriteName)
	{
		sprite.spriteName = spriteName;
		sprite.color = Color.white;
		sprite.transform.localScale = Vector3.one;

		Sequence seq = new Sequence(new SequenceParms().OnComplete(() => BMPool.Abandon(gameObject)));
		seq.Insert(0f, HOTween.To(sprite.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one * 1.5f)));
		seq.Insert(0f, HOTween.To(sprite, 0.3f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f))));
		seq.Play();
	}
}
