/*
 * A level's progress, stars and best score; each starts locked.
 */
namespace Data
{
	public class LevelRecord
	{
		public bool locked = true;
		public bool isClear;
		public bool isGainReward;
		public int starCount;
		public int bestScore;
	}
}
