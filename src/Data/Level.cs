namespace Data
{
	/// <summary>
	/// One level as the pack files hold it; levelNumber and record are runtime only.
	/// </summary>
	public class Level
	{
		[System.NonSerialized]
		public int levelNumber;
		public int num;
		public Bubble[] bubbles;
		public BoardCondition boardCondition = new BoardCondition();
		[System.NonSerialized]
		public LevelRecord record = new LevelRecord();

		public void SaveContext()
		{
			DataContainer<Root>.SaveContext(record);
		}
	}
}
