using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Creates the controller that edits a model: a data source gets its editor from DataSourceViewControllerFactory
	/// (the not-supported page for a kind without one), with no engine, as the data source options edit the
	/// configured data sources before any is loaded.
	/// </summary>
	internal static class ViewControllerActivator
	{
		public static T CreateInstance<T>(BaseConnectionDataSource dataSource) where T : BgalvoTecSourceViewController
		{
			return DataSourceViewControllerFactory.CreateController(null, dataSource) as T;
		}
	}
}
