using Holoville.HOTween;
using TMPro;
using UnityEngine;

/// <summary>
/// Base of the pooled texts that rise half a unit and fade in their last 0.3 s, then go back to
/// the pool.
/// </summary>
public class PooledRisingText : BMRecycler
{
	public TextMeshPro text;

	protected void Rise(string value, float duration, bool isLocal)
	{
		text.text = value;
		text.color = Color.white;

		Vector3 start = isLocal ? transform.localPosition : transform.position;
		Sequence seq = new Sequence(new SequenceParms().OnComplete(() => BMPool.Abandon(gameObject)));
		seq.Insert(0f, HOTween.To(transform, duration, new TweenParms().Prop(isLocal ? "localPosition" : "position", start + Vector3.up * 0.5f)));
		seq.Insert(duration - 0.3f, HOTween.To(text, 0.3f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f))));
		seq.Play();
	}
}
