using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members the built GTK pieces (6.2, 7.2, 8.2, 11.2) and 024's ActionService call from their version's
    /// ActionManager.ImportAndBrowse.cs, ActionManager.DataSourceAndAccount.cs, ActionManager.ViewAndBackup.cs and ActionManager.14.cs, which stay out of the build since their other members are copies of 024's.
    /// </summary>
    public static partial class ActionManager
    {
        public static bool ValidateBatchEdit(Connection[] connections) => ValidateBatchEdit(connections, (engine, connection) => engine.Security.CanEdit(connection));

        public static bool ValidateBatchEditInformation(Connection[] connections) => ValidateBatchEdit(connections, (engine, connection) => engine.Security.CanEditInformation(connection));

        private static bool ValidateBatchEdit(Connection[] connections, Func<ConnectionEngine, Connection, CanSaveResult> canSave)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return false;
            }

            foreach (Connection connection in connections)
            {
                CanSaveResult result = canSave(EngineCurrencyManager.EngineOrDefault(connection), connection);
                if (!result.Result)
                {
                    UIManager.ShowAccessDenied(result);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Both the entry and its linked OTP entry need execute or password-view rights; without a linked entry the
        /// entry's own rights count twice.
        /// </summary>
        public static bool CanCopyOTP(Connection currentConnection, ConnectionEngine engine)
        {
            if (currentConnection == null || currentConnection.IsExternalRepository || currentConnection.CredentialConnectionID == ConnectionGuid.CredPAM)
            {
                return false;
            }

            if (CredentialTypeManager.Find(currentConnection) is { SupportCopyCredentials: false } || !OtpHelper.UsesOTP(currentConnection))
            {
                return false;
            }

            bool currentHasRights = engine.Role.CanExecute(currentConnection) || engine.Security.CanViewPassword(currentConnection);
            Connection linkedOTP = OtpHelper.GetLinkedOTPEntry(currentConnection, true);
            bool linkedHasRights = linkedOTP == null || linkedOTP == currentConnection
                ? currentHasRights
                : engine.Role.CanExecute(linkedOTP) || engine.Security.CanViewPassword(linkedOTP);

            return currentHasRights && linkedHasRights;
        }

        private static void BatchEdit(Connection[] connections, Action<Connection> action, IConnectionSource source)
        {
            // Any entry the user may not edit stops the whole batch before a single action runs.
            if (connections == null || action == null || !ValidateBatchEdit(connections))
            {
                return;
            }

            var dataSource = PrivateConnectionManager.IsCurrent ? PrivateConnectionManager.PrivateDataSource : ConnectionManager.DataSource;
            dataSource.BeginBatch();
            try
            {
                foreach (Connection connection in connections)
                {
                    action(connection);
                }

                // An embedded child is saved through its parent, queued once.
                var saved = connections.Where(c => !c.IsChildLegacy).ToList();
                foreach (Connection connection in connections.Where(c => c.IsChildLegacy))
                {
                    var parent = saved.Find(c => c.ID == connection.ParentLegacy.ID);
                    if (parent == null)
                    {
                        parent = connection.ParentLegacy;
                        saved.Add(parent);
                    }

                    parent.RemoveChildLegacy(connection);
                    parent.AddChild(connection);
                }

                foreach (Connection connection in saved.Select(c => c.Clone(true, true)).ToList())
                {
                    if (saved.Count > 1)
                    {
                        UIManager.ShowWaitProgress(MsgResources.Saving + @"...");
                    }

                    ConnectionManager.SaveConnection(dataSource, connection);
                }
            }
            finally
            {
                dataSource.EndBatch();
                UIManager.HideWaitProgress();
            }

            source.RefreshView();
        }

        private static void BatchEditConnectionOverride(OverrideMode overrideMode, IConnectionSource source)
        {
        }

        private static void CheckCollapseOnOpen(Connection currentConnection)
        {
        }

        private static void CheckMinimizeOnOpen(Connection currentConnection, OpenConnectionMode mode)
        {
        }

        /// <summary>
        /// With the check on, drops the entries already open, except for the protocol mode.
        /// </summary>
        private static Connection[] CheckOpenedConnections(bool checkOpenedConnection, OpenConnectionMode openConnectionMode, Connection[] currentConnections)
        {
            if (!checkOpenedConnection || openConnectionMode == OpenConnectionMode.Protocol)
            {
                return currentConnections;
            }

            return currentConnections.Where(connection => !OpenedConnectionManager.IsOpened(connection)).ToArray();
        }

        internal static Connection DoRefreshBeforeCopyFromEntry(IConnectionSource source, Connection connection)
        {
            // The policy forces a refresh; without it, the data source setting decides whether to
            // refresh before copying.
            if (!PolicyManager.Policy.ForceRefreshBeforeCopyFromEntry)
            {
                if (!ConnectionManager.DataSource.Engine.DataSourceSettings.RefreshBeforeCopyFromEntry)
                {
                    return connection;
                }
            }

            return DoRefreshConnection(source, connection);
        }

        public static Connection DoRefreshBeforeEditEntry(IConnectionSource source, Connection connection = null, bool returnNull = true)
        {
            if ( !OptionManager.Options.RefreshBeforeEdit &&
                 !PolicyManager.Policy.ForceRefreshBeforeEditEntry &&
                 !ConnectionManager.DataSource.Engine.DataSourceSettings.RefreshBeforeEditEntry)
            {
                // When no option, policy or vault setting asks for a refresh, returnNull decides
                // whether callers get null or the connection passed in.
                return returnNull ? null : connection;
            }

            return DoRefreshConnection( source, connection );
        }
    }
}
