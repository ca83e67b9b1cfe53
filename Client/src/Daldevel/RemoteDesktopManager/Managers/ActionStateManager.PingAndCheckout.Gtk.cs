// ActionStateManager.PingAndCheckout.cs's states whose commands open the Linux program's GTK views and windows (EmbeddedRecordingView,
// CheckIsOnlineWindow, its ConnectionTreeView) or call its static SessionMenuManager.SaveAsTemplate, moved whole from it: the Linux program builds them
// (Client.Gtk.props); the macOS program's menus use none of these states and it holds none of those forms.
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers;

internal static partial class ActionStateManager
{
    /// <summary>
    /// Hidden when the data source has no recording support, when the engine is offline, when
    /// nothing is selected, and for virtual groups, private vaults and root selection. It also
    /// needs the CanViewLogSession right and no limited mode.
    /// </summary>
    internal static Client.Views.Controls.ActionState ViewConnectionRecordingState => viewConnectionRecordingState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) =>
                SessionRecordingManager.IsSupported(states.Engine.DataSource)
                && !states.Engine.IsOffline
                && states.ConnectionWithGroup is not null
                && !states.ConnectionWithGroup.GroupDetails.IsVirtual
                && !IsPrivateVault(states)
                && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.CanViewLogSession)
                && IsNotLimitedMode(states)
                && !states.IsRootSelected,
            Command = (engine, source) =>
            {
                if (source.CurrentConnection is null)
                {
                    return;
                }

                // With the root selected, the engine's root connection is used instead of the
                // selected entry's connection-with-group.
                var connectionWithGroup = source.IsConnectionRootSelected ? engine.RootConnection : source.CurrentConnectionWithGroup;
                EmbeddedViewManager.Open(engine, connectionWithGroup, new Client.Views.Embedded.EmbeddedRecordingView(connectionWithGroup), false, OpenConnectionMode.Default, false, null);
                // Lets pending UI events run once the embedded recording view has been opened.
                ApplicationManager.DoEvents();
            }
        };

    internal static Client.Views.Controls.ActionState UnlockConnectionState => unlockConnectionState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) =>
            {
                // Shown only on a development computer. Elsewhere it is always hidden, whatever
                // the lock state.
                if (!Kernel.SystemService.IsDevelopmentComputer)
                {
                    return false;
                }
                var connection = states.CurrentConnection;
                var stateInfo = ConnectionManager.DataSource.State.GetLockEdit(connection.ID.ToString());
                // Visible only while the entry is locked for editing by the current user. Another
                // user's lock, or no lock, hides it.
                if (stateInfo is not null && stateInfo.State == ConnectionStateType.EditByUser)
                {
                    var userId = stateInfo.UserID;
                    return userId == states.Engine.Context.User.UserID;
                }

                return false;
            },
            Command = (engine, source) =>
            {
                var connection = source.CurrentConnection;

                if (connection is null)
                {
                    return;
                }

                // The lock is read again at run time rather than trusting the visibility check, so
                // only a lock still held by the current user is released.
                var stateInfo = ConnectionManager.DataSource.State.GetLockEdit(connection.ID.ToString());

                if (stateInfo is not null && stateInfo.State == ConnectionStateType.EditByUser)
                {
                    var userId = stateInfo.UserID;

                    if (userId == engine.Context.User.UserID)
                    {
                        // Order matters here. The lock is released first, then the connection
                        // states are refreshed, and only then does the dashboard redraw from the
                        // refreshed states.
                        ConnectionManager.DataSource.State.ReleaseLockEdit(stateInfo.ConnectionID);
                        ConnectionStateManager.RefreshConnectionStates(engine);
                        EmbeddedViewManager.RefreshDashboard(source);

                        // Only a connection tree view has the per-entry update. Other sources rely
                        // on the refreshes above.
                        if(source is Client.Views.Controls.ConnectionTreeView view)
                        {
                            view.UpdateDisconnectedConnection(connection.ID, connection.GroupMain, connection.RemoteAppName);
                        }
                    }
                }
            }
        };

    internal static Client.Views.Controls.ActionState SaveAsTemplateState => saveAsTemplateState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) =>
                AllowEnabled(states)
                && !states.IsRootSelected
                && !ArrayUtils.IsNullOrEmpty(states.CurrentConnectionsWithGroups)
                && !states.IsExternalRepository
                && states.Engine.IsOnlineOrWritableOffline 
                && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.CanAddEditSessions)
                && !states.IsPam,
            Enabled = (_, states) =>
                !states.Engine.IsOffline
                && IsActionAllowedByCheckOut(states)
                && !states.Engine.IsReadOnly,
            Command = SessionMenuManager.SaveAsTemplate
        };

    internal static Client.Views.Controls.ActionState CheckIsOnlineState => checkIsOnlineState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => states.ToolMultiExecuteAreAvailable,

            Enabled = (_, states) => SupportMacroScriptTools(states)
                && SessionToolManager.IsNativeSessionToolVisible(states.Engine, states.Connection, "SINGLE_IS_ONLINE"),

            Command = (engine, source) =>
            {
                // Variables are resolved on the Clone result. The unresolved CurrentConnection is
                // still passed to the window alongside it.
                var filledConnection = VariableManager.ApplyVariables(engine, false, false, source.CurrentConnection.Clone(false, false), 0);

                // A SQL Server entry that takes its host, credentials or information from a
                // template gets its host from SessionToolManager with the extra true argument.
                // Every other entry goes through HostTypeManager.
                var host = filledConnection.ConnectionType == ConnectionType.SqlServer && 
                    (filledConnection.HostDetails.UseTemplateHost || filledConnection.HostDetails.UseTemplateCredentials || filledConnection.HostDetails.UseTemplateInformation) ?
                    SessionToolManager.GetHost(filledConnection, true) : HostTypeManager.GetHost(filledConnection, true, false, engine);

                // A null or empty host falls back to the plain SessionToolManager lookup.
                if(string.IsNullOrEmpty(host))
                {
                    host = SessionToolManager.GetHost(filledConnection);
                }

                // The window is disposed once Run returns.
                using var window =
                    new Client.Windows.CheckIsOnlineWindow(source.CurrentConnection, filledConnection, host);

                window.Run();
            }
        };
}
