/*
 * Starts and stops an endless alpha pulse on a tk2d sprite. The sprite's instance ID is the
 * HOTween sequence ID, so Stop kills the pulse by the same key.
 */
using UnityEngine;
using Holoville.HOTween;

public static class CommonAnimation
{
    public static void StartFadeInOutAnimation(tk2dSprite obj, float gapTime = 1f)
    {
        obj.color = new Color(1f, 1f, 1f, 1f);

        // Loops(-1) repeats forever. Each loop fades alpha to 0.3 over gapTime and back to 1 over
        // the next gapTime, so one cycle lasts 2 × gapTime.
        Sequence seq = new Sequence(new SequenceParms()
                                        .Loops(-1)
                                        .Id(obj.GetInstanceID().ToString()));
        seq.Insert(0, HOTween.To(obj, gapTime, "color", new Color(1f, 1f, 1f, 0.3f)));
        seq.Insert(gapTime, HOTween.To(obj, gapTime, "color", new Color(1f, 1f, 1f, 1f)));

        seq.Play();
    }

    public static void StopFadeInOutAnimation(tk2dSprite obj)
    {
        HOTween.Kill(obj.GetInstanceID().ToString());
    }

}
