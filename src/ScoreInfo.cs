using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Score of one play. The combos start at -1 (no clearing shot yet); popCombo indexes
/// popComboMultiple (0..7) and dropCombo dropComboMultiple (0..2), the bonus multiple of a shot's
/// pop or drop score. star (0..3) is set by BubbleProgress.SetProgress.
/// </summary>
public class ScoreInfo
{
	public int score;
	public int star;
	public int popScore;
	public int dropScore;
	public int popCombo = -1;
	public int dropCombo = -1;
	public int boosterPopCombo = -1;
	public int dropCount;

	public List<BubbleHandler> matchBubbles = new List<BubbleHandler>();
	public List<Vector3> popComboPositions = new List<Vector3>();
	public List<Vector3> dropComboPositions = new List<Vector3>();

	public int[] popComboMultiple = new int[] { 0, 1, 2, 3, 4, 5, 6, 7 };
	public int[] dropComboMultiple = new int[] { 1, 2, 3 };
}
