namespace Data
{
	/// <summary>
	/// One pack file of levels; index is its place in Root.packages.
	/// </summary>
	public class Package
	{
		public int index;
		public Level[] levels;
		public PackageRecord record = new PackageRecord();

		public void SaveContext()
		{
			DataContainer<Root>.SaveContext(record);
		}
	}
}
