/*
 * Drives a two-part highlight. A coroutine keeps rotating this transform by 180 degrees on z every
 * 2 seconds while the object is active, and Update fades both arrow sprites in and out on a timer.
 * Update's timer and the HOTween sequence hand control back and forth through time and
 * isAnimation. Every sequence is tagged with this component's instance ID, so starting a new one
 * kills only this object's previous sequence.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class ChangeShine : MonoBehaviour {
	public tk2dSprite arrow1;
	public tk2dSprite arrow2;

	float time;
	/// <summary>
	/// While false, Update counts time up and starts a shine after about 1 second; true halts the
	/// cycle until a sequence's completion or StartAnimation clears it.
	/// </summary>
	public bool isAnimation;

	void OnEnable() {
		StartCoroutine("CoAnimateShine");
		arrow1.color = new Color(1f, 1f, 1f, 0f);
		arrow2.color = new Color(1f, 1f, 1f, 0f);
		StopShine();
	}

	void OnDisable() {
		StopCoroutine("CoAnimateShine");
	}

	void Update() {
		if (isAnimation == false && time <= 1f) {
			time += Time.deltaTime;
		} else if (isAnimation == false && time >= 1f) {
			StartShine();
			isAnimation = true;
		}

	}

	public void StartAnimation() {
		time = 0;
		isAnimation = false;
	}

	public void StopAnimation() {
		isAnimation = true;
		StopShine();
	}

	void StartShine() {
		HOTween.Kill(GetInstanceID().ToString());
		var seq = new Sequence(new SequenceParms().Id(GetInstanceID().ToString()).OnComplete(() => {
			time = 0;
			isAnimation = false;
		}));

		seq.Insert(0, HOTween.To(arrow1, 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0.7f)).Ease(EaseType.Linear)));
		seq.Insert(0, HOTween.To(arrow2, 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0.7f)).Ease(EaseType.Linear)));

		// Fade-out starts at 5 seconds, so the arrows hold at 0.7 alpha for 4 seconds and the
		// sequence completes at 6 seconds, after which Update waits about another second.
		seq.Insert(5, HOTween.To(arrow1, 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.Linear)));
		seq.Insert(5, HOTween.To(arrow2, 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.Linear)));
		seq.Play();
	}

	void StopShine() {
		HOTween.Kill(GetInstanceID().ToString());
		var seq = new Sequence(new SequenceParms().Id(GetInstanceID().ToString()).OnComplete(() => {
			time = 0;
		}));

		seq.Insert(0, HOTween.To(arrow1, 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.Linear)));
		seq.Insert(0, HOTween.To(arrow2, 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.Linear)));
		seq.Play();
	}


	IEnumerator CoAnimateShine() {
		const float animateSec = 2.0f;
		while (gameObject.activeSelf) {
			TweenParms parms = new TweenParms();
			parms.Prop("localRotation", new Holoville.HOTween.Plugins.PlugQuaternion(new Vector3(0, 0, 180), EaseType.Linear, true).Beyond360());
			yield return StartCoroutine(HOTween.To(transform, animateSec, parms).WaitForCompletion());
		}
	}
}
