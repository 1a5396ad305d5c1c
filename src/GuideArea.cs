/*
 * Switches between a filled and an empty guide visual, keeping at most one active, or hides both
 * with TurnOff.
 */
using UnityEngine;

public class GuideArea : BMRecycler {
	public GameObject guideArea;
	public GameObject guideAreaEmpty;

	public void DoDataExchange() {
	}

	public void ShowGuideArea() {
		guideArea.SetActive(true);
		guideAreaEmpty.SetActive(false);
	}

	public void ShowGuideAreaEmpty() {
		guideArea.SetActive(false);
		guideAreaEmpty.SetActive(true);
	}

	public void TurnOff() {
		guideArea.SetActive(false);
		guideAreaEmpty.SetActive(false);
	}
}
