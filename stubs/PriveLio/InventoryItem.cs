// Replacement for the framework's inventory item: the id of a wallet item.
namespace PriveLio
{
	public class InventoryItem
	{
		public string id;
		public InventoryItem(string id) { this.id = id; }
	}
}
