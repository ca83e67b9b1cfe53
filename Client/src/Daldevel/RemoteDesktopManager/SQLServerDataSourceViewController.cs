/*
 * Hosts the six tabs for a SQL Server connection data source. The constructor clones the data
 * source before the tabs can change it. OK saves the private vault tab's values, sets the offline
 * mode from the session caching type, and passes the snapshot to OfflineCacheDirty.
 * OnBeforeOKClick uses the private vault controller that LoadTabs stores, so LoadTabs must run
 * first.
 */
using System;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class SQLServerDataSourceViewController : BgalvoTecSourceTabHostController
    {
        public SQLServerDataSourceViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SQLServerDataSourceViewController(NSCoder coder) : base(coder)
        {
        }

        public SQLServerDataSourceViewController(RemoteDesktopManager.Managers.ConnectionEngine engine, SQLServerConnectionDataSource dataSource) : base(engine, dataSource)
        {
            _cloneDataSource = dataSource.Clone();
        }

        public static float MaxWidth => 542;

        public new SQLServerConnectionDataSourceModel ConnectionDataSource => base.ConnectionDataSource as SQLServerConnectionDataSourceModel;

        public SQLServerConnectionDataSource DataSource => base.DataSource as SQLServerConnectionDataSource;

        private readonly BaseConnectionDataSource _cloneDataSource;
        private PrivateVaultDataSourceViewController privateVaultDataSourceViewController;

        #region Overrides

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            privateVaultDataSourceViewController.SaveDataSource(DataSource);

            // SessionCachingType.Nothing maps to OfflineMode.Nothing; any other value maps to
            // HighLevel.
            DataSource.OfflineMode = ConnectionDataSource.DataSource.SessionCachingType == SessionCachingType.Nothing
                ? OfflineMode.Nothing
                : OfflineMode.HighLevel;
            DataSource.OfflineCacheDirty(_cloneDataSource);

            return true;
        }

        protected override void LoadTabs()
        {
            AddTab(UIResources.gbGeneral, new SQLServerConnectionTabViewController(DataSource));
            AddTab(UIResources.gbSettings, new SQLServerSettingsTabViewController(DataSource));
            AddTab(UIResources.gbUpgrade, new SQLServerUpgradeTabViewController(DataSource));
            
            // Created after the general, settings and upgrade tabs and stored for OnBeforeOKClick
            // to save through.
            privateVaultDataSourceViewController = new PrivateVaultDataSourceViewController(DataSource);

            AddTab(UIResources.gbPrivateVault, privateVaultDataSourceViewController);
            AddTab(UIResources.gbVPN, new DataSourceVPNInfoTabViewController(DataSource));
            AddTab(UIResources.gbAdvanced, new SQLServerAdvancedTabViewController(DataSource));
        }

        #endregion
    }
}
