// Members of ActionManager moved whole from ActionManager.EditAndMacro.cs (a GTK piece in the copies group): the only copy of them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using System.Diagnostics;
using System.Threading.Tasks.Dataflow;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using System.Security.Policy;
using Daldevel.RemoteDesktopManager.Business.Logs;
using Debug = System.Diagnostics.Debug;
using System.Threading.Tasks.Sources;
using RemoteDesktopManager.AddOn;
using Daldevel.Utils;
using global::RemoteDesktopManager.AddOn;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using global::Daldevel.RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business.Helpers;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static void EditBusinessUnits(Guid? businessUnitID = null)
        {
            ShowSecurityManagement(new SecurityManagementOpenParameters(SecurityManagementOpenMode.EditBusinessUnits) { BusinessUnitID = businessUnitID });
        }

        public static bool EditConnection(IConnectionSource source)
        {
            if (source == null)
                return false;

            // A root selection is not treated as a group even when a group flag is set, so the
            // root never goes through the group-editing path.
            var isGroup = source.IsGroupSelected && !source.IsConnectionRootSelected;

            if ((source.CurrentConnection == null && !isGroup) ||
                !EngineCurrencyManager.EngineOrDefault(source.CurrentConnectionWithGroup).Security.EnableEdit(source.CurrentConnectionWithGroup))
                return false;

            var canEditResult = EngineCurrencyManager.EngineOrDefault(source.CurrentConnectionWithGroup)
                .Security.CanEdit(source.CurrentConnectionWithGroup);

            if (!canEditResult.Result)
            {
                UIManager.ShowAccessDenied(canEditResult);
                return false;
            }

            var connectionToEdit = source.CurrentConnection;

            string groupName = String.Empty;

            if (isGroup)
            {
                if (UIManager.IsShowGroupDetails && (UIManager.FrmMain.CurrentConnectionWithGroup != null))
                    groupName = UIManager.FrmMain.CurrentConnectionWithGroup.GroupMain;
                else
                    groupName = source.CurrentConnectionWithGroup.GroupMain;
            }

            // An entry refreshed from the data source, when available, replaces the selected one
            // so the edit starts from current values.
            connectionToEdit = DoRefreshBeforeEditEntry(source) ?? connectionToEdit;

            Connection extraEditorParameterConnection = null;

            Connection con = null;

            var engine = connectionToEdit != null ? EngineCurrencyManager.FromConnection(connectionToEdit) : EngineCurrencyManager.CurrentUIEngine;

            if (isGroup)
            {
                con = source.CurrentGroupConnection ?? engine.FindConnectionGroup(groupName);
            }
            else
            {
                if (connectionToEdit != null)
                {
                    // An entry with a legacy parent is edited through that parent. The child is
                    // kept so the editor opens on the matching child in Credential mode.
                    if (connectionToEdit.ParentLegacy != null)
                    {
                        extraEditorParameterConnection = connectionToEdit;
                        connectionToEdit = connectionToEdit.ParentLegacy;
                    }
                    
                    // Refresh connection to use the right user name in Offline mode
                    con = engine.FindConnection(connectionToEdit.ID);
                }

                if (con == null)
                {
                    source.RefreshView(false);
                    return false;
                }
            }

            if (con == null)
                return false;

            // The editor works on a clone so the engine's cached instance stays untouched until
            // SaveConnection runs. A cancelled dialog therefore leaves no partial changes behind.
            con = con.Clone();
            var subCons = engine.HasSubConnections(con);
            var ds = engine.DataSource;
            if (ConnectionStateManager.IsSupported())
            {
                var alreadyEdit = ConnectionManager.DataSource.State.GetLockEdit(con.ID.ToString());
                // A lock held by the current user is cleared, for example one left by an earlier
                // session. Only a lock that remains after this belongs to someone else and blocks
                // the edit.
                var clearedLock = ConnectionStateManager.ClearCurrentUserLockEdit(alreadyEdit, engine.DataSource);
                ConnectionStateManager.RefreshConnectionStates();

                if (alreadyEdit != null && !clearedLock)
                {
                    UIManager.ShowWarningMessage(string.Format(MsgResources.TheSessionXIsCurrentlyBeingEditedByY, VariableManager.ReplaceVariables(con.Name, con), alreadyEdit.CreationLoggedUserName));

                    return false;
                }

                try
                {
                    // The check-out verification can throw UserCancelConnectionException when the
                    // user cancels. That case is treated as a plain refusal to edit.
                    if (!ConnectionStateManager.VerifyCheckOutBeforeAction(con, engine))
                        return false;
                }
                catch (UserCancelConnectionException)
                {
                    return false;
                }
            }

            // Serialize the connection because the edit window modifies the object's reference.  This is the only way to compare the old/new object.
            var oldConnection = SerializationManager.SaveObjectToString(con)
                .Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", Environment.NewLine);
            // Hub entry permissions are snapshotted separately from the connection, so a
            // permissions-only edit still triggers a save even when the connection XML is
            // unchanged.
            var hubEntryPermissions = SerializationManager.SaveObjectToString(con.Hub.HubEntryPermissions)
                .Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", Environment.NewLine);

            // May be used w/ connection group
            var _oldGroupName = con.Group;

            ConnectionStateManager.LockEdit(con, engine);

            LogManager.LogConnectionPropertiesViewed(con);

            var ret = ShowConnectionEditor(new ConnectionEditorParameters()
            {
                Connection = extraEditorParameterConnection == null ? con : con.Children.FirstOrDefault(c => c.ID == extraEditorParameterConnection.ID),
                IsNew = false,
                ShowSidebar = true,
                ConnectionEditMode = extraEditorParameterConnection == null ? ConnectionEditMode.Connection : ConnectionEditMode.Credential,
                ConnectionEditMethod = ConnectionEditMethod.Edit
            });

            // No change applied
            if (ret != DialogResult.OK)
            {
                ConnectionManager.DataSource.State.ReleaseLockEdit(con.ID);

                return false;
            }

            var newHubEntryPermissions = SerializationManager.SaveObjectToString(con.Hub.HubEntryPermissions)
                .Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", Environment.NewLine);
            
            var newConnection = SerializationManager.SaveObjectToString(con)
                .Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", Environment.NewLine);

            var isFolderGroup = con.ConnectionType == ConnectionType.Group;
            var renamedGroup = isFolderGroup && _oldGroupName != con.Group;
            // The non-short-circuit & evaluates both sides. The rename counts only when this entry
            // has sub-connections, since those are the ones that must be moved to the new group
            // path.
            var changeGroupName = _oldGroupName != con.Group & subCons;

            // Save connection if any field was changed during editing
            if (oldConnection != newConnection ||
                hubEntryPermissions != newHubEntryPermissions)
            {
                var oldCon = SerializationManager.LoadObjectFromString<Connection>(oldConnection, false);
                // The stored old state is rebuilt from the snapshot because `con` itself now holds
                // the edited values. The group save flag is false when a folder was renamed, so
                // the rename branch below handles the children.
                ConnectionManager.SaveConnection(ds, con, oldCon, !renamedGroup, con.ConnectionType != ConnectionType.CredentialEntry);
            }

            SELROVIAConnectionManager.Add(con);

            var wasGroupRenamed = false;

            if (isFolderGroup)
            {
                source.CurrentConnectionsWithGroups?.ForEach(c => c.ResetNameFormatted());

                if (renamedGroup)
                {
                    // Manual rename of the child groups happens when the data source cannot rename
                    // child groups itself, or when the entry is private. Otherwise, only offline
                    // mode needs the rename written to the offline cache and reloaded.
                    if (!ds.SupportsChildGroupRename || con.IsPrivate)
                    {
                        RenameGroup(_oldGroupName, con.Group, con.ID);
                        wasGroupRenamed = true;
                    }
                    else if(OfflineManager.IsOffline)
                    {
                        OfflineManager.SaveRenameToOffline(ds, engine.ConnectionsAllNotSorted, _oldGroupName, con.Group);
                        ConnectionManager.LoadConnectionsFromOffline(engine);
                    }

                    UIManager.FrmMain.LoadAllConnectionView(true);
                }
            }

            if (changeGroupName)
            {
                MoveSubConnections(engine, con);
            }

            // The edit lock taken before the editor opened is released on every path that reaches
            // the editor: here after a save, and above when the dialog is cancelled. Returning
            // early between LockEdit and this point would leave the entry locked.
            ds.State.ReleaseLockEdit(con.ID);

            source.RefreshView(false);
            source.NotifyCurrentConnectionListChanged();

            if(wasGroupRenamed)
                source.SelectConnection(con);

            return true;
        }
    }
}
