using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The log list's loading: the date range of the selected filter and the PAM logs read in it.
    /// </summary>
    public partial class PamConnectionLogListViewController
    {
        /// <summary>
        /// Takes the range of the selected filter; a filter with no bound leaves that bound open
        /// (the earliest or the latest date). The custom filter keeps the dates already chosen.
        /// </summary>
        private void SetDateFilterValues()
        {
            startDateTime = SelectedDateFilterValue.GetStartDate(startDateTime).GetValueOrDefault(DateTime.MinValue);
            endDateTime = SelectedDateFilterValue.GetEndDate(endDateTime).GetValueOrDefault(DateTime.MaxValue);
        }

        /// <summary>
        /// Reads the PAM logs of the vault shown (all vaults for the PAM root or no entry) in the
        /// date range, then fills the list on the main thread and clears LoadingLogs.
        /// </summary>
        private void LoadLogs()
        {
            LogDto[] logs = [];
            try
            {
                var pam = Engine?.DataSource?.Pam;
                if (pam != null)
                {
                    SetDateFilterValues();

                    var connection = cachedConnection;
                    var parameters = new LogQueryParams
                    {
                        PamVaultId = connection == null || ConnectionDefinitionManager.IsPamRootType(connection) ? null : connection.ID,
                        From = startDateTime == DateTime.MinValue ? null : startDateTime,
                        To = endDateTime == DateTime.MaxValue ? null : endDateTime,
                    };

                    logs = pam.GetPamLogs(parameters)?.LogEntries?.ToArray() ?? [];
                }
            }
            catch (Exception exception)
            {
                LogManager.LogSilentError(exception);
            }

            InvokeOnMainThread(() =>
            {
                if (arrayController != null)
                {
                    arrayController.Content = NSArray.FromNSObjects(logs.Select(log => (NSObject)new LogItem(log)).ToArray());
                }

                LoadingLogs = false;
            });
        }
    }
}
