// Members of ActionManager moved whole from ActionManager.ShowTools.cs (a GTK piece): they use no GTK type and the macOS side calls them.
using Core;
using Daldevel.RemoteDesktopManager.Business.Connections.Attributes;
using Daldevel.RemoteDesktopManager.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static Connection[] PrepareBatchEdit(bool checkSupport, IConnectionSource source, bool useSelection = false, bool batchEditInformation = false)
        {
            var parentConnections = source.CurrentConnections; // Get selected connection
            // Null means nothing was selected; an empty array means the selection expanded to
            // nothing. Callers can tell the two apart.
            if (ArrayUtils.IsNullOrEmpty(parentConnections))
            {
                return null;
            }
            // Expands the selection with its subconnections, so a folder selection batch-edits
            // everything under it; the results still have to pass the view check below.
            var connections = ConnectionManager.RefreshConnections(parentConnections, false, null).Connections; // Get selected connection and all subconnections
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return Array.Empty<Connection>();
            }

            // The root-view default comes from the engine of the focused connection, and is then
            // applied to every connection in the selection.
            var currentRoleCanViewRootDefault = EngineCurrencyManager.EngineOrDefault(source.CurrentConnection).Role.CanViewRootDefault;

            var connectionsToBatchEdit = new List<Connection>();
            connectionsToBatchEdit.AddRange(connections.Where(connection => EngineCurrencyManager.EngineOrDefault(connection).Role.CanView(connection, currentRoleCanViewRootDefault)));

            // Clones are edited so the loaded connections stay untouched until a batch save; the
            // clones are also what gets returned when support is not checked.
            connections = connectionsToBatchEdit.Select(c => c.Clone()).ToArray();

            if (!checkSupport)
            {
                return connections;
            }

            connectionsToBatchEdit.Clear();
            // Narrows the cloned set to types that support batch edit. Validation below runs only
            // on these supported entries.
            connectionsToBatchEdit = connections.Where(connection => ConnectionTypeManager.SupportBatchEdit(connection.ConnectionType, connection.ConnectionSubType)).ToList();

            if (connectionsToBatchEdit.Count == 0)
            {
                UIManager.ShowMessage(MsgResources.BatchEditIsNotSupportedForAnySelectedTypeOfSession);
                // Returns null, not an empty array, once the user has been told that no selected
                // type is supported.
                return null;
            }

            var connectionsTobatchEdit = connectionsToBatchEdit.ToArray();

            if (batchEditInformation)
            {
                // When validation fails the result is an empty array, not null, so callers see
                // "nothing to edit" without a second message.
                return ValidateBatchEditInformation(connectionsTobatchEdit) ? connectionsTobatchEdit : Array.Empty<Connection>();
            }

            return ValidateBatchEdit(connectionsTobatchEdit) ? connectionsTobatchEdit : Array.Empty<Connection>();
        }

        public static void ResetAllSavedCredentials(IConnectionSource source)
        {
            // Support is not checked here, so every viewable connection in the selection,
            // including subconnections, gets its credentials cleared.
            var connectionsTobatchEdit = PrepareBatchEdit(false, source);

            if (!ValidateBatchEdit(connectionsTobatchEdit))
            {
                return;
            }

            if (UIService.ShowYesNoQuestionMessage(MsgResources.ConfirmResetAllCredential) == DialogResult.Yes)
            {
                BatchEdit(connectionsTobatchEdit, aConnection => aConnection.ClearCredential(), source);
            }
        }

        public static void ResetAllSavedPasswords(IConnectionSource source)
        {
            var connectionsToBatchEdit = PrepareBatchEdit(false, source);

            if (!ValidateBatchEdit(connectionsToBatchEdit))
            {
                return;
            }

            if (UIService.ShowYesNoQuestionMessage(MsgResources.ConfirmResetPassword) == DialogResult.Yes)
            {
                BatchEdit(connectionsToBatchEdit, aConnection => aConnection.ClearPassword(), source);
            }
        }

        public static void SelectAndOpen(IConnectionSource source)
        {
            if (source?.CurrentConnection == null)
            {
                return;
            }

            // The connection is kept before the switch, because the vault switch can change or
            // drop the selection.
            var currentConnection = source.CurrentConnection;

            SwitchToConnectionRepository(source.CurrentConnection);

            // Connection can be lost if the switch to the datasource was not successfull or if the connection was removed
            if (source?.CurrentConnection == null)
            {
                return;
            }

            // If the selected connection after the switch to the datasource do not match, annule the connection opening
            if (source.CurrentConnection.ID != currentConnection.ID)
            {
                return;
            }

            OpenConnections(OpenConnectionMode.Normal, source, source.IsGroupSelected);
        }
    }
}
