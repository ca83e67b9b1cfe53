using Daldevel.RemoteDesktopManager.Decorators;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// GlobalManager.SearchField: the main window's search field, which is its connection filter.
	/// </summary>
	internal static class GlobalManagerSearchField
	{
		extension(GlobalManager)
		{
			public static ConnectionFilterViewController SearchField => DecoratorManager.FilterControlDecorator?.ConnectionFilter;
		}
	}
}
