using Holoville.HOTween;
using TMPro;
using UnityEngine;

/// <summary>
/// Pooled change of the moves left ("+2", "-4") over the shooter: it rises and fades, then goes
/// back to the pool.
/// </summary>
public class RemainPlusMinusHandler : BMRecycler
{
	public TextMeshPro text;

	public void SetData(int changeCount)
	{
		text.text = changeCount > 0 ? "+" + changeCount : changeCount.ToString();
		text.color = Color.white;

		Sequence seq = new Sequence(new SequenceParms().OnComplete(() => BMPool.Abandon(gameObject)));
		seq.Insert(0f, HOTween.To(transform, 0.8f, new TweenParms().Prop("localPosition", transform.localPosition + Vector3.up * 0.5f)));
		seq.Insert(0.5f, HOTween.To(text, 0.3f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f))));
		seq.Play();
	}
}
