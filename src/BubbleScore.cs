using System;
using System.Collections.Generic;

/// <summary>
/// Points per bubble type: 10 for a pop, 20 for a drop (a level's first star threshold is the sum
/// of its bubbles' pop points, EditSceneHandler.GetStar1Score).
/// </summary>
public static class BubbleScore
{
	public static Dictionary<BubbleType, int> matchScore = new Dictionary<BubbleType, int>();
	public static Dictionary<BubbleType, int> dropScore = new Dictionary<BubbleType, int>();

	static BubbleScore()
	{
		foreach (BubbleType type in Enum.GetValues(typeof(BubbleType)))
		{
			matchScore[type] = 10;
			dropScore[type] = 20;
		}
	}
}
