using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Synchronizers;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class SyncTypeManager
    {
        /// <summary>
        /// Runs a synchronizer entry (what opening it does, ConnectionSyncConnector): its kind creates the entries of
        /// its source, and the differences with the entries it created before are applied to the entry's data source
        /// (added, updated, moved, expired or deleted, each logged on the synchronizer entry); unless the entry is
        /// silent, the changes are then shown.
        /// </summary>
        internal static void Synchronize(Connection connection)
        {
            var descriptor = connection == null || Disabled ? null : Find(connection);
            var engine = descriptor == null ? null : EngineCurrencyManager.FromConnection(connection);
            if (engine == null)
            {
                return;
            }

            var result = new SyncConnectionResult(1, engine.DataSource?.IDString, engine.RepositoryID) { IsManual = true };
            if (!descriptor.Sync(result, connection))
            {
                return;
            }

            var log = SynchronizerResultsProcessor.ProcessResult(new ExecutionContext(engine), result);
            if (!connection.Sync.IsSilent && !string.IsNullOrEmpty(log.Message))
            {
                UIService.ShowSyncResult(log.Message);
            }
        }

        /// <summary>
        /// The host services a synchronizer's results are applied with: the entries of the engine's data source, the
        /// main window's progress and refresh, and LogManager.
        /// </summary>
        private sealed class ExecutionContext(ConnectionEngine engine) : ISynchronizerExecutionContext
        {
            public bool AllowShortcuts => engine.DataSourceSettings.AllowShortcuts;

            public bool AllowVirtualGroups => engine.DataSourceSettings.AllowVirtualGroups;

            public void AddLog(Connection source, string message) => LogManager.LogConnectionInformation(source, message);

            public Connection ApplyVariables(Connection connection) => VariableManager.ApplyVariables(connection);

            public void BeginBatch() => engine.DataSource.BeginBatch();

            public bool CanProcessResults(SyncConnectionResult result) => engine.DataSource != null && !Disabled;

            public Connection CreateConnectionInstance(ConnectionType connectionType) => ConnectionManager.CreateConnectionInstance(engine, connectionType);

            public Connection CreateDefaultTypeTemplate(GroupConnectionType type, string groupPath) => TemplateManager.CreateDefaultTypeTemplate(type, string.Empty, false, groupPath);

            public Connection CreateFromTemplate(string templateId, bool allowEmpty, ConnectionType defaultType) => TemplateManager.CreateFromTemplate(templateId, allowEmpty, defaultType, engine);

            public Connection CreateGroupConnection(string groupPath) => ConnectionManager.CreateGroupConnection(groupPath);

            public void DeleteConnection(Connection connection) => ConnectionManager.DeleteConnection(engine, connection);

            public void EndBatch() => engine.DataSource.EndBatch();

            public string ExpandEnvironmentVariables(string value) => VariableManager.ExpandEnvironmentVariables(value);

            public Connection FindConnectionGroup(string groupPath) => engine.FindConnectionGroup(groupPath);

            public Connection[] GetAllConnections() => engine.ConnectionWithSubConnections;

            public OTPInfo GetConfiguredOTPInfo(Connection connection) => OtpHelper.GetConfiguredOTPInfo(connection);

            public Connection[] GetConnectionsFromCreationSource(string creationSource) => engine.ConnectionWithSubConnections
                .Where(c => string.Equals(c.CreationSource, creationSource, StringComparison.OrdinalIgnoreCase)).ToArray();

            public IEnumerable<Connection> GetConnectionsInGroup(string group, bool excludeGroup) => GroupConnectionManager.GetConnectionsInGroup(group, excludeGroup);

            public string GetNameExpanded(Connection connection) => connection.GetNameExpanded(engine);

            public Connection[] GetSubConnections(Connection connection) => engine.ConnectionWithSubConnections
                .Where(c => c.IsSubConnection && string.Equals(c.ParentID, connection.IDString, StringComparison.OrdinalIgnoreCase)).ToArray();

            public bool HasSubConnections(Connection connection) => GetSubConnections(connection).Length > 0;

            public void HideProgress() => UIManager.HideWaitProgress();

            public bool IsGroupDuplicate(Connection connection) => GroupConnectionTypeManager.IsDuplicate(connection, false, true, engine);

            public bool IsMassSavingAllowed() => false;

            public void LogDebug(string message) => LogManager.LogDebug(message);

            public void LogDebug(Exception exception) => LogManager.LogDebug(exception);

            public void LogError(Exception ex) => LogManager.LogError(ex);

            public void LogInfo(string message) => LogManager.LogInfo(message);

            public void LogSilentError(string message) => LogManager.LogSilentError(message);

            public void LogSilentError(Exception exception) => LogManager.LogSilentError(exception);

            public void LogSilentErrorWithoutErrorHandling(Exception exception) => LogManager.LogSilentErrorWithoutErrorHandling(exception);

            public void MoveSubConnections(Connection connection)
            {
                foreach (var subConnection in GetSubConnections(connection))
                {
                    subConnection.Group = connection.Group;
                    SaveConnection(subConnection);
                }
            }

            /// <summary>
            /// The synchronizer entries the service keeps are read again, as after any change of the data source's entries.
            /// </summary>
            public void PostProcessAction(SyncConnectionResult result) => SyncTypeService.Reset();

            public void Refresh() => UIManager.RefreshView();

            /// <summary>
            /// A new entry is added to the data source and its engine, an existing one saved.
            /// </summary>
            public bool SaveConnection(Connection connection)
            {
                if (engine.FindConnection(connection.ID) == null)
                {
                    ConnectionManager.AddConnection(engine, connection);
                }
                else
                {
                    ConnectionManager.SaveConnection(engine, connection);
                }

                return true;
            }

            public void SaveConnections(Connection[] connectionsToSave) => engine.DataSource.SaveConnections(connectionsToSave);

            public bool ShowMatchingDialog(List<SyncMatchEntry> entries, out List<SyncMatchEntry> selectedEntries)
            {
                selectedEntries = entries;
                return true;
            }

            public void ShowErrorMessage(string message) => UIManager.ShowErrorMessage(message);

            public void ShowProgress(string message, int current, int total) => UIManager.ShowWaitProgress($"{message} ({current}/{total})", WaitProgressMode.Statusbar);

            public void ShowWaitProgress(string v, WaitProgressMode statusbar = default) => UIManager.ShowWaitProgress(v, statusbar);

            public string[] SplitGroupPath(string groupPath) => GroupConnectionManager.SplitGroup(groupPath);

            public void UnParentSubConnections(Connection[] connections) => ActionManager.UnParentSubConnections(engine, connections);
        }
    }
}
