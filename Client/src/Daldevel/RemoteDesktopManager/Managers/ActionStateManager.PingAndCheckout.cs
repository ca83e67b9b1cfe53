/*
 * Builds lazily created ActionState objects for connection and help actions, such as PAM
 * checkouts, reconnect and log off, ping tools, overrides, repository transfer and help pages.
 * Each property creates its ActionState on first read with the ??= operator and stores it in a
 * matching nullable static field, so the lambdas are built once and then reused. Visible and
 * Enabled are predicates over a states object, combining its flags with helper checks from the
 * rest of the partial class and with static managers. Command lambdas take the engine and a source
 * and hand the work to ActionManager or another manager.
 */
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers;

internal static partial class ActionStateManager
{
    /// <summary>
    /// Backing fields for the lazy properties; each stays null until its property is first read,
    /// and later reads return the cached instance.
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
    /// Shown only in a PAM context where the user can approve PAM requests; no Enabled predicate is
    /// set here.
    /// </summary>
    internal static Client.Views.Controls.ActionState PendingCheckoutsState => pendingCheckoutsState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => states.IsPam && states.CanApprovePam,
            Command = (engine, source) =>
            {
                // The command reads the current connection from the source at invocation time
                // rather than from the states, so it can be null when nothing is selected; it then
                // does nothing.
                if (source.CurrentConnection is null)
                {
                    return;
                }
                ActionManager.ViewPamConnectionPendingCheckouts(engine, source.CurrentConnection);
            }
        };

    /// <summary>
    /// Visible needs the add right and at least one template the user may use with Add permission,
    /// so an empty template list hides it. Enabled depends only on the private vault credential
    /// policy of the engine.
    /// </summary>
    internal static Client.Views.Controls.ActionState AddFromTemplateState => addFromTemplateState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => states.CanAdd && TemplateManager.GetTemplatesWithPermission(SecurityRoleRight.Add).Length != 0,
            Enabled = (_, states) => Business.ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine)
        };

    /// <summary>
    /// Visible only when the connection is open embedded and the user is not in data entry. Enabled
    /// also requires that the connection can be closed, plus the offline-tolerant enable check.
    /// </summary>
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
                // The connection is read once into a local, and the null check below returns early
                // so Reconnect always receives a non-null connection.
                var connection = source.CurrentConnection;

                if (connection is null)
                {
                    return;
                }

                ActionManager.Reconnect(engine, connection);
            }
        };

    /// <summary>
    /// All six conditions must hold. Log off is hidden when it is unsupported or disabled, when the
    /// connection cannot be closed, in data entry, in limited mode, or when the multiple-session
    /// rule says to disable it.
    /// </summary>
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

    /// <summary>
    /// Single ping. It is visible whenever multi-execute tools are available, and it is enabled
    /// only when macro/script tools are supported and the native session tool "SINGLE_PING" is
    /// visible for this connection.
    /// </summary>
    internal static Client.Views.Controls.ActionState PingConnectionState => pingConnectionState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => states.ToolMultiExecuteAreAvailable,

            Enabled = (_, states) => SupportMacroScriptTools(states)
                && SessionToolManager.IsNativeSessionToolVisible(states.Engine, states.Connection, "SINGLE_PING"),

            Command = (engine, source) => SessionToolManager.Ping(engine, source, true)

        };

    /// <summary>
    /// Continuous ping uses the same Ping call as the single ping, with an extra true argument. It
    /// is gated on the session tool identifier passed exactly as "CONTINIOUS_PING".
    /// </summary>
    internal static Client.Views.Controls.ActionState ContinuousPingConnectionState => continuousPingConnectionState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => states.ToolMultiExecuteAreAvailable,

            Enabled = (_, states) => SupportMacroScriptTools(states)
                && SessionToolManager.IsNativeSessionToolVisible(states.Engine, states.Connection, "CONTINIOUS_PING"),

            Command = (engine, source) => SessionToolManager.Ping(engine, source, true, true)

        };

    /// <summary>
    /// Trace route reuses SessionToolManager.Ping with false as the third argument, where the two
    /// ping actions pass true.
    /// </summary>
    internal static Client.Views.Controls.ActionState TraceRouteConnectionState => traceRouteConnectionState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => states.ToolMultiExecuteAreAvailable,

            Enabled = (_, states) => SupportMacroScriptTools(states)
                && SessionToolManager.IsNativeSessionToolVisible(states.Engine, states.Connection, "TRACE_ROUTE"),

            Command = (engine, source) => SessionToolManager.Ping(engine, source, false)
        };

    /// <summary>
    /// Visible only on a hub data source that can send both connections and messages, outside PAM.
    /// The role must also be allowed to view both the password and the sensitive information of the
    /// current connection. The command passes every selected connection, not just the current one.
    /// </summary>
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

    /// <summary>
    /// Visible when user overrides are enabled and the data source allows user-specific settings.
    /// Enabled repeats those checks and also requires an override-capable selection, offline
    /// permission, a non-null ConnectionWithGroup that is not private, and a writable engine.
    /// Because ConnectionWithGroup is tested for null first, the IsPrivate read cannot throw.
    /// </summary>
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

    /// <summary>
    /// Opens the same editor as the user override, but in LocalEndPointSpecificSettings mode.
    /// </summary>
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

    /// <summary>
    /// No Visible predicate is set here. The command edits the personal private key and ignores the
    /// source.
    /// </summary>
    internal static Client.Views.Controls.ActionState PersonalPrivateKeyState => personalPrivateKeyState ??=
         new Client.Views.Controls.ActionState
         {
             Enabled = (_, states) => AllowEnabled(states) && !PolicyManager.Policy.DisableMyPersonalCredentials && !PrivateKeyManager.GetExludedKeyTypes(states.Engine.IsPrivate).Contains(PrivateKeyType.MyPersonalKey),
             Command = (engine, _) => ActionManager.EditMyPersonalPrivateKey(engine),
         };

    /// <summary>
    /// Visible only for an administrator on a data source that supports repository transfer and
    /// switching. It is hidden when the engine is private or global, and when a PAM vault is
    /// current.
    /// </summary>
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

    /// <summary>
    /// Visible depends on business-unit support and the CanAddEditBusinessUnit data source right.
    /// Enabled separately needs security support and a non-read-only mode.
    /// </summary>
    internal static Client.Views.Controls.ActionState BusinessUnitsState => businessUnitsState ??=
        new Client.Views.Controls.ActionState
        {
            Visible = (_, states) => SupportBusinessUnits(states) && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.CanAddEditBusinessUnit),
            Enabled = (_, states) => AllowEnabled(states) && SupportSecurity(states) && IsNotReadOnlyMode(states),
            Command = (engine, _) => ActionManager.EditBusinessUnits(engine)
        };

    /// <summary>
    /// Has only a Command; it ignores both arguments and opens data source selection.
    /// </summary>
    internal static Client.Views.Controls.ActionState ChangeDataSourceState => changeDataSourceState ??=
        new Client.Views.Controls.ActionState
        {
            Command = (_, _) => DataSourceManager.SelectDataSource()
        };


    /// <summary>
    /// Records a HelpAction feature event named "ReleaseNotes" before showing the change history.
    /// </summary>
    internal static Client.Views.Controls.ActionState ChangeHistoryState => changeHistoryState ??=
        new Client.Views.Controls.ActionState
        {
            Command = (_, _) =>
            {
                // The analytics event is logged first, so it is recorded even if showing the
                // history fails.
                AnalyticsManager.AddFeatureEvent(FeatureType.HelpAction, "ReleaseNotes");
                ActionManager.ShowChangeHistory();
            }
        };

    /// <summary>
    /// Same pattern as the change history action, with the "ProductInsights" event label and the
    /// product insights view.
    /// </summary>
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
