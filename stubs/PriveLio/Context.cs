// Stand-in for the framework's service locator: the billing and ad services.
namespace PriveLio.Binding { }

namespace PriveLio
{
	public static class Context
	{
		public static readonly Store.UncleBill UncleBill = new Store.UncleBill();
		public static readonly AdService AdManager = new AdService();
	}
}
