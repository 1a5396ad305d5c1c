/*
 * Shows a floating combo score text that pops in, drifts up and fades, then destroys its own
 * GameObject. SetData sets the message and starts the 0.6-second sequence.
 */
using UnityEngine;
using PriveLio;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using PriveLio.Diagnostics;

public class BubbleComboScoreHandler : BMRecycler {
    
    public TMPro.TextMeshPro text;

    public void SetData(string message)
    {
        text.text = message;

        DoDataExchange();
    }

    public void DoDataExchange()
    {
        text.color = Color.white;

        gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        Sequence sequence = new Sequence(
            new SequenceParms().OnComplete(() =>
            {
                // Unity's overloaded null check is true once the object has already been
                // destroyed, so the completion callback then skips a second Destroy.
                Debugger.Assert(this != null, "BubbleComboScoreHandler == null");
                if (this != null)
                    Destroy(gameObject);
                else
                    return;
            }));

        sequence.Insert(0f, HOTween.To(gameObject.transform, 0.15f, new TweenParms().Prop("localScale", Vector3.one * 1.2f).Ease(EaseType.EaseOutBack)));
        sequence.Insert(0.15f, HOTween.To(gameObject.transform, 0.15f, new TweenParms().Prop("localScale", Vector3.one)));
        
        // The target is captured when the sequence is built: 0.5 up and 3 toward negative z from
        // the position at that moment.
        sequence.Insert(0.3f, HOTween.To(gameObject.transform, 0.3f, new TweenParms().Prop("position", gameObject.transform.position + new Vector3(0, 0.5f, -3))));
        sequence.Insert(0.3f, HOTween.To(text, 0.3f, new TweenParms().Prop("color", new Color(1f,1f,1f,0f))));       

        sequence.Play();
    }
}
