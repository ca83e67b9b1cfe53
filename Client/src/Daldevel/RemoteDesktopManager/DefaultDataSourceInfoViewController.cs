/*
 * Fills a generic information panel for any BaseConnectionDataSource with its upper-cased ID, its
 * name and a file or host location. The constructor and RefreshInformation both call
 * RefreshSystemInformation, which writes into the base class's DataSourceInfo, and
 * GetSourceFileName chooses the location text by runtime type. Initialize sets the header image
 * and title after the base setup, and ReleaseDesignerOutlets disposes the two outlets.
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
    [Register("DefaultDataSourceInfoViewController")]
    public class DefaultDataSourceInfoViewController : DataSourceInfoViewController
    {
        [Outlet]
        private Client.Controls.ActionBar abActions { get; set; }

        [Outlet]
        private Client.HeaderView hvHeaderView { get; set; }

        public DefaultDataSourceInfoViewController(IntPtr handle) : base(handle)
        {
        }

        public DefaultDataSourceInfoViewController(BaseConnectionDataSource dataSource)
            : base(dataSource, "Main_Information")
        {
            if (dataSource == null) return;
            DataSourceID = dataSource.ID;
            RefreshSystemInformation(dataSource);
        }

        public override Client.Controls.ActionBar Toolbar => abActions;

        public new DefaultDataSourceInfoView View => (DefaultDataSourceInfoView)base.View;

        /// <summary>
        /// Skips the refresh unless DataSource is the same object held by Kernel.ConnectionService.
        /// </summary>
        public override void RefreshInformation()
        {
            if (DataSource == null)
            {
                return;
            }
            
            if (DataSource == Kernel.ConnectionService.DataSource)
            {
                RefreshSystemInformation(DataSource);
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            var view = View;
            // Turning off the autoresizing mask lets Auto Layout constraints alone place the
            // action bar.
            abActions.TranslatesAutoresizingMaskIntoConstraints = false;
            hvHeaderView.Image = ImageResources.RibbonDataSourcesLarge;
            hvHeaderView.Title = UIResources.FreDataSourceInfo_WizardTitle;
        }

        /// <summary>
        /// A HubConnectionDataSource yields its HubHost instead of a file name, and every other
        /// type goes to GetDataSourceFileName. A null argument would therefore reach that call,
        /// which RefreshSystemInformation prevents by returning first.
        /// </summary>
        private static string GetSourceFileName(BaseConnectionDataSource dataSource)
        {
            switch (dataSource)
            {
                case HubConnectionDataSource hubConnectionDataSource:
                    return hubConnectionDataSource.HubHost;
                default:
                    return dataSource.GetDataSourceFileName();
            }
        }

        private void RefreshSystemInformation(BaseConnectionDataSource dataSource = null)
        {
            if (dataSource == null)
            {
                return;
            }
            DataSourceInfo.ID = dataSource.ID.ToString().ToUpper();
            DataSourceInfo.Name = dataSource.Name;
            DataSourceInfo.Filename = GetSourceFileName(dataSource);
        }

        /// <summary>
        /// Each outlet is disposed and then set to null, so a second call finds nothing left to
        /// dispose.
        /// </summary>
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
