/*
 * Acts on connection log entries: it flags long-open connections as closed automatically, lets a
 * user close one by hand, and opens views to read or edit an entry's prompts and comment. The
 * automatic path runs through DoFlagAsClosedAutoRefresh, which checks connection readiness,
 * offline state, logging support, role rights and data source settings. It then passes the opened
 * connections and the day limit to FlagAsClosedAdvancedAutomatic, which calls FlagAsClosed for
 * each entry past the limit. Edit actions show a dialog and, unless it is canceled, copy its
 * result into the entity and save it through the current data source's UpdateLog.
 */
using System;
using System.Collections.Concurrent;
using System.Web;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class LogActions
    {
        public static void DoFlagAsClosedAutoRefresh()
        {
            // The counter is reset on every call, including calls that return early at any of the
            // checks below.
            TickManager.ResetTickCounter(nameof(LogActions));

            if (!ConnectionManager.IsReady || OfflineManager.IsOffline)
            {
                return;
            }

            var datasource = ConnectionManager.DataSource;
            ConnectionEngine engine = datasource.Engine;

            // All three must hold: the data source is logged, its log supports automatic flagging,
            // and the role has access for the combined Manage, View and Edit flag value.
            if (!datasource.IsLogged || !datasource.Log.IsFlagAsClosedAutomaticallySupported ||
                (!engine.Role.HasAccess(SecurityRoleDataSourceRight.Manage | SecurityRoleDataSourceRight.View |
                                        SecurityRoleDataSourceRight.Edit)))
            {
                return;
            }

            if (!engine.DataSourceSettings.FlagAsClosedAutomatically)
            {
                return;
            }

            int daysLimit = engine.DataSourceSettings.FlagAsClosedAutomaticallyDays;

            // A zero or negative day count turns the pass off even when the setting is enabled.
            if (daysLimit <= 0)
            {
                return;
            }           

            FlagAsClosedAdvancedAutomatic(datasource.Log.GetOpenedConnections(engine), daysLimit);
        }

        public static void FlagAsClosed(ConnectionLogEntity connectionLog)
        {
            if (connectionLog is null || OfflineManager.IsOffline)
            {
                return;
            }

            LogManager.LogConnectionClosedManual(connectionLog);
        }

        /// <summary>
        /// Public entry point for the automatic pass; it only delegates.
        /// </summary>
        public static void FlagAsClosedAutoRefresh()
        {
            DoFlagAsClosedAutoRefresh();
        }

        private static void FlagAsClosedAdvancedAutomatic(ConnectionLogEntity[] listConnectionLog, int daysLimit)
        {           
            // Guards against a null or empty array and repeats the day-limit check for direct
            // callers.
            if( ArrayUtils.IsNullOrEmpty(listConnectionLog) || daysLimit <= 0)
            {
                return;
            }

            foreach (var connectionLog in listConnectionLog)
            {
                // Entries with no start time are never flagged.
                if (connectionLog.StartDateTimeUTC.HasValue)
                {
                    // With a limit of 3 days, an entry started 80 hours ago gives start plus 72
                    // hours, which is before now, so it is flagged; one started 70 hours ago is
                    // not.
                    if (connectionLog.StartDateTimeUTC.Value.AddDays(daysLimit) < DateTime.UtcNow)
                    {
                        // Routing through FlagAsClosed repeats the offline check for each entry.
                        LogActions.FlagAsClosed(connectionLog);
                    }
                }
            }
        }

        public static void EditLogClosePrompt(ConnectionLogEntity connectionLog)
        {
            // Unlike EditLogEntryComment, this has no offline check before showing the dialog.
            if (connectionLog is null)
            {
                return;
            }

            var result = UIService.ShowEditConnectionLogCloseConnectionCommentView(connectionLog);

            // On cancel the entity is left untouched; on confirm both the prompt and the ticket
            // number are overwritten and then saved.
            if( !result.Canceled)
            {
                connectionLog.ClosePrompt = result.Message;
                connectionLog.TicketNumber = result.TicketNumber;
                ConnectionManager.DataSource.Log.UpdateLog(connectionLog);
            }

        }

        public static void EditLogEntryComment(ConnectionLogEntity connectionLog)
        {
            // Null entries and offline mode both skip the dialog entirely.
            if (connectionLog == null || OfflineManager.IsOffline)
            {
                return;
            }

            var result = UIService.ShowEditConnectionLogNote(connectionLog);

            if (!result.Canceled)
            {
                connectionLog.Comment = result.Message;
                ConnectionManager.DataSource.Log.UpdateLog(connectionLog);
            }
        }

        public static void EditLogOpenPrompt(ConnectionLogEntity connectionLog)
        {
            if (connectionLog is null)
            {
                return;
            }

            var result = UIService.ShowEditConnectionLogOpenConnectionComment(connectionLog);

            // Mirrors EditLogClosePrompt but writes the opening prompt instead of the closing one.
            if (!result.Canceled)
            {
                connectionLog.Prompt = result.Message;
                connectionLog.TicketNumber = result.TicketNumber;
                ConnectionManager.DataSource.Log.UpdateLog(connectionLog);
            }
        }

        public static void ViewLogClosePrompt(ConnectionLogEntity connectionLog)
        {
            if (connectionLog is null)
            {
                return;
            }

            // Display only; nothing is written back to the log.
            UIService.ShowConnectionLogClosePrompt(connectionLog);
        }

        public static void ViewLogEntry(ConnectionLogEntity connectionLog)
        {
            if (connectionLog is null)
            {
                return;
            }

            UIService.ShowConnectionLogEntryView(connectionLog);
        }

        public static void ViewLogOpenPrompt(ConnectionLogEntity connectionLog)
        {
            if (connectionLog is null)
            {
                return;
            }

            UIService.ShowConnectionLogOpenPrompt(connectionLog);
        }

        // The engine-first call forms of the front end's log views: the log entity carries its own data source.
        public static void EditLogEntryComment(ConnectionEngine engine, ConnectionLogEntity connectionLog) => EditLogEntryComment(connectionLog);

        /// <summary>
        /// The engine argument is ignored; closing follows the single-argument overload's null and
        /// offline checks.
        /// </summary>
        public static void FlagAsClosed(ConnectionEngine engine, ConnectionLogEntity connectionLog) => FlagAsClosed(connectionLog);

        public static void ViewLogClosePrompt(ConnectionEngine engine, ConnectionLogEntity connectionLog) => ViewLogClosePrompt(connectionLog);

        public static void ViewLogEntry(ConnectionEngine engine, ConnectionLogEntity connectionLog) => ViewLogEntry(connectionLog);

        public static void ViewLogOpenPrompt(ConnectionEngine engine, ConnectionLogEntity connectionLog) => ViewLogOpenPrompt(connectionLog);
    }
}
