/*
 * Hosts the tabs for an RDMS connection data source, validating the name and server and then
 * saving private vault and offline settings when OK is pressed. The constructor clones the data
 * source before any tab edits it. LoadTabs creates and keeps the private vault controller that
 * OnBeforeOKClick later saves through. OK passes the base check first, then ValidateDataSource,
 * and only then writes the private vault values, sets the offline mode from the session caching
 * type, and hands the snapshot to OfflineCacheDirty.
 */
using System;
using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class RDMSDataSourceViewController : BgalvoTecSourceTabHostController
    {
        public RDMSDataSourceViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDMSDataSourceViewController(NSCoder coder) : base(coder)
        {
        }


        public RDMSDataSourceViewController(ConnectionEngine engine, RDMSConnectionDataSource dataSource) : base(engine, dataSource)
        {
            // Snapshot taken before any tab edits the data source, and later handed to
            // OfflineCacheDirty.
            _cloneDataSource = dataSource.Clone();
        }

        public static float MaxWidth => 671;

        public new RDMSConnectionDataSourceModel ConnectionDataSource => base.ConnectionDataSource as RDMSConnectionDataSourceModel;

        public RDMSConnectionDataSource DataSource => base.DataSource as RDMSConnectionDataSource;

        private readonly BaseConnectionDataSource _cloneDataSource;
        private PrivateVaultDataSourceViewController privateVaultDataSourceViewController;

        #region Validation

        /// <summary>
        /// Checks the name, then that a server is present, then the server's URL format. The first
        /// failure shows its message and returns false, so only one message appears. For example, a
        /// blank name with a bad URL reports only the name.
        /// </summary>
        public static bool ValidateDataSource(RDMSConnectionDataSourceModel model)
        {
            if (string.IsNullOrWhiteSpace(model.Name))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheDataSourceNameIsRequired);
                return false;
            }

            if (string.IsNullOrWhiteSpace(model.Server))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheServerUrlIsRequired);
                return false;
            }

            if (!ValidationHelper.IsValidWebUrl(model.Server))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheServerUrlIsInvalid);
                return false;
            }

            return true;
        }

        #endregion

        #region Overrides

        public override bool OnBeforeOKClick()
        {
            // The || short-circuits, so validation runs only after the base check passes. Either
            // failure returns before the private vault values are saved.
            if (!base.OnBeforeOKClick() || !ValidateDataSource(ConnectionDataSource))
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
            // Stored so that OnBeforeOKClick saves through the same instance shown in the tab.
            privateVaultDataSourceViewController = new PrivateVaultDataSourceViewController(DataSource);

            AddTab(UIResources.gbGeneral, new RDMSConnectionTabViewController(DataSource));
            AddTab(UIResources.gbPrivateVault, privateVaultDataSourceViewController);
            AddTab(UIResources.gbVPN, new DataSourceVPNInfoTabViewController(DataSource));
            AddTab(UIResources.gbAdvanced, new RDMSAdvancedTabViewController(DataSource));
        }

        #endregion
    }
}
