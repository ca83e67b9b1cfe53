using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers;

internal static partial class ActionStateManager
{
    /// <summary>
    /// Each field backs one property below and stays null until that property is first read. After
    /// that, the same ActionState instance is returned on every read.
    /// </summary>
    private static Client.Views.Controls.ActionState? changeHistoryState;
    private static Client.Views.Controls.ActionState? productInsightsState;
    private static Client.Views.Controls.ActionState? viewConnectionRecordingState;
    private static Client.Views.Controls.ActionState? unlockConnectionState;
    private static Client.Views.Controls.ActionState? pendingCheckoutsState;
    private static Client.Views.Controls.ActionState? saveAsTemplateState;
    private static Client.Views.Controls.ActionState? addFromTemplateState;
    private static Client.Views.Controls.ActionState? reconnectState;
    private static Client.Views.Controls.ActionState? logOffState;
    private static Client.Views.Controls.ActionState? pingConnectionState;
    private static Client.Views.Controls.ActionState? continuousPingConnectionState;
    private static Client.Views.Controls.ActionState? traceRouteConnectionState;
    private static Client.Views.Controls.ActionState? checkIsOnlineState;
    private static Client.Views.Controls.ActionState? editConnectionOverrideState;
    private static Client.Views.Controls.ActionState? editConnectionLocalOverrideState;
    private static Client.Views.Controls.ActionState? sendViaMessageState;
    private static Client.Views.Controls.ActionState? personalPrivateKeyState;
    private static Client.Views.Controls.ActionState? moveToVaultState;
    private static Client.Views.Controls.ActionState? businessUnitsState;
    private static Client.Views.Controls.ActionState? changeDataSourceState;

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

    internal static Client.Views.Controls.ActionState PendingCheckoutsState => pendingCheckoutsState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => states.IsPam && states.CanApprovePam,
            Command = (engine, source) =>
            {
                if (source.CurrentConnection is null)
                {
                    return;
                }
                ActionManager.ViewPamConnectionPendingCheckouts(engine, source.CurrentConnection);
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

    internal static Client.Views.Controls.ActionState AddFromTemplateState => addFromTemplateState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => states.CanAdd && TemplateManager.GetTemplatesWithPermission(SecurityRoleRight.Add).Length != 0,
            Enabled = (_, states) => Business.ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine)
        };

    internal static Client.Views.Controls.ActionState ReconnectState => reconnectState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => !states.IsDataEntry
            && OpenedConnectionManager.IsOpenedEmbedded(states.Connection),
            Enabled = (_, states) => !states.IsDataEntry
            && states.CanCloseConnection
            && AllowEnabledEvenOffline(states),
            Command = (engine, source) =>
            {
                var connection = source.CurrentConnection;

                if (connection is null)
                {
                    return;
                }

                ActionManager.Reconnect(engine, connection);
            }
        };

    internal static Client.Views.Controls.ActionState LogOffState => logOffState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => states.SupportLogOff
            && states.CanCloseConnection
            && states.LogOffEnabled
            && !LogOffDisableIfMultipleSessions(states)
            && !states.IsDataEntry
            && IsNotLimitedMode(states),
            Command = (engine, source) => LogOffManager.LogOffConnection(source.CurrentConnection)
        };

    internal static Client.Views.Controls.ActionState PingConnectionState => pingConnectionState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => states.ToolMultiExecuteAreAvailable,

            Enabled = (_, states) => SupportMacroScriptTools(states)
                && SessionToolManager.IsNativeSessionToolVisible(states.Engine, states.Connection, "SINGLE_PING"),

            Command = (engine, source) => SessionToolManager.Ping(engine, source, true)

        };

    internal static Client.Views.Controls.ActionState ContinuousPingConnectionState => continuousPingConnectionState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => states.ToolMultiExecuteAreAvailable,

            Enabled = (_, states) => SupportMacroScriptTools(states)
                && SessionToolManager.IsNativeSessionToolVisible(states.Engine, states.Connection, "CONTINIOUS_PING"),

            Command = (engine, source) => SessionToolManager.Ping(engine, source, true, true)

        };

    internal static Client.Views.Controls.ActionState TraceRouteConnectionState => traceRouteConnectionState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => states.ToolMultiExecuteAreAvailable,

            Enabled = (_, states) => SupportMacroScriptTools(states)
                && SessionToolManager.IsNativeSessionToolVisible(states.Engine, states.Connection, "TRACE_ROUTE"),

            Command = (engine, source) => SessionToolManager.Ping(engine, source, false)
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

    internal static Client.Views.Controls.ActionState SendViaMessageState => sendViaMessageState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => states.Engine.DataSource.Message.CanSendConnections
            && states.Engine.DataSource.Message.CanSendMessage
            && states.Engine.DataSource.IsHub
            && !states.IsPam
            && states.Engine.Role.CanViewPassword(states.CurrentConnection)
            && states.Engine.Role.CanViewSensitiveInformation(states.CurrentConnection),
            Command = (engine, source) => ActionManager.SendViaMessage(engine, source.CurrentConnections),
        };

    internal static Client.Views.Controls.ActionState EditConnectionOverrideState => editConnectionOverrideState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => ConnectionOverrideManager.ConnectionUserOverrideEnabled(states.Engine) && states.Engine.DataSourceSettings.AllowUserSpecificSettings,
            Enabled = (_, states) => AllowEnabledEvenOffline(states)
                && ConnectionOverrideManager.ConnectionUserOverrideEnabled(states.Engine) && states.HasOverrideAvailableSelection
                && states.Engine.DataSourceSettings.AllowUserSpecificSettings
                && IsActionAllowedInOfflineMode(states) && states.ConnectionWithGroup is not null
                && !states.ConnectionWithGroup.IsPrivate
                && !states.Engine.IsReadOnly,
            Command = (engine, source) => ActionManager.EditConnectionOverride(engine, source, OverrideMode.UserSpecificSettings)
        };

    internal static Client.Views.Controls.ActionState EditConnectionLocalOverrideState => editConnectionLocalOverrideState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => ConnectionOverrideManager.ConnectionLocalOverrideEnabled(states.Engine) && states.Engine.DataSourceSettings.AllowLocalSpecificSettings,
            Enabled = (_, states) => ConnectionOverrideManager.ConnectionLocalOverrideEnabled(states.Engine)
                && states.HasOverrideAvailableSelection
                && states.Engine.DataSourceSettings.AllowLocalSpecificSettings
                && IsActionAllowedInOfflineMode(states)
                && AllowEnabledEvenOffline(states)
                && ((!IsPrivateVault(states) && IsActionAllowedByCheckOut(states)) || PrivateVaultDataSource(states)?.PrivateVaultConnectionTypeResolved == PrivateVaultConnectionType.ProtectedGlobal)
                && !states.Engine.IsReadOnly,
            Command = (engine, source) => ActionManager.EditConnectionOverride(engine, source, OverrideMode.LocalEndPointSpecificSettings)
        };

    internal static Client.Views.Controls.ActionState PersonalPrivateKeyState => personalPrivateKeyState ??=
         new Client.Views.Controls.ActionState
         {
             Enabled = (_, states) => AllowEnabled(states) && !PolicyManager.Policy.DisableMyPersonalCredentials && !PrivateKeyManager.GetExludedKeyTypes(states.Engine.IsPrivate).Contains(PrivateKeyType.MyPersonalKey),
             Command = (engine, _) => ActionManager.EditMyPersonalPrivateKey(engine),
         };

    internal static Client.Views.Controls.ActionState MoveToVaultState => moveToVaultState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => states.Engine.DataSource is not null
                && RepositoryManager.IsTransferRepositorySupported(states.Engine)
                && states.Engine.Context.IsAdministrator
                && RepositoryManager.RepositorySwitchSupported(states.Engine)
                && !states.Engine.IsPrivate
                && !PamVaultManager.IsCurrent
                && !states.Engine.IsGlobal,
            Enabled = (_, states) => AllowEnabled(states)
                && !states.Engine.IsOffline
                && states.Engine.Context.IsAdministrator
                && RepositoryManager.Repositories.Length > 1
                && !states.IsSealed
                && IsActionAllowedByCheckOut(states)
                && states.CheckoutInfos.All(c => !c.IsCheckedOutByOtherUser(states.Engine.Context.User.UserID))
                && !DataSourceManager.DisableDataSourceAndRepositoryChanging
                && IsNotReadOnlyMode(states),
            Command = (engine, source) => ActionManager.TransferToRepository(engine, source)
        };

    internal static Client.Views.Controls.ActionState BusinessUnitsState => businessUnitsState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => SupportBusinessUnits(states) && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.CanAddEditBusinessUnit),
            Enabled = (_, states) => AllowEnabled(states) && SupportSecurity(states) && IsNotReadOnlyMode(states),
            Command = (engine, _) => ActionManager.EditBusinessUnits(engine)
        };

    internal static Client.Views.Controls.ActionState ChangeDataSourceState => changeDataSourceState ??=
        new Client.Views.Controls.ActionState
        {
            Command = (_, _) => DataSourceManager.SelectDataSource()
        };


    internal static Client.Views.Controls.ActionState ChangeHistoryState => changeHistoryState ??=
        new Client.Views.Controls.ActionState
        {
            Command = (_, _) =>
            {
                // The analytics event is recorded before the page is shown, so it is logged even
                // if showing the page fails.
                AnalyticsManager.AddFeatureEvent(FeatureType.HelpAction, "ReleaseNotes");
                ActionManager.ShowChangeHistory();
            }
        };

    internal static Client.Views.Controls.ActionState ProductInsightsState => productInsightsState ??=
        new Client.Views.Controls.ActionState
        {
            Command = (_, _) =>
            {
                AnalyticsManager.AddFeatureEvent(FeatureType.HelpAction, "ProductInsights");
                ActionManager.ShowProductInsights();
            }
        };
}
