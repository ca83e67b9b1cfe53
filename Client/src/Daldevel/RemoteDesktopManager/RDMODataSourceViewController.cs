/*
 * Hosts the tabs that edit an RDMO connection data source and, when OK is pressed, saves the
 * private vault tab's values into it. The constructor clones the data source before any tab can
 * edit it. LoadTabs creates the private vault controller and keeps a reference, which
 * OnBeforeOKClick then uses, so LoadTabs must have run first. On OK, the offline mode is derived
 * from the session caching type, and the snapshot clone is passed to OfflineCacheDirty.
 */
using AppKit;
using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RDMODataSourceViewController")]
    public class RDMODataSourceViewController : BgalvoTecSourceTabHostController
    {
        public RDMODataSourceViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDMODataSourceViewController(NSCoder coder) : base(coder)
        {
        }

        public RDMODataSourceViewController(RDMOConnectionDataSource dataSource) : base(dataSource)
        {
            _cloneDataSource = dataSource.Clone();
        }

        public static float MaxWidth => 800;

        public RDMOConnectionDataSource DataSource => base.DataSource as RDMOConnectionDataSource;

        private RDMOConnectionDataSourceModel ConnectionDataSource => (RDMOConnectionDataSourceModel) base.ConnectionDataSource;

        private readonly BaseConnectionDataSource _cloneDataSource;
        private PrivateVaultDataSourceViewController privateVaultDataSourceViewController;

        #region Overrides

        public override bool OnBeforeOKClick()
        {
            // A false base result returns before anything is written to DataSource.
            if (!base.OnBeforeOKClick()) return false;

            privateVaultDataSourceViewController.SaveDataSource(DataSource);

            // SessionCachingType.Nothing maps to OfflineMode.Nothing; any other caching type maps
            // to HighLevel.
            DataSource.OfflineMode = (ConnectionDataSource.DataSource.SessionCachingType == SessionCachingType.Nothing) ? OfflineMode.Nothing : OfflineMode.HighLevel;
            DataSource.OfflineCacheDirty(_cloneDataSource);

            return true;
        }

        protected override void LoadTabs()
        {
            // Kept in a field because OnBeforeOKClick calls SaveDataSource on this same instance.
            privateVaultDataSourceViewController = new PrivateVaultDataSourceViewController(DataSource);

            AddTab(UIResources.gbGeneral, new RDMOConnectionTabViewController(DataSource));
            AddTab(UIResources.gbPrivateVault, privateVaultDataSourceViewController);
            AddTab(UIResources.gbVPN, new DataSourceVPNInfoTabViewController(DataSource));
            AddTab(UIResources.gbAdvanced, new RDMOAdvancedTabViewController(DataSource));
        }

        #endregion
    }
}
