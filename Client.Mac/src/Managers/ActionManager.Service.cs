using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// The entry actions the action service hands on that the macOS pieces did not hold.
	/// </summary>
	public static partial class ActionManager
	{
		public static void CollapseAllInCurrentTreeView()
		{
			CollapseAll(GlobalManager.MainForm?.TreeSource);
		}

		public static void EditDataSourceMFA(BaseConnectionDataSource dataSource)
		{
			TwoFactorManager.EditDataSourceMFA(dataSource);
		}

		/// <summary>
		/// Only an administrator, or the private vault, may analyse entries, and only where the data
		/// source supports reports.
		/// </summary>
		public static bool SupportEntrySecurityAnalyzer(ConnectionEngine engine)
		{
			return engine != null && (engine.Context.IsAdministrator || PrivateConnectionManager.IsCurrent) && engine.DataSource.SupportReports;
		}
	}
}
