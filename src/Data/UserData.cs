namespace Data
{
	public class UserData
	{
		public UserRecord record = new UserRecord();

		public UserRecord Record
		{
			get { return record; }
		}

		public void SaveContext()
		{
			DataContainer<Root>.SaveContext(record);
		}
	}
}
