using Holoville.HOTween;
using TMPro;
using UnityEngine;

/// <summary>
/// Pooled points over a popped or dropped bubble: they rise and fade, then go back to the pool.
/// </summary>
public class BubbleScoreHandler : BMRecycler
{
	public TextMeshPro text;

	public void SetData(string score)
	{
		text.text = score;
		text.color = Color.white;

		Sequence seq = new Sequence(new SequenceParms().OnComplete(() => BMPool.Abandon(gameObject)));
		seq.Insert(0f, HOTween.To(transform, 0.6f, new TweenParms().Prop("position", transform.position + Vector3.up * 0.5f)));
		seq.Insert(0.3f, HOTween.To(text, 0.3f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f))));
		seq.Play();
	}
}
