/*
 * Holds the user's flags and hands them to DataContainer<Root>.SaveContext.
 */
namespace Data
{
	public class UserData
	{
		public UserRecord record = new UserRecord();

		public void SaveContext()
		{
			DataContainer<Root>.SaveContext(record);
		}
	}
}
