/*
 * Controller for the SQLite maintenance tab, loaded from its own nib around a connection data
 * source. Its one action hands the data source to the UI service's offline-cache diagnostic
 * dialog. It also exposes the root view cast to the maintenance view type and the data source cast
 * to the SQLite model, which is null for other models.
 */
using System;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SQLiteMaintenanceTabViewController")]
	public class SQLiteMaintenanceTabViewController : BgalvoTecSourceViewController
	{
		#region Constructors

		public SQLiteMaintenanceTabViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SQLiteMaintenanceTabViewController (NSCoder coder) : base (coder)
		{
		}

		public SQLiteMaintenanceTabViewController (BaseConnectionDataSource dataSource) : base ("SQLiteMaintenanceTabViewController", NSBundle.MainBundle, dataSource)
		{

		}

		#endregion

		#region Events

		[Action ("butManageSQLiteFileClick:")]
		private void butManageSQLiteFileClick (NSObject sender)
		{
			// The false flag is passed unchanged to the diagnostic dialog; the data source given
			// is the base controller's DataSource.
			Kernel.UIService.ShowDiagnoseSQLiteOfflineCache (DataSource, false);
		}

		#endregion
		private void CleanUp ()
		{
		}

		#region Properties

		public new SQLiteMaintenanceTabView View => (SQLiteMaintenanceTabView) base.View;


		private SQLiteConnectionDataSourceModel SQLiteConnectionDataSource => ConnectionDataSource as SQLiteConnectionDataSourceModel;


		#endregion
	}
}
