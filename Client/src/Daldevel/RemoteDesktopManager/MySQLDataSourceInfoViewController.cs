/*
 * Shows MySQL connection details, the user's administrator flags and the effective offline mode in
 * an info panel, and lets a menu item copy the offline file path to the clipboard. Construction
 * and RefreshInformation both feed RefreshSystemInformation. It takes host, database and version
 * from the MySQL source, but reads security and offline values from
 * Kernel.ConnectionService.DataSource, then passes the source and the user info view to the base
 * Setup. Initialize sets the header after base initialization.
 */
using System;

using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Client.InfoViewForDataSourceConnectionTypeDescriptor(typeof(MySQLConnectionDataSource))]
	[Register ("MySQLDataSourceInfoViewController")]
	public class MySQLDataSourceInfoViewController : DataSourceInfoViewController
	{
	    [Outlet]
		private Client.Controls.ActionBar abActions { get; set; }

        [Outlet]
        private DataSourceInfoUserInfoView cvUserInfoView { get; set; }

        [Outlet]
        private Client.HeaderView hvHeaderView { get; set; }

        /// <summary>
        /// The Action attribute exposes this method to Objective-C under the given selector, so a
        /// menu item in the interface file can invoke it.
        /// </summary>
        [Action("mnuCopyOfflineFilePathClick:")]
        private void mnuCopyOfflineFilePathClick(Foundation.NSObject sender)
        {
            Kernel.ClipboardService.Copy(OfflineManager.OfflineFileName(Kernel.ConnectionService.DataSource));
        }

        void ReleaseDesignerOutlets()
        {
            if (cvUserInfoView != null)
            {
                cvUserInfoView.Dispose();
                cvUserInfoView = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (abActions != null)
            {
                abActions.Dispose();
                abActions = null;
            }
        }

        public MySQLDataSourceInfoViewController (IntPtr handle) : base (handle)
		{

		}

        public MySQLDataSourceInfoViewController(BaseConnectionDataSource dataSource) 
            : base(dataSource, "Main_Information")
        {
            if (dataSource == null) return;
            DataSourceID = dataSource.ID;
            // The as cast turns a non-MySQL source into null, which RefreshSystemInformation
            // ignores.
            RefreshSystemInformation(dataSource as MySQLConnectionDataSource);
        }
        
        public override Client.Controls.ActionBar Toolbar => abActions;

        public new MySQLDataSourceInfoView View => (MySQLDataSourceInfoView)base.View;

        public override void RefreshInformation()
        {
            var dataSource = DataSource as MySQLConnectionDataSource;          
            if (dataSource != null)
            {
                // Refreshes only when this controller's source is the object held by
                // Kernel.ConnectionService, which is also the object the refresh reads security
                // and offline values from.
                if (dataSource == Kernel.ConnectionService.DataSource)
                {
                    RefreshSystemInformation(dataSource);
                }
            }           
        }
        
        protected override void Initialize()
        {
            base.Initialize();

            var view = View;
            abActions.TranslatesAutoresizingMaskIntoConstraints = false;
            hvHeaderView.Image = ImageResources.DataSourceMySQLLarge;
            hvHeaderView.Title = UIResources.FreDataSourceInfo_WizardTitle;
        }

        private void RefreshSystemInformation(MySQLConnectionDataSource dataSource = null)
        {
            if (dataSource == null)
                return;

            DataSourceInfo.DatabaseServer = dataSource.Host;
            DataSourceInfo.Database = dataSource.Database;
            // The version is prefixed with v, so a version that prints as 8.0 shows as v8.0.
            DataSourceInfo.DatabaseVersion = "v" + dataSource.DatabaseVersion.ToString();


            DataSourceInfo.IsSystemAdministrator = Kernel.ConnectionService.DataSource.Security.IsSystemAdministrator;
            DataSourceInfo.IsDatabaseAdministrator = Kernel.ConnectionService.DataSource.Security.IsDatabaseAdministrator;

            // A bitwise AND of the data source, settings and custom security modes keeps a flag
            // only when all three set it.
            var offlineMode = Kernel.ConnectionService.DataSource.OfflineMode & Kernel.ConnectionService.DataSourceSettings.OfflineMode & SecurityManager.CustomSecurity.OfflineMode;
            DataSourceInfo.OfflineModeDescription = Kernel.LocalizationService.GetEnumText(offlineMode);
            DataSourceInfo.OfflineFileSize = FormatManager.FormatFileSize(OfflineManager.OfflineFileSize(Kernel.ConnectionService.DataSource));
            DataSourceInfo.OfflineFilePath = OfflineManager.OfflineFileName(Kernel.ConnectionService.DataSource);

            // The format's placeholders receive, in order, the unknown label and then the
            // localized settings, custom security and data source offline modes.
            var offlineModeHint = string.Format(UIResources.lblOfflineModeDescr_Hint, new object[] { UIResources.lblUnknown, Kernel.LocalizationService.GetEnumText(Kernel.ConnectionService.DataSourceSettings.OfflineMode), Kernel.LocalizationService.GetEnumText(SecurityManager.CustomSecurity.OfflineMode), Kernel.LocalizationService.GetEnumText(Kernel.ConnectionService.DataSource.OfflineMode) });
            DataSourceInfo.OfflineModeHint = offlineModeHint;
            // Setup receives the source and the user info outlet only after every DataSourceInfo
            // field above is written.
            Setup(dataSource, cvUserInfoView);
        }
	}
}
