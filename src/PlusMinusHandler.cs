using Holoville.HOTween;
using TMPro;
using UnityEngine;

/// <summary>
/// Pooled "+2" or "-2" over a popped plus or minus bubble (the moves it gives or takes): it rises
/// and fades, then goes back to the pool.
/// </summary>
public class PlusMinusHandler : BMRecycler
{
	public TextMeshPro text;

	public void SetData(int bubbleType)
	{
		text.text = bubbleType == (int)BubbleType.Plus ? "+2" : "-2";
		text.color = Color.white;

		Sequence seq = new Sequence(new SequenceParms().OnComplete(() => BMPool.Abandon(gameObject)));
		seq.Insert(0f, HOTween.To(transform, 0.8f, new TweenParms().Prop("position", transform.position + Vector3.up * 0.5f)));
		seq.Insert(0.5f, HOTween.To(text, 0.3f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f))));
		seq.Play();
	}
}
