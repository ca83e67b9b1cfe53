/*
 * Stores and loads per-user dashboard widget layouts on the server through the parent
 * RDMSConnectionDataSource's Client, and reports that layouts are not saved to local app data.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.Business.Shared.Dashboard;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMSDashboardSubDataSource : DashboardSubDataSource
    {
        public override bool IsLocalAppDataSave => false;

        /// <summary>
        /// Available only when the server meets the given minimum version.
        /// </summary>
        public override bool IsSupported => DataSource.IsSupportedSinceVersion("2023.1.1.0", true);

        protected RDMSConnectionDataSource DataSource => Parent as RDMSConnectionDataSource;

        /// <summary>
        /// Adding and editing both go through the same save call with the user ID and layout.
        /// </summary>
        public override void AddDashboardVaultLayout(DashboardWidgetVaultLayout widgetVaultLayout, Guid userId)
        {
            DataSource.Client.SaveDashboardWidgetLayout(userId, widgetVaultLayout);
        }

        public override void DeleteDashboardVaultLayout(Guid layoutID, Guid userId) { }

        public override void EditDashboardVaultLayout(DashboardWidgetVaultLayout widgetVaultLayout, Guid userId)
        {
            DataSource.Client.SaveDashboardWidgetLayout(userId, widgetVaultLayout);
        }

        /// <summary>
        /// The lookup passes the layout, user and vault IDs together to the server.
        /// </summary>
        public override DashboardWidgetVaultLayout GetDashboardVaultLayoutByID(Guid vaultLayoutID, Guid userId, Guid vaultId)
        {
            return DataSource.Client.GetDashboardWidgetLayout(vaultLayoutID, userId, vaultId);
        }
    }
}
