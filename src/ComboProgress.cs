/*
 * Shows combo progress as a gauge line slid between local y -0.65 (empty) and 0.65 (full), plus a
 * short rising "Combo xN" popup. InitGauge resets everything and must run before a new fill,
 * because once SetGauge reaches full it ignores later calls.
 */
using UnityEngine;

using Holoville.HOTween;
using TMPro;

public class ComboProgress : MonoBehaviour {
	public GameObject gaugeFull;
	public GameObject gaugeLine;
	public GameObject arrow;
	
	public TextMeshPro comboText;
	public AnimateScaleUpAndDown aniComboText;
	
	bool isFullGauge;

	public void InitGauge() {
		HOTween.Kill(gaugeLine.transform);
		if (comboText != null) {
			HOTween.Kill(comboText.transform);
			comboText.gameObject.SetActive(false);
		}
		gaugeFull.SetActive(false);
		gaugeLine.transform.localPosition = new Vector3(0, -0.65f, -1.5f);
		isFullGauge = false;
		arrow.SetActive(false);
	}
	
	public void SetGauge(int comboCount, int popCombo) {
		if (popCombo == 0) {
			return;
		}
		
		if (isFullGauge == true) {
			return;
		}

		HOTween.Kill(gaugeLine.transform);


		if (popCombo >= comboCount) {
			BMSoundHelper.Play("16_charging Booster max");
			gaugeFull.SetActive(true);
		} else {
			BMSoundHelper.Play("54_common fill");
		}

		// Example: comboCount 4 and popCombo 2 give a ratio of 0.5 and a target y of 0.0; a
		// comboCount of 0 yields infinity, clamped to 1, so the gauge fills.
		float fRatio = Mathf.Min(1, (float)popCombo / comboCount);
		float toPosY = -0.65f + (1.3f * fRatio);

		if (fRatio >= 1) {
			isFullGauge = true;
		}
		
		Vector3 toPos = new Vector3(0.0f, toPosY, -1.5f);
		HOTween.To(gaugeLine.transform, 0.3f, new TweenParms().Prop("localPosition", toPos));

		if (comboText != null && popCombo > 1) {
			HOTween.Kill(comboText.transform);
			comboText.text = string.Format("Combo\n x{0}", popCombo);
			comboText.transform.localPosition = new Vector3(0, 0, 3);
			comboText.gameObject.SetActive(true);

			// The text rises to y 1.6 over 0.5 s, returns between 1 s and 1.5 s, then hides on
			// completion.
			var seq = new Sequence(new SequenceParms().OnComplete(() => {
				comboText.gameObject.SetActive(false);
			}));
			seq.Insert(0, HOTween.To(comboText.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, 1.6f, 3))));
			seq.Insert(1, HOTween.To(comboText.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, 0, 3))));
			seq.Play();
		}
	}

	public void SetArrow(bool isActive) {
		arrow.SetActive(isActive);
	}
}
