/*
 * Registers connection, ping, messaging, override, vault-credential, repository and help actions
 * as static fields of the partial ActionStateManager class. Each action is built as an ActionState
 * and passed to ActionManager.Add, and the field keeps the value Add returns. Most actions carry
 * one or two predicates over the current selection state, ActionCheckState and EnabledCheckState,
 * plus an OnAction delegate that receives the engine and the source. The predicates use helpers
 * such as AllowEnabled, IsActionAllowedByCheckOut and AllowEnabledEvenOffline. Within this file,
 * the static initializers run in declaration order when the class is initialized.
 */
using System;
using System.Linq;
using System.Timers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class ActionStateManager
    {
        /* Connection */
        public static readonly ActionState MoveAction = ActionManager.Add(new ActionState { Reference = "Connection.Move", Name = "Move", Category = ActionCategory.Connection, ActionCheckState = (a, states) => AllowEnabled(states) && !states.IsRootSelected && !ArrayUtils.IsNullOrEmpty(states.CurrentConnectionsWithGroups) && !states.IsExternalRepository && states.Engine.IsOnlineOrWritableOffline && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.Move) && !states.IsPam, EnabledCheckState = (a, states) => !states.Engine.IsOffline && IsActionAllowedByCheckOut(states) && !states.Engine.IsReadOnly });
        /// <summary>
        /// Adding from a template is offered only when the selection allows adding and the engine
        /// has at least one template the user has permission for. The template list is fetched and
        /// counted on every evaluation. Whether it is enabled depends solely on the private vault
        /// credential policy of the engine.
        /// </summary>
        public static readonly ActionState AddFromTemplateAction = ActionManager.Add(new ActionState { Reference = "Connection.AddFromTemplate", Name = "AddFromTemplate", Category = ActionCategory.Connection, ActionCheckState = (a, states) => states.CanAdd && TemplateManager.GetTemplatesWithPermission(states.Engine).Count > 0, EnabledCheckState = (a, states) => ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine) });
        /// <summary>
        /// Reconnect applies only to a non-data-entry connection that is currently opened embedded.
        /// It is enabled when that session can be closed, and offline mode still allows it.
        /// </summary>
        public static readonly ActionState ReconnectAction = ActionManager.Add(new ActionState { Reference = "Connection.Reconnect", Name = "Reconnect", Category = ActionCategory.None, ActionCheckState = (a, states) => !states.IsDataEntry && OpenedConnectionManager.IsOpenedEmbedded(states.Connection), EnabledCheckState = (a, states) => !states.IsDataEntry && states.CanCloseConnection && AllowEnabledEvenOffline(states), OnAction = (engine, source) =>
        {
            // The connection is read from the source when the action runs, not taken from the
            // state used by the predicates.
            var connection = source.CurrentConnection;
            // If nothing is selected when the action fires, there is nothing to reconnect.
            if (connection == null)
            {
                // This returns silently, with no message and no call to ActionManager.
                return;
            }

            // The engine passed to OnAction goes along with the connection, so the reconnect runs
            // against the engine that invoked the action.
            ActionManager.Reconnect(engine, connection);
        } });
        /// <summary>
        /// All LogOff gating sits in ActionCheckState, because no EnabledCheckState is set. The
        /// session must support log-off, be closable and have log-off turned on, and it must not be
        /// a data entry. The LogOffDisableIfMultipleSessions check must also be false, and the
        /// helper must report that limited mode does not apply.
        /// </summary>
        public static readonly ActionState LogOffAction = ActionManager.Add(new ActionState { Reference = "Connection.LogOff", Name = "LogOff", Category = ActionCategory.None, ActionCheckState = (a, states) => states.SupportLogOff && states.CanCloseConnection && states.LogOffEnabled && !LogOffDisableIfMultipleSessions(states) && !states.IsDataEntry && IsNotLimitedMode(states), OnAction = (a, source) => LogOffManager.LogOffConnection(source.CurrentConnection) });

        /* Ping */
        public static readonly ActionState SinglePingAction = ActionManager.Add(new ActionState { Reference = "Connection.SinglePing", Name = "SinglePing", Category = ActionCategory.None, ActionCheckState = (a, states) => states.ToolMultiExecuteAreAvailable, EnabledCheckState = (a, states) => SupportMacroScriptTools(states) && SessionToolManager.IsNativeSessionToolVisible(states.Engine, states.Connection, nameof(ConstantsNativeSessionTools.SINGLE_PING)), OnAction = (engine, source) => SessionToolManager.Ping(engine, source, true, false) });
        /// <summary>
        /// The ping-style tools share the same predicates and differ in two ways. The first is the
        /// native tool constant checked for visibility. The second is the two flags passed to
        /// SessionToolManager.Ping: (true, false) for a single ping, (true, true) for continuous,
        /// and (false, false) for trace route.
        /// </summary>
        public static readonly ActionState ContinousPingAction = ActionManager.Add(new ActionState { Reference = "Connection.ContinousPing", Name = "ContinousPing", Category = ActionCategory.None, ActionCheckState = (a, states) => states.ToolMultiExecuteAreAvailable, EnabledCheckState = (a, states) => SupportMacroScriptTools(states) && SessionToolManager.IsNativeSessionToolVisible(states.Engine, states.Connection, nameof(ConstantsNativeSessionTools.CONTINIOUS_PING)), OnAction = (engine, source) => SessionToolManager.Ping(engine, source, true, true) });
        /// <summary>
        /// Trace route reuses SessionToolManager.Ping and is told apart from the ping actions only
        /// by passing false for both flags.
        /// </summary>
        public static readonly ActionState TraceRouteAction = ActionManager.Add(new ActionState { Reference = "Connection.TraceRoute", Name = "TraceRoute", Category = ActionCategory.None, ActionCheckState = (a, states) => states.ToolMultiExecuteAreAvailable, EnabledCheckState = (a, states) => SupportMacroScriptTools(states) && SessionToolManager.IsNativeSessionToolVisible(states.Engine, states.Connection, nameof(ConstantsNativeSessionTools.TRACE_ROUTE)), OnAction = (engine, source) => SessionToolManager.Ping(engine, source, false, false) });
        /// <summary>
        /// The online check uses the same availability and visibility checks as the ping tools.
        /// Instead of calling Ping, it resolves a host and opens a dedicated window.
        /// </summary>
        public static readonly ActionState SingleIsOnlineAction = ActionManager.Add(new ActionState { Reference = "Connection.SingleIsOnline", Name = "SingleIsOnline", Category = ActionCategory.None, ActionCheckState = (a, states) => states.ToolMultiExecuteAreAvailable, EnabledCheckState = (a, states) => SupportMacroScriptTools(states) && SessionToolManager.IsNativeSessionToolVisible(states.Engine, states.Connection, nameof(ConstantsNativeSessionTools.SINGLE_IS_ONLINE)), OnAction = (engine, source) =>
        {
            // Variables are applied to the result of Clone() rather than to the selected entry.
            // Both objects are handed to the window later.
            var connection = VariableManager.ApplyVariables(engine, false, false, source.CurrentConnection.Clone());
            // Managed-systems entries that take their host, credentials or information from a
            // template resolve the host through SessionToolManager.GetHost with true. Every other
            // entry uses the first item of the tuple returned by HostTypeManager.GetHost.
            var remoteHost = connection.ConnectionType == ConnectionType.ManagedSystems && (connection.HostDetails.UseTemplateHost || connection.HostDetails.UseTemplateCredentials || connection.HostDetails.UseTemplateInformation)
                ? SessionToolManager.GetHost(engine, connection, true)
                : HostTypeManager.GetHost(engine, connection, true).Item1;

            // Both a null host and an empty host count as not found.
            if (string.IsNullOrEmpty(remoteHost))
            {
                // The fallback repeats the lookup through SessionToolManager with the flag set to
                // false.
                remoteHost = SessionToolManager.GetHost(engine, connection, false);
            }

            // The window receives the selected entry, the variable-resolved copy and the chosen
            // host. The using block disposes it once Run returns.
            using (var window = new Client.Windows.CheckIsOnlineWindow(source.CurrentConnection, connection, remoteHost))
            {
                // Disposal of the window waits until this call returns.
                window.Run();
            }
        } });

        /* Messaging */
        public static readonly ActionState SendViaMessageAction = ActionManager.Add(new ActionState { Reference = "Connection.SendViaMessage", Name = "SendViaMessage", Category = ActionCategory.None, ActionCheckState = (a, states) => states.Engine.DataSource.Message.CanSendConnections && states.Engine.DataSource.Message.CanSendMessage && states.Engine.DataSource.IsHub && !states.IsPam && states.Engine.Role.CanViewPassword(states.CurrentConnection) && states.Engine.Role.CanViewSensitiveInformation(states.CurrentConnection), OnAction = (engine, source) => ActionManager.SendViaMessage(engine, source.CurrentConnections) });

        /* Overrides */
        public static readonly ActionState EditConnectionUserOverrideAction = ActionManager.Add(new ActionState { Reference = "Connection.EditConnectionUserOverride", Name = "EditConnectionUserOverride", Category = ActionCategory.None, ActionCheckState = (a, states) => ConnectionOverrideManager.ConnectionUserOverrideEnabled(states.Engine) && states.Engine.DataSourceSettings.AllowUserSpecificSettings, EnabledCheckState = (a, states) => AllowEnabledEvenOffline(states) && ConnectionOverrideManager.ConnectionUserOverrideEnabled(states.Engine) && states.HasOverrideAvailableSelection && states.Engine.DataSourceSettings.AllowUserSpecificSettings && IsActionAllowedInOfflineMode(states) && states.ConnectionWithGroup != null && !states.ConnectionWithGroup.IsPrivate && !states.Engine.IsReadOnly, OnAction = (engine, source) => ActionManager.EditConnectionOverride(engine, source, OverrideMode.User) });
        /// <summary>
        /// Local overrides need local-specific settings allowed and the feature enabled for the
        /// engine. Beyond that, one of two paths must hold. Either the entry is outside a private
        /// vault and passes the checkout rule, or the private vault data source exists and resolves
        /// to the Local connection type. Unlike the user override, this action has no check on
        /// ConnectionWithGroup.
        /// </summary>
        public static readonly ActionState EditConnectionLocalOverrideAction = ActionManager.Add(new ActionState { Reference = "Connection.EditConnectionLocalOverride", Name = "EditConnectionLocalOverride", Category = ActionCategory.None, ActionCheckState = (a, states) => ConnectionOverrideManager.ConnectionLocalOverrideEnabled(states.Engine) && states.Engine.DataSourceSettings.AllowLocalSpecificSettings, EnabledCheckState = (a, states) => ConnectionOverrideManager.ConnectionLocalOverrideEnabled(states.Engine) && states.HasOverrideAvailableSelection && states.Engine.DataSourceSettings.AllowLocalSpecificSettings && IsActionAllowedInOfflineMode(states) && AllowEnabledEvenOffline(states) && ((!IsPrivateVault(states) && IsActionAllowedByCheckOut(states)) || (PrivateVaultDataSource(states) != null && PrivateVaultDataSource(states).PrivateVaultConnectionTypeResolved == PrivateVaultConnectionType.Local)) && !states.Engine.IsReadOnly, OnAction = (engine, source) => ActionManager.EditConnectionOverride(engine, source, OverrideMode.Local) });

        /* Private vault credentials */
        public static readonly ActionState EditMyPersonalPrivateKeyAction = ActionManager.Add(new ActionState { Reference = "Connection.EditMyPersonalPrivateKey", Name = "EditMyPersonalPrivateKey", Category = ActionCategory.None, ActionCheckState = (a, states) => AllowEnabled(states) && !PolicyManager.Policy.DisableMyPersonalCredentials && !PrivateKeyManager.GetExcludedKeyTypes(states.Engine).Contains(PrivateKeyType.Permanent), OnAction = (engine, source) => ActionManager.EditMyPersonalPrivateKey(engine) });

        /* Source */
        public static readonly ActionState TransferToRepositoryAction = ActionManager.Add(new ActionState { Reference = "Connection.TransferToRepository", Name = "TransferToRepository", Category = ActionCategory.None, ActionCheckState = (a, states) => states.Engine.DataSource != null && RepositoryManager.IsTransferRepositorySupported(states.Engine) && states.Engine.Context.IsAdministrator && RepositoryManager.RepositorySwitchSupported(states.Engine) && !states.Engine.IsPrivate && !PamVaultManager.IsCurrent && !states.Engine.IsGlobal, EnabledCheckState = (a, states) => AllowEnabled(states) && !states.Engine.IsOffline && states.Engine.Context.IsAdministrator && RepositoryManager.Repositories.Length > 1 && !states.IsSealed && IsActionAllowedByCheckOut(states) && states.CheckoutInfos.All(c => !c.IsCheckedOutByOtherUser(states.Engine.Context.User.UserID)) && !DataSourceManager.DisableDataSourceAndRepositoryChanging && IsNotReadOnlyMode(states), OnAction = (engine, source) => ActionManager.TransferToRepository(engine, source) });
        /// <summary>
        /// Business units are managed at the data-source level. The action requires the
        /// SaveDataSource right, and the editor is opened with null instead of a selected entry.
        /// </summary>
        public static readonly ActionState ManageBusinessUnitsAction = ActionManager.Add(new ActionState { Reference = "Connection.ManageBusinessUnits", Name = "ManageBusinessUnits", Category = ActionCategory.None, ActionCheckState = (a, states) => SupportBusinessUnits(states) && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.SaveDataSource), EnabledCheckState = (a, states) => AllowEnabled(states) && SupportSecurity(states) && IsNotReadOnlyMode(states), OnAction = (engine, source) => ActionManager.EditBusinessUnits(engine, null) });
        /// <summary>
        /// No predicates are set here. The action ignores both the engine and the source and just
        /// opens the data-source selector.
        /// </summary>
        public static readonly ActionState SelectDataSourceAction = ActionManager.Add(new ActionState { Reference = "Connection.SelectDataSource", Name = "SelectDataSource", Category = ActionCategory.None, OnAction = (engine, a) => DataSourceManager.SelectDataSource() });

        /* Help */

        public static readonly ActionState ViewReleaseNotesAction = ActionManager.Add(new ActionState { Reference = "Connection.ViewReleaseNotes", Name = "ViewReleaseNotes", Category = ActionCategory.None, OnAction = (a, b) => { AnalyticsManager.AddFeatureEvent(FeatureType.Help, @"ReleaseNotes"); ActionManager.ShowChangeHistory(); } });
        /// <summary>
        /// The Reference string differs from the Name here, so a lookup by Reference must use
        /// "Connection.ShowProductInsights". The feature event is recorded before the window is
        /// shown.
        /// </summary>
        public static readonly ActionState ShowProductInsightsWindowAction = ActionManager.Add(new ActionState { Reference = "Connection.ShowProductInsights", Name = "ShowProductInsightsWindow", Category = ActionCategory.None, OnAction = (a, b) => { AnalyticsManager.AddFeatureEvent(FeatureType.Help, @"ProductInsights"); ActionManager.ShowProductInsights(); } });

        /// <summary>
        /// Of the help actions, only this one is gated: it is available only when
        /// SystemManager.AllowInternetAccess is true, and it passes the engine to ShowWhatsNew.
        /// </summary>
        public static readonly ActionState ViewWhatsNewAction = ActionManager.Add(new ActionState { Reference = "Connection.ViewWhatsNew", Name = "ViewWhatsNew", Category = ActionCategory.None, ActionCheckState = (a, b) => SystemManager.AllowInternetAccess, OnAction = (engine, source) => { AnalyticsManager.AddFeatureEvent(FeatureType.Help, @"WhatsNew"); ActionManager.ShowWhatsNew(engine); } });
        /// <summary>
        /// Availability depends on the global embedded view having a current connection, not on the
        /// selection state passed in.
        /// </summary>
        public static readonly ActionState ClipboardSyncAction = ActionManager.Add(new ActionState { Reference = "Connection.ClipboardSync", Name = "ClipboardSync", Category = ActionCategory.None, ActionCheckState = (a, states) => EmbeddedViewManager.CurrentConnection != null, OnAction = (engine, source) =>
        {
            // Focus is moved to the selected connection before anything is sent.
            ConnectionManager.FocusConnection(source.CurrentConnection);
            // The 500 ms wait does not block the caller. Because the continuation may run off the
            // calling thread, SendClipboard is routed through ThreadManager.Invoke.
            System.Threading.Tasks.Task.Delay(500).ContinueWith(task => ThreadManager.Invoke(SendKeyManager.SendClipboard));
        } });
    }
}
