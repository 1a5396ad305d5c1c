/*
 * Loops sprite streaks sliding right to left. Each streak is reset to rightX with a random sprite
 * and width, then tweened to leftX, and on completion StartTween runs again for it. Tweens are
 * keyed by each particle's instance ID, so StopAnimation kills them when the component is
 * disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class LineParticle : MonoBehaviour
{
    public List<tk2dSprite> particleList = new List<tk2dSprite>();
    private float leftX = -22f;
    private float rightX = 8f;

    private void OnEnable()
    {
        StartAnimation();
    }

    private void OnDisable()
    {
        StopAnimation();
    }


    public void StartAnimation()
    {
        for (int i = 0; i < particleList.Count; i++)
        {
            InitPosition(particleList[i].gameObject);
            StartTween(particleList[i].gameObject, i);
        }
    }

    public void StopAnimation()
    {
        for (int i = 0; i < particleList.Count; i++)
        {
            StopTween(particleList[i].gameObject);
        }
    }

    private void InitPosition(GameObject obj)
    {
        // Keeps y and puts z at -0.5.
        obj.transform.localPosition = new Vector3(0f, obj.transform.localPosition.y, -0.5f);
    }

    private void StopTween(GameObject obj)
    {
        HOTween.Kill(obj.GetInstanceID().ToString());
    }

    private void StartTween(GameObject particle, int index)
    {
        particle.transform.localPosition = new Vector3(rightX, particle.transform.localPosition.y, -0.5f);
        // Range(int, int) excludes its maximum, so the sprite name ends in 01 to 04.
        particle.GetComponent<tk2dSprite>().spriteName = string.Format("particle_line0{0}", UnityEngine.Random.Range(1, 5));

        float scaleX = UnityEngine.Random.Range(5f, 15f);
        particle.transform.localScale = new Vector3(scaleX, 1f, 1f);

        // Staggers streaks by 0.1 s per index. The delay is applied again on every restart, not
        // only the first.
        float delayTime = index * 0.1f;
        float rnTime = UnityEngine.Random.Range(0.4f, 0.6f);

        // OnComplete restarts the same particle, so each lap gets a fresh sprite, width and speed
        // until StopTween kills the ID.
        Sequence seq = new Sequence(new SequenceParms().Id(particle.GetInstanceID().ToString()).OnComplete(() =>
        {
            StartTween(particle, index);
        }));

        seq.Insert(delayTime,
                    HOTween.To(particle.transform,
                                rnTime,
                                new TweenParms().Prop("localPosition", new Vector3(leftX, particle.transform.localPosition.y, particle.transform.localPosition.z))
                                                .Ease(EaseType.Linear)));


        seq.Play();
    }
}
