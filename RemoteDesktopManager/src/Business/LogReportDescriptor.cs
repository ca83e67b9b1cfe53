/*
 * Shared base for log-based reports. GetLogs reads connection log rows for a filter from the
 * current data source, keeps only the rows the current user may see according to HasAccess, and
 * wraps them in a sortable binding list. Any exception is logged and turned into a null result, so
 * callers must handle null.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;


namespace Daldevel.RemoteDesktopManager.Business
{
    public abstract class LogReportDescriptor : ReportDescriptor
    {
        protected SortableBindingList<ConnectionLogEntity> GetLogs(LogFilter filter)
        {
            try
            {
                using (DebugStopwatchManager.Create("Global.GetLog"))
                {
                    // The raw log is wrapped, filtered through HasAccess, then copied to an array
                    // for a new outer list; the stopwatch scope times both the fetch and the
                    // filtering.
                    return new SortableBindingList<ConnectionLogEntity>(new SortableBindingList<ConnectionLogEntity>(ConnectionManager.DataSource.Log.GetLog(filter)).Where(HasAccess).ToArray());
                }   
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }

            return null;

        }

        protected bool HasAccess(ConnectionLogEntity dataRow)
        {
            var engine = EngineCurrencyManager.DataSourceEngine;

            // Administrators and vault owners see every row, whatever its connection.
            if (engine.IsAdminOrVaultOwner)
            {
                return true;
            }

            var connectionId = dataRow.ConnectionID.ToString();

            if (string.IsNullOrEmpty(connectionId))
            {
                return false;
            }

            // Other users see a row only when its connection ID resolves to a connection the
            // engine can find, so rows for deleted or inaccessible connections are dropped.
            return engine.FindConnection(connectionId) != null;
        }
    }
}
