/*
 * Shows the identifier and file name of a Daldevel Online Drive data source in an AppKit info
 * panel. The constructor and RefreshInformation both route into RefreshSystemInformation, which
 * copies values into the base class's DataSourceInfo. Initialize sets the header image and title
 * once the outlets exist, and ReleaseDesignerOutlets disposes the outlets.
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
    /// <summary>
    /// Tags this controller with the DaldevelOnlineDriveConnectionDataSource type it displays.
    /// </summary>
    [Client.InfoViewForDataSourceConnectionTypeDescriptor(typeof(DaldevelOnlineDriveConnectionDataSource))]
    [Register("DaldevelOnlineDriveDataSourceInfoViewController")]
    public class DaldevelOnlineDriveDataSourceInfoViewController : DataSourceInfoViewController
    {
        [Outlet]
        private Client.Controls.ActionBar abActions { get; set; }

        [Outlet]
        private Client.HeaderView hvHeaderView { get; set; }

        /// <summary>
        /// Used by the Xamarin.Mac runtime when the controller is created from native code; it sets
        /// no data source.
        /// </summary>
        public DaldevelOnlineDriveDataSourceInfoViewController(IntPtr handle) : base(handle)
        {
        }

        public DaldevelOnlineDriveDataSourceInfoViewController(BaseConnectionDataSource dataSource)
            : base(dataSource, "Main_Information")
        {
            // A null source leaves DataSourceID unset. A source of another type reaches
            // RefreshSystemInformation as null through the as cast and fills nothing.
            if (dataSource == null) return;
            DataSourceID = dataSource.ID;
            RefreshSystemInformation(dataSource as DaldevelOnlineDriveConnectionDataSource);
        }

        public override Client.Controls.ActionBar Toolbar => abActions;

        public new DaldevelOnlineDriveDataSourceInfoView View => (DaldevelOnlineDriveDataSourceInfoView)base.View;

        public override void RefreshInformation()
        {
            var dataSource = DataSource as DaldevelOnlineDriveConnectionDataSource;
            // Refreshes only when this controller's source is the same object held by
            // Kernel.ConnectionService.
            if (dataSource != null && dataSource == Kernel.ConnectionService.DataSource)
            {
                RefreshSystemInformation(dataSource);
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            var view = View;
            abActions.TranslatesAutoresizingMaskIntoConstraints = false;
            hvHeaderView.Image = ImageResources.DataSourceDODLarge;
            hvHeaderView.Title = UIResources.FreDataSourceInfo_WizardTitle;
        }

        private void RefreshSystemInformation(DaldevelOnlineDriveConnectionDataSource dataSource = null)
        {
            if (dataSource == null)
                return;

            // IDs are shown upper-cased, so a GUID ending in "ab12" displays ending in "AB12".
            DataSourceInfo.ID = dataSource.ID.ToString().ToUpperInvariant();
            DataSourceInfo.Filename = dataSource.FileName;
        }

        void ReleaseDesignerOutlets()
        {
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
    }
}
