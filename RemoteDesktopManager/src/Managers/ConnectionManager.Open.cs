/*
 * Opens entries as sessions. OpenConnection takes one entry through these stages in order: access
 * and type checks, a clone, mode resolution and recording policy, dispatch of modes that only
 * focus or edit, a transform and connector lookup, credential preparation, jump setup, events,
 * variable resolution, VPN or tunnel setup, display prompts, connect, session logging, and
 * after-connect steps. Every cancel or early dispatch returns null, so callers cannot tell a
 * cancelled open from one handed elsewhere. OpenConnections applies count limits and a
 * confirmation, then calls OpenConnection once per entry with its own parameter copy and a pause
 * between entries. The array Prepare overload runs the single-entry Prepare on each item.
 */
using Daldevel.Analytics;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        /// <summary>
        /// Only use this method when you don't want to use other ConnectionManager.OpenConnection like when is calling
        /// ActionManager.OpenXXX' method when the entry needs special handling.
        /// </summary>
        public static ConnectionResult OpenConnection(Connection connection, OpenConnectionParameter parameter, IForm undockedWindow = null)
        {
            // A null connection or parameter returns null with no message. Every other cancelled
            // path below also returns null, so callers must treat null as "nothing opened".
            if (connection == null || parameter == null)
                return null;

            // Limited registration mode stops the open silently, before any message or prompt is
            // shown.
            if (RegistrationManager.IsLimitedMode())
                return null;

            if (!IsTypeSupported(connection))
            {
                UIManager.ShowErrorMessage(MsgResources.ThisEntryTypeIsNotSupported);
                return null;
            }

            // The wait comes before the clone, so the entry is copied only after this call
            // returns.
            WaitUntilRefreshComplete();

            // Every later assignment (recording mode, host, port, Jetsocat, display choices) goes
            // to this copy, not to the object the caller passed in.
            connection = connection.Clone(true, true); // Always clone

            // Mode is passed by ref because ApplyOpenConnectionMode may change it. A false result
            // cancels the open.
            var mode = parameter.Mode;
            if (!ApplyOpenConnectionMode(connection, ref mode))
                return null;

            // The adjusted mode is written back onto the caller's parameter object, so every check
            // below uses it. The caller's object keeps the change after this method returns.
            parameter.Mode = mode;

            // Status and session-recording checks run only once the data source is loaded. When
            // IsBeforeDataSourceLoad is set, both checks are skipped.
            if (!parameter.IsBeforeDataSourceLoad)
            {
                // Status processing is skipped only for a document-type entry opened in Preview
                // mode. Any other type or mode must pass ProcessStatus, and a false result cancels
                // the open.
                if (!ConnectionDefinitionManager.IsDocumentType(connection) || parameter.Mode != OpenConnectionMode.Preview)
                {
                    if (!ConnectionStatusUIManager.ProcessStatus(connection))
                        return null;
                }
                // Recording rules apply only when both the entry's type and subtype and the
                // current data source support session recording.
                if (ConnectionTypeManager.SupportSessionRecording(connection.ConnectionType, connection.ConnectionSubType) && SessionRecordingManager.IsSupported(DataSource))
                {
                    var sessionRecordingMode = SessionRecordingManager.ResolveSessionRecordingMode(connection, EngineCurrencyManager.EngineOrDefault(connection));
                    // When the application itself cannot record, AlwaysRecord and ForceRecord
                    // block the open. Every other recording mode continues to the next check.
                    if (!SessionRecordingManager.SupportSessionRecording)
                    {
                        // Can not bypass force recording policy
                        if (sessionRecordingMode == SessionRecordingMode.AlwaysRecord || sessionRecordingMode == SessionRecordingMode.ForceRecord)
                        {
                            UIManager.ShowErrorMessage(MsgResources.ThisSessionRequiresSessionRecordingItCannotBeOpenedFromThisApplication);
                            return null;
                        }
                    }
                    // Example: an entry with OpenEmbedded false, or any entry opened with
                    // ForceFull, runs outside the embedded view. In that case a recording-required
                    // mode is rejected, and any other mode is set to NeverRecord on the clone.
                    if (!connection.OpenEmbedded || parameter.Mode == OpenConnectionMode.ForceFull)
                    {
                        // Can not bypass force recording policy
                        if (sessionRecordingMode == SessionRecordingMode.ForceRecord || sessionRecordingMode == SessionRecordingMode.AlwaysRecord)
                        {
                            UIManager.ShowErrorMessage(MsgResources.ThisSessionRequiresSessionRecordingItCannotBeOpenedExternally);
                            return null;
                        }
                        else
                        {
                            // Set Recording.Mode = never record, because session recording is only supported when the session is opened embedded.
                            connection.Recording.Mode = SessionRecordingMode.NeverRecord;
                        }
                    }
                }
            }
            // Filter clearing happens before mode dispatch. So even the modes that return early
            // below (document, dashboard, editor, external engines) clear a non-blank main-window
            // filter when the option is on.
            if (UIManager.FrmMain != null && OptionManager.Options.ClearFilterOnOpenConnection && !string.IsNullOrWhiteSpace(UIManager.FrmMain.Filter))
            {
                UIManager.FrmMain.Filter = string.Empty;
                UIManager.FrmMain.ApplyFilter();

                var autoFocusOverride = (PolicyPropertyOverride)PolicyManager.Policy.DashboardAutoFocusTabOnItemSelect;
                // The policy override wins over the user option. Disabled never selects, Enabled
                // always selects, and any other value leaves the choice to the
                // AutoFocusTabOnItemSelect option.
                if ((OptionManager.Options.AutoFocusTabOnItemSelect || autoFocusOverride == PolicyPropertyOverride.Enabled) && autoFocusOverride != PolicyPropertyOverride.Disabled)
                    UIManager.FrmMain.SelectConnections(new[] { connection }, false);

                if (OptionManager.Options.CollapseOnClearFilter)
                    ActionManager.CollapseAllInCurrentTreeView();
            }

            // AddFilter runs on every open that gets this far, including those that end at the
            // early returns below.
            FilterManager.AddFilter(FilterManager.Filter);

            if (parameter.Mode == OpenConnectionMode.DefaultAction)
            {
                // DefaultAction is replaced by the entry's own default mode, so the mode checks
                // that follow compare against a concrete mode.
                parameter.Mode = ActionManager.GetDefaultOpenConnectionMode(connection);
            }

            if (parameter.Mode == OpenConnectionMode.OpenDocument)
            {
                // OpenDocument creates no session. It only focuses the entry and the documentation
                // view, then returns null.
                FocusConnection(connection);
                EmbeddedViewManager.FocusDocumentation();
                return null;
            }

            //EXTERNAL ENGINE

            if (connection.ConnectionType == ConnectionType.MacroScript
                || connection.ConnectionType == ConnectionType.SqlServer
                || connection.ConnectionType == ConnectionType.DockerShell
                || connection.ConnectionType == ConnectionType.KubernetesPod)
            {
                // These four types are handed to ExecuteEntry with the resolved mode and the full
                // parameter. They never reach the transform, connector, credential or VPN steps
                // below, and the method returns null.
                ActionManager.ExecuteEntry(connection, parameter.Mode, parameter);
                return null;
            }

            //EMBEDDED ENGINE

            if (parameter.Mode == OpenConnectionMode.OpenInDashboard)
            {
                // Dashboard mode, like OpenDocument, only changes focus and opens no session.
                FocusConnection(connection);
                EmbeddedViewManager.FocusDashboard();
                return null;
            }

            if (parameter.Mode == OpenConnectionMode.OpenInEditor)
            {
                // The editor opens only when the engine's security allows editing this entry. When
                // it does not, the method returns null without showing a message here.
                if (EngineCurrencyManager.EngineOrDefault(connection).Security.EnableEdit(connection))
                {
                    FocusConnection(connection);
                    ActionManager.EditConnection(UIManager.FrmMain);
                }
                return null;
            }

            if (connection.ConnectionType == ConnectionType.MacroTool)
            {
                // A macro tool runs against a parent entry rather than as a session of its own.
                // Both branches below return null.
                Connection parent = EngineCurrencyManager.CurrentUIEngine.FindParent(connection);

                // It can be embedded as sub embedded tools panel
                if (parent == null && connection.Tools.ExecutionMode == ExecuteMacroScriptMode.AsEmbeddedPanel)
                {
                    // A tool that has no parent in the tree but runs as an embedded panel uses the
                    // connection currently shown in the embedded view as its parent.
                    parent = EmbeddedViewService.CurrentConnection;
                }

                if (parent != null || connection.JumpCommand.IsJump)
                {
                    // This branch also runs for a jump tool whose parent is still null, so the
                    // parent passed here can be null.
                    ActionManager.ExecuteMacroScriptTool(parent, connection);
                    return null;
                }
                else
                {
                    // With no parent and no jump, the tool is executed with a null parent.
                    ActionManager.ExecuteMacroScriptTool(null, connection);
                    return null;
                }
            }

            // The transform may swap in another entry or return null to cancel. Every step from
            // here on, including the connector lookup and the credential ID read below, works on
            // the transformed entry.
            connection = TransformConnection(connection);
            if (connection == null)
                return null;

            // An unsupported platform returns null silently, unlike the unsupported-type check at
            // the top, which shows a message.
            if (!ConnectionTypeManager.IsPlatformSupported(connection.ConnectionType, connection.ConnectionSubType))
                return null;

            // The connector is looked up from the transformed entry's type and subtype, so a
            // substituted entry can use a different connector than the original.
            ConnectionConnectorDescriptor connectorDescriptor = ConnectionTypeManager.FindConnector(connection.ConnectionType, connection.ConnectionSubType);

            if (connectorDescriptor == null)
                return null;

            // CheckAlreadyOpened returning false cancels the open.
            if (!CheckAlreadyOpened(connection))
                return null;

            // This ID is read before Prepare and variable resolution replace the connection. The
            // opened-session log therefore records the credential entry ID as it stood at this
            // point.
            var credentialConnectionId = connection.CredentialConnectionID;

            // Prepare fills this object with the credentials it resolves. It is later handed to
            // the ConnectionWatcher, so the watcher keeps it for the life of the session.
            CredentialsResult credentialResult = new CredentialsResult();
            // This Line is very important this is where credential are override
            // (The built Prepare applies no pre/post connection events and resolves no offline token
            // credentials, which this call turns off.)
            connection = Prepare(connection,
                applyCredentials: true, // need to be always on since connector need resolved user / domain
                applyAlternate: !connection.AlternalteHostVPNBefore,
                applyVPN: (parameter.Mode != OpenConnectionMode.Document), // must be avoided since VPN must not be apply if OpenConnectionMode.Document
                applyOverrideCredentials: !IsPromptMode(parameter.Mode),
                credentialResolveMode: CredentialResolveMode.ForcePromptOffline, // Prompt offline should not take place before this stage.
                resolveParameters: null,
                openConnectionParameters: parameter,
                credentialsResult: credentialResult);

            // A null from Prepare cancels the open.
            if (connection == null)
                return null;

            // Prepare the Connection. it must be done before 'ApplyVariables'
            var isJumpConnection = PrepareJumpConnection(connection, parameter, out var jumpableConnectionResult);
            // For a jump connection, the open-session comment, the connector connect and the
            // session logging are all skipped. Jump runs at the end, and the result comes from
            // jumpableConnectionResult.
            if (isJumpConnection)
            {
                AnalyticsManager.AddFeatureEvent(FeatureType.RDMJump, string.Empty, string.Empty);
            }

            if (EventManager.ContainsRiskyEvent(connection))
            {
                // The outcome of the warning does not control whether the open continues. Only
                // ExecuteOnConnectionInit below can cancel at this stage.
                EventManager.CheckEventSecurityWarning(connection);
            }

            // A false result from the init event cancels the open.
            if (!EventManager.ExecuteOnConnectionInit(connection))
                return null;

            OpenSessionComment openSessionComment = null;
            // Jump connections are never asked for a comment. For them, openSessionComment stays
            // null, so the log info carries no prompt text or ticket number.
            if (!isJumpConnection)
            {
                // Will ask to enter open session comment or reason only if specified by policy
                openSessionComment = GetMessageOpenSession(connection, parameter.Comment, parameter.TicketNumber);

                if (openSessionComment != null)
                {
                    // The tuple turns ticket logging on and carries the ticket number that was
                    // entered.
                    connection.Events.LogTicketNumber = (true, openSessionComment.TicketNumber);
                }
            }

            connection = VariableManager.ApplyVariables(false, false, connection, 0, true, true); // must be the last statement for the connection since it resolve all variables that must be the last one to be applied.

            // This snapshot is taken after variables are resolved but before any VPN changes. If
            // the VPN fails and the user chooses to continue, the connection reverts to this copy,
            // dropping any host, port or tunnel changes made in the VPN branch.
            var noVPNConnection = connection.Clone(true, true);
            // Null means no VPN failure prompt was shown. After the prompt it holds the user's
            // answer.
            bool? promptVPNResult = null;
            VpnResult vpnResult = null;
            //---------
            if (parameter.Mode != OpenConnectionMode.Document && !isJumpConnection && !parameter.NoVPN && CheckOpenVPN(connection, ref vpnResult))
            {
                // RDP marks Azure Bastion, DG marks Daldevel Gateway, and Proxy marks the proxy
                // tunnel and CyberArk PSM. Proxy types never call OpenVPN and never reach the
                // failure prompt.
                var IsVPNRequireRDP = false;
                // These flags decide three things later: whether OpenVPN runs, which "connected
                // through" flag is set, and whether the failure prompt can appear.
                var IsVPNRequireDG = false;
                var IsVPNRequireProxy = false;
                // The branches below test the descriptor's runtime type. A null descriptor, or any
                // type not listed, falls through to the generic OpenVPN path.
                VPNTypeDescriptor vpn = VPNManager.Find(connection.VPN.Application, connection.VPN.ApplicationSubType);

                if (vpn is DaldevelGatewayVPNTypeDescriptor)
                {
                    // The gateway license check runs only for a hub data source. Other data
                    // sources go straight to gateway preparation.
                    if (DataSource is HubConnectionDataSource hubDataSource)
                    {
                        // If we are using Daldevel Hub, make sure we have a valid gateway license.
                        if (LicenseManager.HasValidGatewayLicense(DaldevelHubDataSourceManager.GetClient(new Guid(DataSourceID)), hubDataSource.ID) != LicenseStatus.Yes)
                        {
                            UIManager.ShowErrorMessage(UIResources.lblNoValidGatewayLicense);
                            return null;
                        }
                    }

                    // A false result from gateway preparation cancels the open after the flag is
                    // set.
                    IsVPNRequireDG = true;
                    LogManager.LogDebug("OpenConnection: Preparing Daldevel Gateway", DebugLevel.Middle);
                    if (!PrepareDaldevelGatewayVPN(connection, DataSource, parameter.PamOpenParameters))
                        return null;
                }
                else if (vpn is ExistingDaldevelGatewayTunnelVPNTypeDescriptor)
                {
                    var vpnConnection = connection.VPN;
                    // An existing gateway tunnel needs the session ID of an already opened entry.
                    // A missing ID, or an entry that cannot be found, returns null with no
                    // message.
                    if (string.IsNullOrEmpty(vpnConnection.ExistingSessionID))
                    {
                        return null;
                    }
                    Connection existingConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(vpnConnection.ExistingSessionID);

                    if (existingConnection == null)
                    {
                        return null;
                    }
                    // The existing entry's listeners are initialised and stored back on that
                    // entry. The new connection then gets a Jetsocat built over the same
                    // listeners.
                    existingConnection.DaldevelGatewayTunnel.Listeners = JetsocatRunner.InitListeners(existingConnection.DaldevelGatewayTunnel.Listeners);
                    connection.Jetsocat = new Jetsocat(existingConnection.DaldevelGatewayTunnel.Listeners);
                }
                else if (vpn is ExistingProxyTunnelVPNTypeDescriptor)
                {
                    // The proxy tunnel is prepared only for RDPConfigured. For any other type the
                    // flag stays false, so OpenVPN runs below for that descriptor.
                    if (connection.ConnectionType == ConnectionType.RDPConfigured)
                    {
                        LogManager.LogDebug("OpenConnection: Preparing Proxy Tunnel", DebugLevel.Middle);

                        if (!PrepareProxyTunnelVPN(connection, DataSource))
                            return null;
                        IsVPNRequireProxy = true;
                    }
                }
                else if (vpn is AzureBastionVPNTypeDescriptor)
                {
                    // The Azure Bastion flag is set before preparation. A failed preparation
                    // cancels the open.
                    IsVPNRequireRDP = true;
                    LogManager.LogDebug("OpenConnection: Preparing Azure Bastion", DebugLevel.Middle);

                    if (!PrepareAzureBastionVPN(connection, connection.VPN))
                        return null;
                }
                else if (vpn is ExistingCyberArkPSMProxyVPNTypeDescriptor)
                {
                    // CyberArk PSM sets the proxy flag, so OpenVPN is skipped and the failure
                    // prompt cannot appear.
                    IsVPNRequireProxy = true;

                    if (!PrepareCyberArkPSMProxy(connection, connectorDescriptor, connection.VPN, vpn))
                        return null;
                }
                else
                {
                    LogManager.LogDebug("OpenConnection: Opening VPN", DebugLevel.Middle);
                }

                // Proxy types skip OpenVPN, leaving vpnResult as CheckOpenVPN left it through its
                // ref argument.
                if (!IsVPNRequireProxy)
                    vpnResult = VPNManager.OpenVPN(connection, parameter);

                if (!IsVPNRequireRDP && !IsVPNRequireDG && !IsVPNRequireProxy)
                    LogManager.LogDebug("OpenConnection: Opened VPN", DebugLevel.Middle);

                if (vpnResult != null)
                {
                    // Each flag is true only when its own VPN kind was prepared and the result
                    // reports the VPN as opened.
                    connection.ConnectedThroughAzureBastion = IsVPNRequireRDP && vpnResult.Opened;
                    connection.ConnectedThroughDaldevelGateway = IsVPNRequireDG && vpnResult.Opened;

                    //For JET, RDP and VNC, localhost has already been used in to PrepareDevolutionGatewayVPN function. That function modifies connection.Host and connection.HostPort properties
                    //Forcing connection.Host with localhost again will cause connection.HostPort to be overriden with vpnResult.LocalPort
                    //For all other VPN types and protocols (including tacacsplus radius and duo) behavior should be as before
                    if (vpnResult.ForceLocalhost == DefaultBoolean.True || (vpnResult.ForceLocalhost == DefaultBoolean.Default && OptionManager.Options.ForceLocalhostWithDynamicPort == DefaultBoolean.True))
                    {
                        // Example: with ForceLocalhost set to Default and the option set to True,
                        // the host becomes localhost and the port read just before the assignment
                        // is written back. When the option is not True, host and port are left
                        // unchanged.
                        var localPort = connection.HostPort;
                        connection.Host = "localhost";
                        connection.HostPort = localPort;
                    }
                }

                // The dynamic port variable is resolved after the VPN step and the localhost
                // rewrite, using the host and port those steps left.
                connection = VariableManager.ResolveDynamicPortVariable(connection);

                if (connection.AlternalteHostVPNBefore)
                {
                    // When AlternalteHostVPNBefore is set, Prepare ran earlier with applyAlternate
                    // false. The alternate host is therefore applied here, after the VPN, and a
                    // false result cancels the open.
                    if (!PrepareAlternateHost(connection))
                        return null;
                }

                if (!IsVPNRequireProxy)
                {
                    if (vpnResult == null || !vpnResult.Opened)
                    {                       
                        // Only non-proxy VPN kinds reach this failure path.
                        LogManager.LogDebug("OpenConnection: VPN Result is Null or not opened", DebugLevel.Middle);

                        var txt = MsgResources.UnableToOpenVPNContinue;
                        var value = connection.VPN.Application;
                        if (value == VPNApplication.CommunicationOverFiles || value == VPNApplication.CommunicationOverRDMServer || value == VPNApplication.CommunicationOverMatrix)
                        {
                            // The three communication-channel applications get different prompt
                            // wording. Every other application uses the generic VPN text.
                            txt = MsgResources.UnableToOpenCommunicationSessionContinue;
                        }

                        // Answering No cancels the open. Answering Yes continues with the pre-VPN
                        // snapshot.
                        promptVPNResult = UIManager.ShowYesNoQuestionMessage(txt) == DialogResult.Yes;
                        if (promptVPNResult.HasValue)
                        {
                            if (!promptVPNResult.Value)
                            {
                                return null;
                            }
                            else
                            {
                                connection = noVPNConnection;
                            }
                        }
                    }
                }
            }

            // The monitor and virtual-desktop prompts appear only for FullScreen or FixedSize
            // display. Cancelling either prompt returns null, and a chosen value replaces Choose
            // on the connection.
            if (connection.DisplayMode == ConnectionDisplayMode.FullScreen || connection.DisplayMode == ConnectionDisplayMode.FixedSize)
            {
                if (connection.DisplayMonitor == DisplayMonitor.Choose)
                {
                    if (!TryPromptEnumValue(out DisplayMonitor displayMonitor, UIResources.lblDisplay, UIResources.lblMonitor,
                        DisplayMonitor.Current, DisplayMonitor.Spanning, DisplayMonitor.Choose))
                        return null;
                    connection.DisplayMonitor = displayMonitor;
                }

                if (connection.DisplayVirtualDesktop == DisplayVirtualDesktop.Choose)
                {
                    if (!TryPromptEnumValue(out DisplayVirtualDesktop virtualDesktop, UIResources.lblVirtualDesktop, UIResources.lblVirtualDesktop,
                        DisplayVirtualDesktop.FromConnection, DisplayVirtualDesktop.Choose))
                        return null;
                    connection.DisplayVirtualDesktop = virtualDesktop;
                }
            }

            // Sensitive values and passwords are resolved after all host and VPN changes, and
            // before the connector is created.
            ActionManager.ResolveSensitivesAndPasswords(connection);

            // For a jump connection, the connect block is skipped, so this starting value is what
            // the method returns.
            ConnectionResult result = jumpableConnectionResult;
            BaseConnector connector = connectorDescriptor.CreateConnector(connection, parameter.Mode);

            // A null connector cancels only a normal open. A jump continues, because the connector
            // is used only inside the non-jump block.
            if (connector == null && !isJumpConnection)
                return null;

            // RD Gateway preparation runs for both jump and normal opens.
            PrepareRDGateway(connection);

            if (!isJumpConnection)
            {
                // A false result from the before-connect event cancels the open at this late
                // stage, after any VPN step has already run.
                if (!EventManager.ExecuteOnBeforeConnect(connection, openSessionComment))
                    return null;

                // The connector applies the mode to the connection before Connect, and Connect
                // receives the same mode plus the optional undocked window.
                connector.ApplyOpenConnectionMode(connection, parameter.Mode);

                result = connector.Connect(connection, parameter.Mode, undockedWindow);
                // A null result skips logging and watcher registration. The after-connect steps
                // below still run, and the method returns null.
                if (result != null)
                {
                    result.OpeningParameters = parameter;

                    // Example: with no override and a quick-connect entry, the message is the
                    // default open-session text followed by the quick-connect suffix.
                    string message = string.IsNullOrEmpty(parameter.LogMessageOverride)
                        ? BusinessResources.ConnectionDefaultMessage_OpenSession
                        : parameter.LogMessageOverride;
                    if (connection.IsQuickConnect)
                        message += BusinessResources.ConnectionDefaultMessage_OpenSessionQuickConnect;

                    // These IDs stay Guid.Empty unless the connection carries gateway session
                    // metadata.
                    Guid gatewaySessionId = Guid.Empty;
                    Guid gatewayId = Guid.Empty;
                    Guid farmId = Guid.Empty;

                    if (connection.DaldevelGatewaySessionMetadata != null)
                    {
                        AnalyticsManager.AddFeatureEvent(FeatureType.DaldevelGateway, connection.ConnectionType.ToString(), string.Empty);

                        gatewaySessionId = connection.DaldevelGatewaySessionMetadata.SessionID;
                        gatewayId = connection.DaldevelGatewaySessionMetadata.GatewayID;

                        try
                        {
                            // A failed gateway lookup is logged silently and only loses the farm
                            // ID; the open and its logging continue.
                            var gateway = DataSource.DaldevelGateway.GetGateway(gatewayId);
                            if (gateway != null)
                            {
                                if (gateway.FarmId.HasValue)
                                {
                                    farmId = gateway.FarmId.Value;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            LogManager.LogSilentError(e, true);
                        }
                    }

                    // Example: with gateway session metadata present, the gateway session ID is
                    // used as the log ID; otherwise result.ID is used.
                    Guid id = gatewaySessionId == Guid.Empty ? result.ID : gatewaySessionId;
                    // LogConnectionOverride makes the log entry use another entry's data,
                    // repository ID and host user name.
                    Connection cn = parameter.LogConnectionOverride ?? connection;
                    LogConnectionOpenedInfo info;
                    info = new LogConnectionOpenedInfo(cn, DataSourceID, cn.RepositoryID, message, cn.HostUserName, id, credentialConnectionId);
                    // The recording IDs are copied only when the result has session recording. A
                    // missing ID for a gateway recording target is logged silently and does not
                    // stop the open.
                    if (result.HasSessionRecording)
                    {
                        info.RecordingDaldevelGatewayId = result.RecordingDaldevelGatewayId;
                        info.RecordingDaldevelGatewaySessionId = result.RecordingDaldevelGatewaySessionId;

                        if (result.SessionRecordingTarget == SessionRecordingTarget.DaldevelGateway)
                        {
                            if (!info.RecordingDaldevelGatewayId.HasValue || !info.RecordingDaldevelGatewaySessionId.HasValue)
                            {
                                LogManager.LogSilentError(
                                    $"Expected to start Gateway remote recording, one of the following values is null " +
                                    $": RecordingDaldevelGatewayId = {info.RecordingDaldevelGatewayId} \n " +
                                    $"RecordingDaldevelGatewaySessionId = {info.RecordingDaldevelGatewaySessionId}");
                            }
                        }
                    }
                    // Gateway IDs are written only for the Daldevel Gateway VPN application,
                    // and the farm ID only when one was found.
                    if (connection.VPN.Application == VPNApplication.DaldevelGateway)
                    {
                        // Log Daldevel Gateway session info
                        info.DaldevelGatewaySessionId = gatewaySessionId;
                        info.DaldevelGatewayId = gatewayId;
                        if (farmId != Guid.Empty)
                        {
                            info.DaldevelGatewayFarmId = farmId;
                        }
                    }
                    if (openSessionComment != null)
                    {
                        info.Prompt = openSessionComment.Comment;
                        info.TicketNumber = openSessionComment.TicketNumber;
                    }

                    info.OpenConnectionMode = parameter.Mode;
                    // SupportClose is true for any close mode other than None.
                    info.SupportClose = (SupportLogClose(connection, result) != ConnectionLogCloseMode.None);
                    // Example: an OpenEmbedded entry with mode Default is logged as embedded; with
                    // ForceFull it is not. ForceEmbedded marks it embedded regardless of the entry
                    // setting.
                    if ((connection.OpenEmbedded && parameter.Mode != OpenConnectionMode.ForceFull) || parameter.Mode == OpenConnectionMode.ForceEmbedded)
                    {
                        info.IsEmbedded = true;
                    }

                    if (connection.GoOfflineOnConnect)
                    {
                        LogManager.LogDebug("OpenConnection: Going Offline", DebugLevel.Middle);
                        // Going offline happens after a successful connect and before the open is
                        // logged.
                        OfflineManager.GoOffline(DataSource.Engine);
                    }

                    if (!parameter.IsBeforeDataSourceLoad)
                    {
                        // Logging is skipped entirely before the data source loads.
                        // SkipMarkAsRunning is set only for a hub data source combined with a
                        // full-screen RDPConfigured entry.
                        info.SkipMarkAsRunning = DataSourceManager.IsHub && connection.ConnectionType == ConnectionType.RDPConfigured && connection.DisplayMode == ConnectionDisplayMode.FullScreen;
                        LogManager.LogConnectionOpened(info, false);
                    }

                    if (result.Process != null || result is CustomConnectionResult)
                    {
                        // For VPNDisconnect close mode, and for the External and CyberArkPSM
                        // applications, the watcher receives no VPN result.
                        if (connection.VPN.CloseMode == VPNCloseMode.VPNDisconnect || connection.VPN.Application == VPNApplication.External || connection.VPN.Application == VPNApplication.CyberArkPSM)
                            vpnResult = null;

                        // Only results with a process, or custom results, are tracked. Other
                        // results are logged but not watched.
                        OpenedConnectionManager.AddOpenedConnection(new ConnectionWatcher(result, vpnResult, credentialResult, info.TicketNumber));
                    }
                }
            }

            // This step, and the ones after it, run for jump opens and for normal opens even when
            // Connect returned null.
            SELROVIAConnectionManager.Add(connection);

            if (UIManager.FrmMain != null)
                UIManager.FrmMain.SetControlStates();

            // Focus is applied with the result, which can be null here.
            FocusApplication(connection, parameter, result);

            EventManager.ExecuteOnAfterConnect(connection, EngineCurrencyManager.EngineOrDefault(connection));

            // Jump runs last for jump connections, using the result carried over from
            // PrepareJumpConnection.
            if (isJumpConnection)
                Jump(parameter, result);

            // AfterConnect is guarded because the result can be null at this point.
            result?.AfterConnect();

            return result;
        }

        /// <summary>
        /// The entry as its kind opens it: a kind may put another entry in its place (a vault account
        /// becomes a session on its host), or give null to cancel the open.
        /// </summary>
        public static Connection TransformConnection(Connection connection)
        {
            var descriptor = ConnectionTypeManager.Find(connection);
            // An entry whose kind has no descriptor is returned unchanged.
            return descriptor == null ? connection : descriptor.TransformBeforeConnect(connection);
        }

        public static ConnectionResult OpenConnections(Connection[] connectionList, OpenConnectionParameter parameter, bool isPlaylist = false)
        {
            // A null or empty list returns null with no message.
            if (ArrayUtils.IsNullOrEmpty(connectionList))
                return null;

            var engine = EngineCurrencyManager.DataSourceEngine;
            // Limited mode is checked against the data source engine's data source.
            if (RegistrationManager.IsLimitedMode(engine.DataSource))
                return null;

            var policyLimit = PolicyManager.Policy.LimitEntriesLaunchedInASingleAction;
            var settingsLimit = engine.DataSourceSettings.LimitEntriesLaunchInSingleAction;
            // The policy limit takes precedence over the data source setting. Example: policy 5
            // and setting 10 gives 5; policy 0 and setting 10 gives 10; both 0 means no limit. Six
            // entries against a limit of 5 show a warning and return null.
            var maxAllowed = policyLimit > 0 ? policyLimit : settingsLimit ;
            if (maxAllowed > 0 && connectionList.Length > maxAllowed)
            {
                UIManager.ShowWarningMessage(string.Format(MsgResources.AdministrationSettingsPreventLaunchingMoreThanXEntriesAtOnce, maxAllowed));
                return null;
            }

            // The policy threshold replaces the user's warning count when it is positive. Example:
            // policy 0, warning option on with count 3, and four entries trigger the confirmation.
            var anyPolicySet = OptionManager.Options.MultiOpenConnectionWarning || PolicyManager.Policy.ConfirmSessionsOpenOnCountGreaterThan > 0;
            var autoConfirmValue = PolicyManager.Policy.ConfirmSessionsOpenOnCountGreaterThan > 0 ? PolicyManager.Policy.ConfirmSessionsOpenOnCountGreaterThan : OptionManager.Options.MultiOpenConnectionWarningCount;

            // All four conditions must hold before the confirmation is shown. Declining it cancels
            // the whole batch.
            if (parameter.WarnOnMultipleOpen
                    & anyPolicySet
                    && connectionList.Length > autoConfirmValue
                    && !UIManager.ShowConfirmationMessage(string.Format(MsgResources.ConfirmOpenMultiSessions, connectionList.Length)))
                return null;

            if (parameter.Mode == OpenConnectionMode.JumpToNewSession)
            {
                // A null from the jump preparation cancels the batch. Otherwise, the jumpable
                // entries replace the list and are opened in Default mode.
                var jumpableConnections = PrepareOpenViaJump(connectionList);
                if (jumpableConnections == null)
                {
                    return null;
                }

                parameter.Mode = OpenConnectionMode.Default;
                connectionList = jumpableConnections;
            }

            // Only the last entry's result is returned. It is null if that last open was
            // cancelled, even when earlier entries opened.
            ConnectionResult result = null;
            foreach (var connection in connectionList)
            {
                if (isPlaylist)
                    UIService.SetPlaylistLaunchSessionName(UIResources.lblLaunching + ": " + connection.Name);

                // Each entry gets its own parameter from CloneConnection, because OpenConnection
                // writes Mode back onto the parameter object it receives.
                OpenConnectionParameter parameterLocal = parameter.CloneConnection();
                result = OpenConnection(connection, parameterLocal);

                if (connectionList.Length > 1)
                {
                    // Example: a wait option of 2 gives 2000 ms, and 0 falls back to 500 ms. The
                    // pause applies only to batches of more than one entry, and also follows the
                    // last entry.
                    int intervalMS = OptionManager.Options.BatchOpenWaitInterval * 1000;
                    if (intervalMS == 0)
                        intervalMS = 500;

                    UIManager.Sleep(intervalMS);
                }

                // Pending UI events are processed after each entry, between the opens.
                ApplicationManager.DoEvents();
            }

            return result;
        }

        public static Connection[] Prepare(Connection[] connectionList, bool applyCredentials, bool applyAlternateHost, bool applyVPN, bool applyOverrideCredentials)
        {
            List<Connection> preparedConnections = new List<Connection>();
            foreach (Connection connection in connectionList)
            {
                // A fifth argument fixed at true is passed before applyOverrideCredentials. The
                // results keep the input order, and any null result stays in its place in the
                // output array.
                Connection result = Prepare(connection, applyCredentials, applyAlternateHost, applyVPN, true, applyOverrideCredentials);
                preparedConnections.Add(result);
            }

            return preparedConnections.ToArray();
        }
    }
}
