using UnityEngine;

/// <summary>
/// The score bar of a level: the gauge fills up to the third star's score and a star shows for
/// each threshold reached; the stars reached go into the score info.
/// </summary>
public class BubbleProgress : MonoBehaviour
{
	public GameObject gauge;
	public GameObject[] stars;

	int[] starScore = new int[0];

	public void Init(int[] _starScore)
	{
		starScore = _starScore ?? new int[0];
		SetProgress(new ScoreInfo());
	}

	public void SetProgress(ScoreInfo scoreInfo)
	{
		int star = 0;
		while (star < starScore.Length && star < 3 && scoreInfo.score >= starScore[star])
		{
			star++;
		}
		scoreInfo.star = star;

		float max = starScore.Length > 0 ? starScore[starScore.Length - 1] : 0;
		float ratio = max > 0 ? Mathf.Clamp01(scoreInfo.score / max) : 0f;
		gauge.transform.localScale = new Vector3(ratio, 1f, 1f);

		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].SetActive(i < star);
		}
	}
}
