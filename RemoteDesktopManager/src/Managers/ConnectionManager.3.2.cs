/*
 * Opens entries as sessions, one at a time or as a batch, and handles open requests that need no
 * session. OpenConnection first applies gates (limited mode, supported type, entry status,
 * session-recording rules). Modes that only focus the UI, editing, macro scripts and a few
 * delegated types return early. Otherwise it transforms and prepares the entry, resolves
 * credentials, variables, VPN or tunnel, and display prompts, then connects through the type's
 * connector, logs the open and registers a watcher. OpenConnections applies batch limits and
 * confirmation, then feeds each entry to OpenConnection with its own copy of the parameter. The
 * array Prepare maps entries through the single-entry Prepare.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.BindingSources;
using Daldevel.RemoteDesktopManager.Business.Cloud;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.CredentialProviders;
using Daldevel.RemoteDesktopManager.Business.DataProviders;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.DefaultConnectionProviders;
using Daldevel.RemoteDesktopManager.Business.Logs;
using Daldevel.RemoteDesktopManager.Business.PAM;
using Daldevel.RemoteDesktopManager.Business.RDPSecuritySettings;
using Daldevel.RemoteDesktopManager.Business.Terminal.RemoteBox;
using Daldevel.RemoteDesktopManager.Business.ToolsDescriptors;
using Daldevel.RemoteDesktopManager.Business.ToolSourceDescriptors;
using Daldevel.RemoteDesktopManager.Business.Variables;
using Daldevel.RemoteDesktopManager.Business.Vault;
using Daldevel.RemoteDesktopManager.Business.VPNDescriptors;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Forms.BulkForms;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Helpers.Logs;
using Daldevel.RemoteDesktopManager.Helpers.Network;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Kernel.Attributes;
using Daldevel.RemoteDesktopManager.Kernel.Helpers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Providers;
using Daldevel.RemoteDesktopManager.Providers.DaldevelHub;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using Google.Apis.Drive.v3;
using PasswordManagerAccess;
using PasswordManagerAccess.Bitwarden.Context;
using Crypto = Daldevel.Crypto;
using Timer = System.Timers.Timer;
using Daldevel.RemoteDesktopManager.Business.Terminal.TelnetSsh;
using Daldevel.RemoteDesktopManager.Business.Terminal.Serial;
using Daldevel.RemoteDesktopManager.Business.Common.Connection;
using Daldevel.RemoteDesktopManager.Business.Terminal.RDP;
using Daldevel.RemoteDesktopManager.Business.Terminal.RemoteExplorer;
using System.Runtime.InteropServices;
using Daldevel.RemoteDesktopManager.Business.SessionRecording;
using Daldevel.RemoteDesktopManager.Business.Common;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;
using DialogResult = System.Windows.Forms.DialogResult;
using PasswordType = Daldevel.RemoteDesktopManager.Business.PasswordType;
using Daldevel.RemoteDesktopManager.Business.Customs.EmbeddedView;
using Daldevel.RemoteDesktopManager.Business.Vault.Keeper;
using Daldevel.RemoteDesktopManager.Business.Cloned;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        /// <summary>
        /// Returns null for every refusal, cancellation or failed step, and for each mode handled
        /// without a session; otherwise it returns the connector's result, or in the jump case the
        /// result PrepareJumpConnection hands back, since Connect is skipped then. The method
        /// writes to parameter.Mode, so callers that reuse a parameter see the resolved mode
        /// afterwards.
        /// </summary>
        public static ConnectionResult OpenConnection(Business.Connection connection, OpenConnectionParameter parameter, Forms.IForm undockedWindow = null)
        {
            if (connection == null || parameter == null)
                return null;

            if (RegistrationManager.IsLimitedMode())
                return null;


            if (!ConnectionManager.IsTypeSupported(connection))
            {
                UIManager.ShowErrorMessage(MsgResources.ThisEntryTypeIsNotSupported);
                return null;
            }

            WaitUntilRefreshComplete();

            // Later steps assign to the entry's properties (recording mode, host, display choices,
            // ticket number), and they all work on the object Clone returns rather than on the one
            // the caller passed in.
            connection = connection.Clone();

            var mode = parameter.Mode;
            // The mode goes in by ref because ApplyOpenConnectionMode may change it; a false
            // result aborts the open.
            if (!ApplyOpenConnectionMode(connection, ref mode))
                return null;
            // Written back so that every later check on parameter.Mode sees the adjusted value.
            parameter.Mode = mode;

          
            // Opens made before the data source is loaded skip the status and recording checks
            // here and also skip the open-session log further down.
            if (!parameter.IsBeforeDataSourceLoad)
            {
                // Status is processed for everything except a document-type entry opened as
                // NewTransferAssistant; both conditions must hold for the skip.
                if (!ConnectionDefinitionManager.IsDocumentType(connection, true) || parameter.Mode != OpenConnectionMode.NewTransferAssistant)
	            {
	                if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
	                    return null;
                }

                //Recording variables
                if (ConnectionTypeManager.SupportSessionRecording(connection.ConnectionType, connection.ConnectionSubType) && SessionRecordingManager.IsSupported(ConnectionManager.DataSource))
                {
                    var mode_ = SessionRecordingManager.ResolveSessionRecordingMode(connection);

                    // When this application cannot record, an entry that demands recording through
                    // this application or through Daldevel Gateway is refused rather than
                    // opened unrecorded.
                    if (!SessionRecordingManager.SupportSessionRecording)
                    {
                        if (mode_ == SessionRecordingMode.RequireRemoteDesktopManager || mode_ == SessionRecordingMode.RequireDaldevelGateway)
                        {
                            UIManager.ShowErrorMessage(MsgResources.ThisSessionRequiresSessionRecordingItCannotBeOpenedFromThisApplication);
                            return null;
                        }
                    }

                    // Recording applies only to sessions opened embedded. An entry opened outside
                    // the embedded view, or with mode New, is refused if recording is required;
                    // otherwise recording is switched off on the cloned entry.
                    if (!connection.OpenEmbedded || parameter.Mode == OpenConnectionMode.New)
                    {
                        if (mode_ == SessionRecordingMode.RequireRemoteDesktopManager || mode_ == SessionRecordingMode.RequireDaldevelGateway)
                        {
                            UIManager.ShowErrorMessage(MsgResources.ThisSessionRequiresSessionRecordingItCannotBeOpenedExternally);
                            return null;
                        }

                        connection.Recording.Mode = SessionRecordingMode.Disabled;
                    }
                }
            }

            // Clearing the filter re-applies it so the tree shows all items before the entry is
            // selected.
            if (UIManager.FrmMain != null && OptionManager.Options.ClearFilterOnOpenConnection && !string.IsNullOrWhiteSpace(UIManager.FrmMain.Filter))
            {
                UIManager.FrmMain.Filter = string.Empty;
                UIManager.FrmMain.ApplyFilter();

                // The policy value overrides the user option: 2 forces selection, 1 forbids it,
                // and any other value leaves it to the option. For example, option off with policy
                // 2 selects the entry, and option on with policy 1 does not.
                var policyFocusTabOnOpenItem = PolicyManager.Policy.DashboardAutoFocusTabOnItemSelect;

                if ((OptionManager.Options.AutoFocusTabOnItemSelect ||
                        policyFocusTabOnOpenItem == 2) &&
                    policyFocusTabOnOpenItem != 1)
                {
                    ((IConnectionSource)UIManager.FrmMain).SelectConnections(new[] { connection }, false);
                }

                if (OptionManager.Options.CollapseOnClearFilter)
                {
                    ActionManager.CollapseAllInCurrentTreeView();
                }
            }

            FilterManager.AddFilter(FilterManager.Filter);

            if (parameter.Mode == OpenConnectionMode.Default)
            {
                // Default is resolved only here, so the recording check above compared against the
                // mode as it was passed in.
                parameter.Mode = ActionManager.GetDefaultOpenConnectionMode(connection);
            }

            // Documentation, dashboard and edit requests only focus the entry in the UI and never
            // produce a session result.
            if (parameter.Mode == OpenConnectionMode.ExternalDocumentation)
            {
                FocusConnection(connection);
                EmbeddedViewManager.FocusDocumentation();
                return null;
            }

            // These four types are handed to ExecuteEntry before the dashboard and edit checks, so
            // those modes never reach their own branches for these types.
            if (connection.ConnectionType == ConnectionType.VMwareMKS || connection.ConnectionType == ConnectionType.HyperV || connection.ConnectionType == ConnectionType.AmazonAppstream ||
                connection.ConnectionType == ConnectionType.VMwareHorizonView)
            {
                ActionManager.ExecuteEntry(connection, parameter.Mode, parameter);
                return null;
            }

            if (parameter.Mode == OpenConnectionMode.Dashboard)
            {
                FocusConnection(connection);
                EmbeddedViewManager.FocusDashboard();
                return null;
            }

            if (parameter.Mode == OpenConnectionMode.Edit)
            {
                // Edit opens only if the entry's engine security allows it; the method returns
                // null either way.
                if (EngineCurrencyManager.EngineOrDefault(connection).Security.EnableEdit(connection))
                {
                    FocusConnection(connection);
                    ActionManager.EditConnection(UIManager.FrmMain);
                }

                return null;
            }

            if (connection.ConnectionType == ConnectionType.MacroScripts)
            {
                // The parent comes from the engine's tree. An embedded-mode script with no parent
                // falls back to the entry currently shown in the embedded view.
                var parentConnection = EngineCurrencyManager.CurrentUIEngine.FindParent(connection);

                if (parentConnection == null && connection.Tools.ExecutionMode == ExecuteMacroScriptMode.Embedded)
                    parentConnection = EmbeddedViewService.CurrentConnection;

                // Both branches run the macro tool and return no session. In the second branch the
                // parent is already null, because reaching it means no parent was found and the
                // entry is not a jump.
                if (parentConnection != null || connection.JumpCommand.IsJump)
                {
                    ActionManager.ExecuteMacroScriptTool(parentConnection, connection);
                    return null;
                }
                else
                {
                    ActionManager.ExecuteMacroScriptTool(null, connection);
                    return null;
                }
            }

            // TransformConnection may replace the entry; a null result aborts.
            connection = ConnectionManager.TransformConnection(connection);
            if (connection == null)
                return null;


            if (!ConnectionTypeManager.IsPlatformSupported(connection.ConnectionType, connection.ConnectionSubType))
                return null;

            var connector = ConnectionTypeManager.FindConnector(connection.ConnectionType, connection.ConnectionSubType);

            if (connector == null)
                return null;

            // CheckAlreadyOpened returning false ends the open with no session.
            if (!ConnectionManager.CheckAlreadyOpened(connection))
                return null;


            //Keeping id for logdata
            var credentialsConnectionID = connection.CredentialConnectionID;

            var credResult = new CredentialsResult();
            // Alternate host is applied now unless the entry asks for it after the VPN, in which
            // case it is applied later. VPN settings are skipped for EditReadOnly, and prompting
            // follows IsPromptMode. credResult is filled here and handed to the session watcher at
            // the end.
            connection = ConnectionManager.Prepare(connection, true, !connection.AlternalteHostVPNBefore, parameter.Mode != OpenConnectionMode.EditReadOnly, false, !IsPromptMode(parameter.Mode), false, CredentialResolveMode.Default, null, parameter, credResult);

            if (connection == null)
                return null;

            // When a jump is prepared, later steps skip the comment prompt, the VPN, the
            // connector's Connect and logging, and Jump runs at the end with the result given
            // here.
            var jumpPrepared = PrepareJumpConnection(connection, parameter, out var result);
            if (jumpPrepared)
            {
                AnalyticsManager.AddFeatureEvent(FeatureType.RDMJump);
            }

            // Risky events only trigger a warning; the init event can still cancel the open.
            if (EventManager.ContainsRiskyEvent(connection))
                EventManager.CheckEventSecurityWarning(connection);

            if (!EventManager.ExecuteOnConnectionInit(connection))
                return null;

            OpenSessionComment openSessionComment = null;
            if (!jumpPrepared)
            {
                // The comment and ticket prompt is skipped for jumps; a ticket number entered here
                // is stored on the entry's events and later goes into the log.
                openSessionComment = GetMessageOpenSession(connection, parameter.Comment, parameter.TicketNumber);
                if (openSessionComment != null)
                {
                    connection.Events.LogTicketNumber = (true, openSessionComment.TicketNumber);
                }
            }

            // Variables are applied before the snapshot taken next, so the fallback copy used when
            // the user continues without a VPN already has them resolved.
            connection = VariableManager.ApplyVariables(false, false, connection, 0, true, true, null, null);

            // Snapshot before any VPN or tunnel step changes the entry. It is restored if the VPN
            // fails and the user chooses to continue, which discards those changes, such as a host
            // rewritten to localhost.
            var connectionBeforeVpn = connection.Clone();
            // Null means the continue-without-VPN question was never asked; true or false holds
            // the user's answer.
            bool? continueWithoutVpn = null;
            VpnResult vpnResult = null;

            // CheckOpenVPN may set vpnResult through the ref argument, and that value is kept
            // whenever OpenVPN is not called below.
            if (parameter.Mode != OpenConnectionMode.EditReadOnly && !jumpPrepared && CheckOpenVPN(connection, ref vpnResult))
            {
                var vpnDescriptor = VPNManager.Find(connection.VPN.Application, connection.VPN.ApplicationSubType);
                var isAzureBastion = false;
                var isGateway = false;
                var isProxyTunnel = false;

                switch (vpnDescriptor)
                {
                    case DaldevelGatewayVPNTypeDescriptor _:
                        // The license check applies only to hub data sources; other data sources
                        // go straight to gateway preparation.
                        if (DataSource is HubConnectionDataSource hubDataSource &&
                            LicenseManager.HasValidGatewayLicense(DaldevelHubDataSourceManager.GetClient(new Guid(DataSourceID)), hubDataSource.ID) != LicenseStatus.Valid)
                        {
                            UIManager.ShowErrorMessage(UIResources.lblNoValidGatewayLicense);
                            return null;
                        }

                        isGateway = true;
                        LogManager.LogDebug("OpenConnection: Preparing Daldevel Gateway", DebugLevel.Debug);
                        if (!PrepareDaldevelGatewayVPN(connection, DataSource, parameter.PamOpenParameters))
                            return null;
                        break;

                    case ExistingProxyTunnelVPNTypeDescriptor _:
                        // Only web browser entries prepare the proxy tunnel and count as
                        // proxy-tunnel opens; other types fall through with the flag still false,
                        // so OpenVPN runs for them.
                        if (connection.ConnectionType == ConnectionType.WebBrowser)
                        {
                            isProxyTunnel = true;
                            LogManager.LogDebug("OpenConnection: Preparing Proxy Tunnel", DebugLevel.Debug);
                            if (!PrepareProxyTunnelVPN(connection, DataSource))
                                return null;
                        }
                        break;

                    case AzureBastionVPNTypeDescriptor _:
                        isAzureBastion = true;
                        LogManager.LogDebug("OpenConnection: Preparing Azure Bastion", DebugLevel.Debug);
                        if (!PrepareAzureBastionVPN(connection, connection.VPN))
                            return null;
                        break;

                    case ExistingCyberArkPSMProxyVPNTypeDescriptor _:
                        // This case sets the proxy-tunnel flag, so OpenVPN and the VPN failure
                        // question below are both skipped.
                        isProxyTunnel = true;
                        if (!PrepareCyberArkPSMProxy(connection, connector, connection.VPN, vpnDescriptor))
                            return null;
                        break;

                    default:
                        LogManager.LogDebug("OpenConnection: Opening VPN", DebugLevel.Debug);
                        break;
                }

                if (!isProxyTunnel)
                    vpnResult = VPNManager.OpenVPN(connection, parameter);

                if (!isAzureBastion && !isGateway && !isProxyTunnel)
                    LogManager.LogDebug("OpenConnection: Opened VPN", DebugLevel.Debug);

                if (vpnResult != null)
                {
                    // Each flag is true only when its case was taken and the VPN actually opened.
                    connection.ConnectedThroughAzureBastion = isAzureBastion && vpnResult.Opened;
                    connection.ConnectedThroughDaldevelGateway = isGateway && vpnResult.Opened;

                    // True always forces localhost; Default defers to the global option. For
                    // example, a result of Default with the option set to True rewrites the host
                    // to localhost. The port is read before Host is assigned and written back
                    // afterwards, so the entry keeps its port.
                    if (vpnResult.ForceLocalhost == DefaultBoolean.True ||
                        vpnResult.ForceLocalhost == DefaultBoolean.Default && OptionManager.Options.ForceLocalhostWithDynamicPort == DefaultBoolean.True)
                    {
                        var port = connection.HostPort;
                        connection.Host = "localhost";
                        connection.HostPort = port;
                    }
                }

                // The dynamic port variable is resolved only after the VPN step, so it can use
                // ports the VPN set up.
                connection = VariableManager.ResolveDynamicPortVariable(connection);

                // This is the deferred half of the alternate-host handling that Prepare skipped
                // when the entry asks for it after the VPN.
                if (connection.AlternalteHostVPNBefore && !PrepareAlternateHost(connection))
                    return null;

                // A null or unopened result leads to a yes/no question; SSH tunnel, port-forward
                // and proxy applications get a communication-session wording instead of the VPN
                // one.
                if (!isProxyTunnel && (vpnResult == null || !vpnResult.Opened))
                {
                    LogManager.LogDebug("OpenConnection: VPN Result is Null or not opened", DebugLevel.Debug);

                    var message = MsgResources.UnableToOpenVPNContinue;
                    var application = connection.VPN.Application;
                    if (application == VPNApplication.SSHTunnel || application == VPNApplication.SSHPortForward || application == VPNApplication.SSHProxy)
                    {
                        message = MsgResources.UnableToOpenCommunicationSessionContinue;
                    }

                    continueWithoutVpn = UIManager.ShowYesNoQuestionMessage(message) == DialogResult.Yes;
                }
            }

            // No aborts the open; Yes swaps in the pre-VPN snapshot and continues.
            if (continueWithoutVpn.HasValue)
            {
                if (!continueWithoutVpn.Value)
                    return null;

                connection = connectionBeforeVpn;
            }

            // Monitor and virtual desktop prompts apply only to external or undocked display.
            // Cancelling either prompt aborts, and the excluded values keep the user from choosing
            // another prompting option.
            if (connection.DisplayMode == ConnectionDisplayMode.External || connection.DisplayMode == ConnectionDisplayMode.Undocked)
            {
                if (connection.DisplayMonitor == DisplayMonitor.Prompt)
                {
                    if (!TryPromptEnumValue<DisplayMonitor>(out var monitor, UIResources.lblDisplay, UIResources.lblMonitor, DisplayMonitor.Primary, new[] { DisplayMonitor.Default, DisplayMonitor.Prompt }))
                        return null;

                    connection.DisplayMonitor = monitor;
                }

                if (connection.DisplayVirtualDesktop == DisplayVirtualDesktop.Prompt)
                {
                    if (!TryPromptEnumValue<DisplayVirtualDesktop>(out var virtualDesktop, UIResources.lblVirtualDesktop, UIResources.lblVirtualDesktop, DisplayVirtualDesktop.Current, new[] { DisplayVirtualDesktop.Prompt }))
                        return null;

                    connection.DisplayVirtualDesktop = virtualDesktop;
                }
            }

            // Sensitive values and passwords are resolved at this late point, after every step
            // that may replace or restore the entry object.
            ActionManager.ResolveSensitivesAndPasswords(connection);

            var connectorInstance = connector.CreateConnector(connection, parameter.Mode);
            // A null connector instance aborts only outside the jump path; in the jump path the
            // instance is used only inside the non-jump block below.
            if (connectorInstance == null && !jumpPrepared)
                return null;

            PrepareRDGateway(connection);

            if (!jumpPrepared)
            {
                // The before-connect event receives the open-session comment and can still cancel,
                // after the VPN is already up.
                if (!EventManager.ExecuteOnBeforeConnect(connection, openSessionComment))
                    return null;

                connectorInstance.ApplyOpenConnectionMode(connection, parameter.Mode);
                result = connectorInstance.Connect(connection, parameter.Mode, undockedWindow);

                if (result != null)
                {
                    result.OpeningParameters = parameter;

                    // An override replaces the default log text; quick-connect entries get an
                    // extra suffix appended to whichever text is used.
                    var logMessage = string.IsNullOrEmpty(parameter.LogMessageOverride) ? BusinessResources.ConnectionDefaultMessage_OpenSession : parameter.LogMessageOverride;
                    if (connection.IsQuickConnect)
                    {
                        logMessage += BusinessResources.ConnectionDefaultMessage_OpenSessionQuickConnect;
                    }

                    // Empty GUIDs mean no gateway data. They stay empty unless the entry carries
                    // gateway session metadata.
                    var gatewaySessionID = Guid.Empty;
                    var gatewayID = Guid.Empty;
                    var gatewayFarmID = Guid.Empty;

                    if (connection.DaldevelGatewaySessionMetadata != null)
                    {
                        AnalyticsManager.AddFeatureEvent(FeatureType.DaldevelGateway, connection.ConnectionType.ToString());
                        gatewaySessionID = connection.DaldevelGatewaySessionMetadata.SessionID;
                        gatewayID = connection.DaldevelGatewaySessionMetadata.GatewayID;

                        try
                        {
                            // A failure to look up the gateway's farm is logged silently and
                            // leaves the farm ID empty; it does not stop logging the open.
                            var gateway = DataSource.DaldevelGateway.GetGateway(gatewayID);
                            if (gateway != null && gateway.FarmId.HasValue)
                            {
                                gatewayFarmID = gateway.FarmId.Value;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogSilentError(ex, true);
                        }
                    }

                    // The gateway's session ID takes the place of the result's own ID when the
                    // session went through a gateway.
                    var logSessionID = gatewaySessionID == Guid.Empty ? result.ID : gatewaySessionID;
                    var logConnection = parameter.LogConnectionOverride ?? connection;
                    var logInfo = new LogConnectionOpenedInfo(logConnection, DataSourceID, logConnection.RepositoryID, logMessage, logConnection.HostUserName, logSessionID, credentialsConnectionID);

                    // Missing recording IDs for a gateway recording target are only reported in
                    // the log; the session stays open.
                    if (result.HasSessionRecording)
                    {
                        logInfo.RecordingDaldevelGatewayId = result.RecordingDaldevelGatewayId;
                        logInfo.RecordingDaldevelGatewaySessionId = result.RecordingDaldevelGatewaySessionId;

                        if (result.SessionRecordingTarget == SessionRecordingTarget.DaldevelGateway &&
                            (!logInfo.RecordingDaldevelGatewayId.HasValue || !logInfo.RecordingDaldevelGatewaySessionId.HasValue))
                        {
                            LogManager.LogSilentError("Expected to start Gateway remote recording, one of the following values is null " +
                                                      $": RecordingDaldevelGatewayId = {logInfo.RecordingDaldevelGatewayId} \n " +
                                                      $"RecordingDaldevelGatewaySessionId = {logInfo.RecordingDaldevelGatewaySessionId}", true);
                        }
                    }

                    if (connection.VPN.Application == VPNApplication.DaldevelGateway)
                    {
                        logInfo.DaldevelGatewaySessionId = gatewaySessionID;
                        logInfo.DaldevelGatewayId = gatewayID;

                        // The farm ID is set on the log only when the lookup above found one.
                        if (gatewayFarmID != Guid.Empty)
                        {
                            logInfo.DaldevelGatewayFarmId = gatewayFarmID;
                        }
                    }

                    if (openSessionComment != null)
                    {
                        logInfo.Prompt = openSessionComment.Comment;
                        logInfo.TicketNumber = openSessionComment.TicketNumber;
                    }

                    logInfo.OpenConnectionMode = parameter.Mode;
                    logInfo.SupportClose = SupportLogClose(connection, result);

                    // Grouped as (embedded and not New) or Embedded mode, so mode Embedded marks
                    // the log as embedded even for entries not set to open embedded.
                    if (connection.OpenEmbedded && parameter.Mode != OpenConnectionMode.New || parameter.Mode == OpenConnectionMode.Embedded)
                    {
                        logInfo.IsEmbedded = true;
                    }

                    if (connection.GoOfflineOnConnect)
                    {
                        LogManager.LogDebug("OpenConnection: Going Offline", DebugLevel.Debug);
                        // Going offline happens after the connector has connected, for entries
                        // configured to do so.
                        OfflineManager.GoOffline(DataSource.Engine, true);
                    }

                    if (!parameter.IsBeforeDataSourceLoad)
                    {
                        // Marking as running is skipped only for hub data sources opening a web
                        // browser entry externally.
                        logInfo.SkipMarkAsRunning = DataSourceManager.IsHub && connection.ConnectionType == ConnectionType.WebBrowser && connection.DisplayMode == ConnectionDisplayMode.External;
                        LogManager.LogConnectionOpened(logInfo, false);
                    }

                    // Only results with a process, or custom results, get a watcher. It is given
                    // no VPN result for entries whose VPN is never closed, or whose VPN is an
                    // existing session or existing proxy tunnel.
                    if (result.Process != null || result is CustomConnectionResult)
                    {
                        if (connection.VPN.CloseMode == VPNCloseMode.Never || connection.VPN.Application == VPNApplication.ExistingSession || connection.VPN.Application == VPNApplication.ExistingProxyTunnel)
                        {
                            vpnResult = null;
                        }

                        OpenedConnectionManager.AddOpenedConnection(new ConnectionWatcher(result, vpnResult, credResult, logInfo.TicketNumber));
                    }
                }
            }

            // Runs for every entry that reaches this point, whether it connected directly,
            // prepared a jump, or got a null result from the connector.
            SELROVIAConnectionManager.Add(connection);

            if (UIManager.FrmMain != null)
            {
                UIManager.FrmMain.SetControlStates();
            }

            // Focus, the after-connect event, the jump and AfterConnect run in this order;
            // AfterConnect is called only when there is a result.
            FocusApplication(connection, parameter, result);
            EventManager.ExecuteOnAfterConnect(connection, EngineCurrencyManager.EngineOrDefault(connection));

            if (jumpPrepared)
            {
                Jump(parameter, result);
            }

            if (result != null)
            {
                result.AfterConnect();
            }

            return result;
        }

        /// <summary>
        /// Returns the result of the last entry opened, which may be null even when earlier entries
        /// opened, or null when the batch is refused.
        /// </summary>
        public static ConnectionResult OpenConnections(Business.Connection[] connectionList, OpenConnectionParameter parameter, bool isPlaylist = false)
        {
            if (ArrayUtils.IsNullOrEmpty(connectionList))
                return null;

            var engine = EngineCurrencyManager.DataSourceEngine;

            if (RegistrationManager.IsLimitedMode(engine.DataSource))
                return null;

            var policyMaximumEntriesLaunchedInSingleAction = PolicyManager.Policy.LimitEntriesLaunchedInASingleAction;
            var preferencesMaximumEntriesLaunchedInSingleAction = engine.DataSourceSettings.LimitEntriesLaunchInSingleAction;
            // A positive policy limit wins over the data source preference. For example, policy 0
            // with preference 10 refuses a list of 12, and policy 5 with preference 10 allows at
            // most 5.
            var maximumEntriesLaunchedInSingleAction = policyMaximumEntriesLaunchedInSingleAction > 0 ? policyMaximumEntriesLaunchedInSingleAction : preferencesMaximumEntriesLaunchedInSingleAction;

            if (maximumEntriesLaunchedInSingleAction > 0 &&
                connectionList.Length > maximumEntriesLaunchedInSingleAction)
            {
                UIManager.ShowWarningMessage(string.Format(MsgResources.AdministrationSettingsPreventLaunchingMoreThanXEntriesAtOnce, maximumEntriesLaunchedInSingleAction));
                return null;
            }

            // Confirmation is enabled by the user option or by any positive policy threshold, and
            // the threshold comes from the policy when it is positive. For example, policy 3 with
            // 4 entries asks to confirm opening 4.
            var multiOpenEnabled = OptionManager.Options.MultiOpenConnectionWarning || PolicyManager.Policy.ConfirmSessionsOpenOnCountGreaterThan > 0;
            var multiOpenCount = PolicyManager.Policy.ConfirmSessionsOpenOnCountGreaterThan > 0 ? PolicyManager.Policy.ConfirmSessionsOpenOnCountGreaterThan : OptionManager.Options.MultiOpenConnectionWarningCount;

            if (parameter.WarnOnMultipleOpen && multiOpenEnabled && connectionList.Length > multiOpenCount)
            {
                if (!UIManager.ShowConfirmationMessage(string.Format(MsgResources.ConfirmOpenMultiSessions, connectionList.Length)))
                    return null;
            }

            if (parameter.Mode == OpenConnectionMode.JumpVia)
            {
                // JumpVia rewrites the list into jump entries and continues in Normal mode; a null
                // list means the jump preparation was cancelled or failed.
                var jumpConnections = PrepareOpenViaJump(connectionList);

                if (jumpConnections == null)
                    return null;

                parameter.Mode = OpenConnectionMode.Normal;
                connectionList = jumpConnections;
            }

            ConnectionResult result = null;
            foreach (var c in connectionList)
            {
                if (isPlaylist)
                {
                    UIService.SetPlaylistLaunchSessionName(UIResources.lblLaunching + ": " + c.Name);
                }
                // Each entry gets its own copy of the parameter, because OpenConnection writes to
                // parameter.Mode; without the copy, a mode resolved for one entry would carry over
                // to the next.
                result = OpenConnection(c, parameter.Clone());

                if (connectionList.Length > 1)
                {
                    // The interval option is in seconds and 0 falls back to 500 ms; for example, 2
                    // waits 2000 ms. The pause also follows the last entry.
                    var waitTime = OptionManager.Options.BatchOpenWaitInterval * 1000;

                    if (waitTime == 0)
                    {
                        waitTime = 500;
                    }

                    UIManager.Sleep(waitTime);
                }

                // Lets the UI process pending messages between opens so a long batch keeps the
                // window responsive.
                ApplicationManager.DoEvents();
            }

            return result;
        }

        /// <summary>
        /// Each entry goes through the single-entry Prepare with a fixed true as its fifth
        /// argument. Results keep input order, and a null from that call is added as is. A null
        /// array throws when enumerated, and an empty one gives an empty array.
        /// </summary>
        public static Business.Connection[] Prepare(Business.Connection[] connectionList, bool applyCredentials, bool applyAlternateHost, bool applyVPN, bool applyOverrideCredentials)
        {
            var result = new List<Business.Connection>();

            foreach (var c in connectionList)
            {
                var cn = Prepare(c, applyCredentials, applyAlternateHost, applyVPN, true, applyOverrideCredentials);

                result.Add(cn);
            }

            return result.ToArray();
        }
    }
}
