/*
 * Stores each user's dashboard layouts on a hub server by passing every call to
 * DaldevelHubDataSourceManager along with the parent data source's ID. Add and edit both upsert,
 * delete removes by layout ID alone, and reads return null when the user is not logged in. Manager
 * exceptions go to the parent if it implements IHubExceptionHandler and are dropped otherwise.
 * Parent must be a HubConnectionDataSource, because DataSource is null otherwise.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using RemoteDesktopManager.Business.Shared.Dashboard;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubDashboardSubDataSource : DashboardSubDataSource
    {
        public override bool IsLocalAppDataSave => false;

        public override bool IsOfflineEditSupported => false;

        /// <summary>
        /// Support requires the server to report version 2023.1.1 or later for this data source.
        /// </summary>
        public override bool IsSupported => DaldevelHubDataSourceManager.IsSupportedByServerSince(DataSource.ID, new Version(2023, 1, 1));

        protected HubConnectionDataSource DataSource => Parent as HubConnectionDataSource;

        public override void AddDashboardVaultLayout(DashboardWidgetVaultLayout widgetVaultLayout, Guid userID)
        {
            try
            {
                DaldevelHubDataSourceManager.UpsertDashboard(DataSource.ID, userID, widgetVaultLayout);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public override void DeleteDashboardVaultLayout(Guid layout, Guid userID)
        {
            try
            {
                // Only the layout ID identifies the dashboard to remove.
                DaldevelHubDataSourceManager.DeleteDashboard(DataSource.ID, layout);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public override void EditDashboardVaultLayout(DashboardWidgetVaultLayout widgetVaultLayout, Guid userID)
        {
            try
            {
                DaldevelHubDataSourceManager.UpsertDashboard(DataSource.ID, userID, widgetVaultLayout);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public override DashboardWidgetVaultLayout GetDashboardVaultLayoutByID(Guid vaultLayoutID, Guid userID, Guid vaultID)
        {
            if (!DataSource.IsLogged)
            {
                return null;
            }

            // The caller's vaultID is replaced with a fixed GUID, so the list lookup never uses
            // the passed value.
            vaultID = ExtensionUtils.ToGuid("00000000-0000-0000-0000-000000910BA1");

            try
            {
                // An empty layout ID returns the user's first dashboard, or null if there are
                // none; otherwise that specific layout is fetched.
                return vaultLayoutID == Guid.Empty
                    ? DaldevelHubDataSourceManager.GetUserDashboards(DataSource.ID, vaultID).FirstOrDefault()
                    : DaldevelHubDataSourceManager.GetUserDashboard(DataSource.ID, vaultLayoutID);
            }
            catch (Exception e)
            {
                HandleException(e);
                return null;
            }
        }


        private void HandleException(Exception e)
        {
            // When the parent cannot handle the exception, it is discarded, and the caller sees
            // only null or no effect.
            if (Parent is IHubExceptionHandler hubExceptionHandler)
            {
                hubExceptionHandler.HandleException(e);
            }
        }
    }
}
