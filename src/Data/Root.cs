namespace Data
{
	/// <summary>
	/// Everything DataContainer keeps: the packs of the current set, the level being played and the user data.
	/// </summary>
	public class Root
	{
		public Package[] packages;
		public Package currentPackage;
		public Level currentLevel;
		public UserData userdata = new UserData();

		public int StarCount()
		{
			int count = 0;
			for (int i = 0; i < packages.Length; i++)
			{
				for (int j = 0; j < packages[i].levels.Length; j++)
				{
					count += packages[i].levels[j].record.starCount;
				}
			}
			return count;
		}
	}
}
