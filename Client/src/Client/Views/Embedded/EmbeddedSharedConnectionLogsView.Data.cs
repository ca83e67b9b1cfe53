using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Embedded
{
    /// <summary>
    /// The shared activity log view's loading and filter lists (written from the view's callers): the
    /// date, date kind and page size choices, the messages searched before (kept in the options as the
    /// administration log view keeps them), and the fetch of the logs the filter selects.
    /// </summary>
    public partial class EmbeddedSharedConnectionLogsView
    {
        private void LoadOptions()
        {
            this.storeDateFilter.Clear();
            this.storeDateFilter.AppendValues(UIResources.lblAll, new StringTag("all"));
            var dateFilters = (DateFilter[])Enum.GetValues(typeof(DateFilter));
            foreach (var dateFilter in dateFilters)
            {
                this.storeDateFilter.AppendValues(dateFilter.ToString(), dateFilter);
            }
            this.cbDateFilter.Active = 1 + Array.IndexOf(dateFilters, DateFilter.Today);

            this.storeDateKind.Clear();
            foreach (var kind in new[] { ConnectionLogGridDateKind.LocalTime, ConnectionLogGridDateKind.LocalTimeInUTC, ConnectionLogGridDateKind.UTC, ConnectionLogGridDateKind.ServerLocalTime })
            {
                this.storeDateKind.AppendValues(kind.ToString(), kind);
            }
            this.cbDateKind.Active = 0;

            // The saved page size is chosen before the list is filled, so the change handler finds it.
            this.pageSize = OptionManager.OptionExtension.LogSharedPageSize;
            foreach (var size in this.pageSizes)
            {
                this.AddCbPageSize(size);
            }
            this.cbPageSize.Active = Math.Max(0, Array.IndexOf(this.pageSizes, this.pageSize));

            this.storeMessage.Clear();
            foreach (string message in OptionManager.Options.LogMessageFiltersArray ?? Array.Empty<string>())
            {
                this.AddMessageComboText(message);
            }
        }

        private void RefreshData()
        {
            var dataSource = this.Engine.DataSource;
            SortableBindingList<ConnectionActivityLogReportItem> logs;

            if (dataSource.IsHub || dataSource.IsHubPersonal)
            {
                this.hubLogSubDataSource ??= dataSource.Log as HubLogSubDataSource;
                logs = this.LoadHubBatchLogs();
            }
            else
            {
                var items = dataSource.Log.GetLog(this.GetLogFilter()).ToConnectionActivityLogReportItems(this.Engine).AsEnumerable();

                // Without the ViewLogs right, only the logs of entries the engine can reach stay.
                if (!this.Engine.Context.IsAdministrator && !this.Engine.Role.HasAccess(SecurityRoleDataSourceRight.ViewLogs))
                {
                    items = items.Where(this.HasAccess);
                }

                // Message types 133 and 134 are the user-specific settings logs.
                if (!this.chkShowUserSpecificSettingsLogs.Active)
                {
                    items = items.Where(i => i.ConnectionLogEntity.MessageType != 133 && i.ConnectionLogEntity.MessageType != 134);
                }

                var list = items.ToList();
                if (dataSource.IsBrarovan)
                {
                    // The total drives the page count; the grid shows the current page.
                    this.totalLogCount = list.Count;
                    list = list.Skip((this.currentPage - 1) * this.pageSize).Take(this.pageSize).ToList();
                }

                logs = new SortableBindingList<ConnectionActivityLogReportItem>(list);
            }

            this.LoadConnectionLogList(logs);
            this.UpdateCount(logs.Count);
            this.SetControlStates();
        }

        /// <summary>
        /// The searched message goes first in the kept list, without repeating it.
        /// </summary>
        private void AddLogMessageFilter()
        {
            if (this.Message == null) return;

            OptionManager.Options.LogMessageFiltersArray = (OptionManager.Options.LogMessageFiltersArray ?? Array.Empty<string>()).Where(m => m != this.Message).Prepend(this.Message).ToArray();
            this.storeMessage.Clear();
            foreach (string message in OptionManager.Options.LogMessageFiltersArray)
            {
                this.AddMessageComboText(message);
            }
        }

        private void AddLogOnOpenCommentsFilter()
        {
            if (this.OnOpenComments == null || StoreHolds(this.storeOnOpenComment, this.OnOpenComments)) return;
            this.AddConnectionOpenCommentsComboText(this.OnOpenComments);
        }

        private void AddLogOnCloseCommentsFilter()
        {
            if (this.OnCloseComments == null || StoreHolds(this.storeOnCloseComment, this.OnCloseComments)) return;
            this.AddConnectionCloseCommentsComboText(this.OnCloseComments);
        }

        private static bool StoreHolds(ListStore store, string text)
        {
            bool found = false;
            store.Foreach((model, path, iter) => found = (model.GetValue(iter, 0) as string) == text);
            return found;
        }
    }
}
