namespace Data
{
	/// <summary>
	/// A board cell: x column, y row from the top, c colour (or parameter), t type.
	/// </summary>
	public class Bubble
	{
		public int x;
		public int y;
		public int c;
		public int t;
	}
}
