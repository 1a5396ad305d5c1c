namespace Data
{
	/// <summary>
	/// Moves, allowed colours, scripted first shooters and the three star scores of a level.
	/// </summary>
	public class BoardCondition
	{
		public int moveCount;
		public int[] color;
		public int[] startColor;
		public int[] starScore;
	}
}
