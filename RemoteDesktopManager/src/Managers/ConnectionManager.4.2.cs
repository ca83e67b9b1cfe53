/*
 * Prepares stored connection entries for opening, reloads the entry list from the active data
 * source, saves edited entries and orders entries for the tree. Prepare runs an entry through a
 * fixed sequence: VPN inheritance, overrides, host preparation, credential resolution for each
 * credential destination, port and alternate host, OTP, and variable substitution. It returns the
 * object produced by variable substitution. PrepareDaldevelGatewayVPN reroutes an entry through a
 * gateway token, either through a local Jetsocat listener or by pointing the host at the gateway
 * and storing the token as a preconnection blob. The refresh overloads fall back to engines from
 * EngineCurrencyManager, share the static currentDataSourceID, and reload the whole engine before
 * looking entries up again.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Exceptions;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        #region Methods

        /// <summary>
        /// Returns null when connection is null or the alternate host cannot be prepared, and
        /// throws UserCancelConnectionException when OTP entry is cancelled. Otherwise it returns
        /// the object built by VariableManager.ApplyVariables, marked IsPrepared. When copy is
        /// true, every step works on the result of connection.Copy() instead of the passed object.
        /// The later steps read values that earlier ones set, so reordering them changes which
        /// host, credentials and variables end up in the result.
        /// </summary>
        public static Connection Prepare(Connection connection, bool applyCredentials, bool applyAlternate, bool applyVPN, bool copy = true, bool applyOverrideCredentials = true, bool isOverrideCredentials = false, CredentialResolveMode credentialResolveMode = CredentialResolveMode.ReUse, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null, CredentialsResult credentialsResult = null, bool isClosing = false)
        {
            if (connection == null)
                return null;

            if (copy)
                connection = connection.Copy();

            // For LogMeIn entries the linked credential ID is cleared unless the caller is
            // preparing override credentials, so the credential step below has no linked entry to
            // resolve for them.
            if (connection.ConnectionType == ConnectionType.LogMeIn && !isOverrideCredentials)
            {
                connection.CredentialConnectionID = string.Empty;
            }

            if (applyVPN)
            {
                // Inherited VPN settings are only applied for active-connection mode or WireGuard
                // profiles. The state captured by ConnectionSubData before ApplyInheritedVPN is
                // restored onto the connection afterwards.
                if ((connection.VPN.Mode == VPNMode.ActiveConnection || connection.VPN.Application == VPNApplication.WireGuardProfile))
                {
                    var data = new ConnectionSubData(connection);
                    VPNManager.ApplyInheritedVPN(connection);
                    data.Restore(connection);
                }
            }

            PrepareDefaultOptions(connection);

            // This has to be called before applying daldevel gateway and inheritance
            ConnectionOverrideManager.ApplyOverride(connection, OverrideMode.HostnameAlternate, applyOverrideCredentials);
            // Runs after the hostname/alternate override so the host type works on the overridden
            // host.
            HostTypeManager.PrepareHost(connection);

            // We need a copy to resolve safe linked credential
            Connection copiedConnection = connection.Clone();

            if (applyCredentials)
            {
                // Only the main connection credentials use the caller's resolve mode, parameters
                // and credentials result. The VPN, gateway, recording, send-key, proxy and PAM
                // credentials below all use ReUse.
                CredentialTypeManager.PrepareCredentials(connection, connection.CredentialConnectionID, CredentialRepositoryDestination.Connection, null, credentialResolveMode, resolveParameters, openConnectionParameters, credentialsResult);

                if(connection.VPN.Application != VPNApplication.Iked && connection.VPN.Application != VPNApplication.WireGuard && connection.VPN.Application != VPNApplication.OpenVPN) //No auto credentials for theses apps.
                    CredentialTypeManager.PrepareCredentials(connection, connection.VPN.VPNCredentialConnectionID, CredentialRepositoryDestination.VPN, connection.VPN.PrivateVaultSearchString, CredentialResolveMode.ReUse, resolveParameters);

                CredentialTypeManager.PrepareCredentials(connection, connection.RDP.GatewayCredentialConnectionID, CredentialRepositoryDestination.DaldevelGateway, connection.RDP.GatewayPrivateVaultSearchString, CredentialResolveMode.ReUse, resolveParameters);

                CredentialTypeManager.PrepareCredentials(connection, connection.DataEntry.CredentialConnectionID, CredentialRepositoryDestination.Recording, connection.DataEntry.PrivateVaultSearchString, CredentialResolveMode.ReUse, resolveParameters);

                CredentialTypeManager.PrepareCredentials(connection, connection.DataEntry.SendKeyCredentialConnectionID, CredentialRepositoryDestination.SendKey, null, CredentialResolveMode.ReUse, resolveParameters);

                CredentialTypeManager.PrepareCredentials(connection, connection.Putty.ProxyCredentialConnectionID, CredentialRepositoryDestination.Proxy, null, CredentialResolveMode.ReUse, resolveParameters);

                PamProviderTypeManager.PrepareCredentials(connection, CredentialRepositoryDestination.Connection, String.Empty, CredentialResolveMode.ReUse, resolveParameters);
            }

            // Templates keep their port unchanged. Variables in CustomPort are replaced before
            // parsing: if it resolves to "3390", HostPort becomes 3390, while a value that does
            // not parse as an int, such as "abc", leaves HostPort as it was.
            if (!string.IsNullOrEmpty(connection.CustomPort) && !connection.IsTemplate)
            {
                if (int.TryParse(VariableManager.ReplaceVariables(connection.CustomPort, connection), out int customPort))
                    connection.HostPort = customPort;
            }

            // A failed alternate host aborts the whole preparation with null rather than a partly
            // prepared entry.
            if (applyAlternate && !PrepareAlternateHost(connection))
                return null;

            PreparePrivateKey(connection);

            PrepareDomainOverride(connection);

            PrepareUserNameFormat(connection);

            // OTP combination is skipped while closing, but the OTP info lookup below still runs
            // in both cases.
            if (!isClosing)
                CombineOTP(connection, copiedConnection);

            var otpInfo = OtpHelper.GetOTPInfo(connection, null, out var otpStatus);

            // The resolved OTP info is rebuilt field by field into a new OTPInfo on the connection
            // instead of storing the returned object itself.
            if (otpInfo != null)
            {                
                connection.OTP.ResolvedOTPInfo = new OTPInfo()
                {
                    Key = otpInfo.Key,
                    TimeStep = otpInfo.TimeStep,
                    HashAlgorithm = otpInfo.HashAlgorithm,
                    CodeSize = otpInfo.CodeSize,
                    QRCodeAccountName = otpInfo.QRCodeAccountName,
                    QRCodeApplicationName = otpInfo.QRCodeApplicationName
                };                
            }

            if (otpStatus == OTPResultStatus.UserCancel || otpStatus == OTPResultStatus.SecureGateInputBiometricCodeNotFound) {
                // Raise an exception to stop the current connection opening
                throw new UserCancelConnectionException();
            }

            // The after-connection typing macro is saved before variable resolution and written
            // back onto the result. The returned entry therefore carries the macro text as it was
            // before variables were applied.
            string previousAfterMacro = connection.Events.AfterConnectionTypingMacro;               

            var subData = new ConnectionSubData(connection);

            // The linked-credential resolution may return a different object, and the sub-data
            // snapshot was taken from the connection before this call.
            connection = VariableManager.ResolveLinkedCredentialVariables(connection, credentialsResult);

            Connection temp = VariableManager.ApplyVariables(false, false, connection);

            // The snapshot is restored onto the variable-applied copy, so the sub-data fields come
            // from before variable substitution.
            subData.Restore(temp);

            temp.Events.AfterConnectionTypingMacro = previousAfterMacro;

            // The two credential flags are copied from the pre-substitution connection onto the
            // result.
            temp.Credentials.CanUseInsecure = connection.Credentials.CanUseInsecure;
            temp.Credentials.CanCopyPassword = connection.Credentials.CanCopyPassword;
            temp.IsPrepared = true;   
            
            return temp;
        }

        /// <summary>
        /// Returns false after showing an error for an unsupported entry type, a data source
        /// without gateway support, a failed or null token, or a token without a gateway URL. On
        /// success the token is stored on the connection, and either a Jetsocat runner is attached
        /// or the host, port and preconnection blob are rewritten to go through the gateway.
        /// </summary>
        public static bool PrepareDaldevelGatewayVPN(Connection connection, BaseConnectionDataSource dataSource, PamOpenParameters pamOpenParameters)
        {
            if (!IsSupportedByDaldevelGateway(connection.ConnectionType))
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectWithDaldevelGatewayX, MsgResources.ThisEntryTypeIsNotSupported));
                return false;
            }

            if (!dataSource.DaldevelGateway.IsSupported)
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectWithDaldevelGatewayX, MsgResources.ThisDatasourceDoesNotSupportDaldevelGatewayOrDaldevelGatewayIsNotEnabled));
                return false;
            }

            DaldevelGatewayToken token;

            try
            {
                // The host with port is passed as the query variable only in Alternate host mode;
                // otherwise null is passed.
                string queryVariable = connection.AlternateHostMode == AlternateHostMode.Alternate ? connection.HostWithPort : null;
                string errorMessage;

                // When PAM parameters carry a gateway ID, the token is generated for that specific
                // gateway and the converted application protocol; otherwise the data source picks
                // the gateway.
                if (pamOpenParameters?.GatewayID != null)
                    (token, errorMessage) = dataSource.DaldevelGateway.GenerateToken(connection, pamOpenParameters.GatewayID.Value, queryVariable, RDMSPamHelper.Convert(pamOpenParameters.ApplicationProtocol));
                else
                    (token, errorMessage) = dataSource.DaldevelGateway.GenerateToken(connection, queryVariable);

                if (token == null)
                {
                    UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectWithDaldevelGatewayX, errorMessage));
                    return false;
                }
            }
            catch (Exception e)
            {
                // Any exception while generating the token is logged and shown, and the method
                // returns false instead of rethrowing.
                LogManager.LogSilentErrorWithoutErrorHandling(e);
                UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectWithDaldevelGatewayX, e.Message));
                return false;
            }

            if (token.GatewayUrl == null)
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectWithDaldevelGatewayX, MsgResources.TheTokensGatewayURLIsInvalid));
                return false;
            }

            connection.DaldevelGatewaySessionMetadata = token;

            // The reverse tunnel always takes precedence
            if (connection.ConnectionType == ConnectionType.Web)
            {
                var jet = new JetsocatRunner(token.GatewayUrl).WithListener(new JetsocatListener(JetsocatListenerMode.Proxy, "127.0.0.1:0")).WithToken(token).RunJmuxProxy();

                WebBrowserApplication application = connection.WebBrowserApplication == WebBrowserApplication.Default ? WebBrowserManager.GetDefaultWebBrowserApplication() : connection.WebBrowserApplication;

                // Only Chrome or Chromium for Testing can be pointed at the local TCP proxy. For
                // any other browser, including a default that resolves to another browser, the
                // runner already started is killed and the method fails.
                if (application == WebBrowserApplication.ChromeForTesting || application == WebBrowserApplication.ChromiumForTesting)
                {
                    connection.Web.ChromeProxyType = ChromeProxyType.TCP;
                    connection.Web.ProxyUrl = jet.Listeners[0].BindAddrHost;
                    connection.Web.ProxyPort = jet.Listeners[0].BindAddrPort;
                }
                else
                {
                    UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectWithDaldevelGatewayX, MsgResources.WebsiteViaGatewayNeedsChrome));
                    jet.Kill();
                    return false;
                }

                connection.Jetsocat = jet;
            }
            else if (connection.ConnectionType == ConnectionType.PowerShell && connection.PowerShell.RemoteConsoleConnectionMode != PowerShellRemoteConsoleConnectionMode.Gui)
            {

                // PowerShell in non-GUI remote console mode uses a rendezvous listener. The host
                // and port stay unchanged here, unlike the SSH key branch.
                var jet = new JetsocatRunner(token.GatewayUrl).WithListener(new JetsocatListener(JetsocatListenerMode.Rendezvous, "127.0.0.1:0")).WithToken(token).RunJmuxProxy();

                connection.Jetsocat = jet;
            }
            else if (connection.ConnectionType == ConnectionType.SSHKey)
            {

                // For SSH key entries the real target is saved in DaldevelGateway and the entry is
                // pointed at the local agent listener.
                var jet = new JetsocatRunner(token.GatewayUrl).WithListener(new JetsocatListener(JetsocatListenerMode.AgentProxy, "127.0.0.1:0")).WithToken(token).RunJmuxProxy();

                connection.Jetsocat = jet;
                // The real target is saved in the DaldevelGateway fields before the host and port
                // are replaced with the first local listener's bound address.
                connection.DaldevelGateway.Host = connection.Host;
                connection.DaldevelGateway.Port = connection.HostPort.ToString();
                connection.SetHost(jet.Listeners[0].BindAddrHost);
                connection.HostPort = jet.Listeners[0].BindAddrPort;
            }
            else if ((int) connection.ConnectionType == 129) //TN5250
            {
                // The listeners come from the entry's own gateway tunnel settings rather than a
                // single local listener, and the runner window is hidden when the entry opens
                // embedded.
                var jet = new JetsocatRunner(token.GatewayUrl).WithListeners(connection.DaldevelGatewayTunnel.Listeners).WithToken(token).HideWindow(connection.OpenEmbedded).RunJmuxProxy();

                connection.Jetsocat = jet;
            }
            else
            {
                // Every other type connects straight to the gateway: the original host and port
                // are kept in the DaldevelGateway fields and UserSpecifiedServerName, then the
                // host and port are replaced by the token's gateway endpoint.
                connection.DaldevelGateway.Host = connection.Host;
                connection.DaldevelGateway.Port = connection.HostPort.ToString();
                connection.UserSpecifiedServerName = connection.Host;
                connection.SetHost(token.GatewayHost);
                connection.HostPort = token.GatewayPort;

                switch (connection.ConnectionType)
                {
                    case ConnectionType.RemoteDesktop:
                        connection.RDP.PreconnectionBlob = token.Token;
                        // RDP keeps the original host as its server name, and switches KDC
                        // detection to the token's proxy URL only when one is provided.
                        connection.RDP.UserSpecifiedServerName = connection.DaldevelGateway.Host;

                        if (!string.IsNullOrEmpty(token.KdcProxyUrl))
                        {
                            connection.RDP.KDCProxyName = token.KdcProxyUrl;
                            connection.RDP.KDCDetectionMethod = RDPKDCDetectionMethod.KDCProxyName;
                        }

                        break;
                    case ConnectionType.SecureExplorerFTPCore:
                    case ConnectionType.SecureExplorerFTPasynchronous:
                    case ConnectionType.SecureExplorerFTPActiveX:
                    case ConnectionType.Terminal:
                        connection.Terminal.PreConnectionBlob = token.Token;
                        break;
                    case ConnectionType.PowerShell:
                        connection.PowerShell.PreConnectionBlob = token.Token;
                        break;
                    case ConnectionType.FTP:
                        connection.Ftp.PreConnectionBlob = token.Token;
                        break;
                    case ConnectionType.SCP:
                        connection.Scp.PreConnectionBlob = token.Token;
                        break;
                    case ConnectionType.VNC:
                    case ConnectionType.HyperVEnhancedModeVMConnect:
                        connection.VNC.PreConnectionBlob = token.Token;
                        break;
                    default:
                        // A type without a blob field is only logged; the method still returns
                        // true with the host already redirected to the gateway.
                        LogManager.LogDebug($@"Could not set a preconnection blob on {connection.ConnectionType}");
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Loads the engine and, when it has a root connection and migration reports a change,
        /// loads again so the migrated data is used. On RootException the connection cache ID is
        /// cleared and the same load-and-migrate sequence is repeated once. A RootException thrown
        /// during that retry is not caught here.
        /// </summary>
        private static bool LoadConnections(BaseConnectionDataSource dataSource, ref ConnectionEngine engine)
        {
            bool hasLoad = Managers.ConnectionManager.LoadConnections(ref engine);

            try
            {
                if (engine.HasRootConnection)
                {
                    if (MigrationConnectionManager.MigrateDataSource(engine))
                        hasLoad = Managers.ConnectionManager.LoadConnections(ref engine);
                }
            }
            catch (RootException)
            {
                // This should never happen Root connection should always be fetchable

                engine.ConnectionCacheID = null;
                hasLoad = Managers.ConnectionManager.LoadConnections(ref engine);

                if (engine.HasRootConnection)
                {
                    if (MigrationConnectionManager.MigrateDataSource(engine))
                        hasLoad = Managers.ConnectionManager.LoadConnections(ref engine);
                }                
            }

            return hasLoad;
        } 

        public static bool RefreshConnections(ConnectionEngine engine = null)
        {
            // While the data source is set to stay disconnected, nothing is loaded and the refresh
            // reports success.
            if(DataSourceManager.StayDisconnected)
            {
                return true;
            }

            using DebugStopwatch sw = DebugStopwatchManager.Create("RefreshConnections");

            if (engine == null)
                engine = EngineCurrencyManager.DataSourceEngine;

            var dataSource = engine.DataSource;

            // In the log-off state the engine is reset instead of loaded, and the result is still
            // true.
            if (IsInLogOffState)
            {
                engine.Reset(true);
                return true;
            }

            bool hasLoad = LoadConnections(dataSource, ref engine);
            // Every loaded entry is stamped with the current data source ID right after loading.
            RefreshDatasourceID(engine);

            // The analytics events and the migration prompt run only once per data source switch.
            // currentDataSourceID is updated first, so later refreshes of the same data source
            // skip this block.
            if(IsReady && dataSource != null && dataSource.ID != currentDataSourceID)
            {
                currentDataSourceID = dataSource.ID;
                AnalyticsManager.AddDataSourceEvent(dataSource.GetEventInfo(engine.Stats.ItemCount));

                if (dataSource.CachingMode == CachingMode.InMemory)
                {
                    AnalyticsManager.AddFeatureEvent(FeatureType.OfflineInMemory, "", "");
                }

                AnalyticsManager.SendEvents();

                // The migration is offered only for online drive data sources whose ID is not in
                // the list of disabled migration prompts.
                if (dataSource is DaldevelOnlineDriveConnectionDataSource && OptionManager.OptionExtension.DisabledDODMigrationPromptsList.All(x => x.ToGuid() != dataSource.ID))
                {
                    DODMigrationManager.MigrateToHubPersonal(dataSource, true);
                }
            }

            // Reports a refresh also when nothing new loaded but offline changes are being synced.
            return hasLoad || OfflineManager.IsSyncingChanges; 
        }

        /// <summary>
        /// A null connection just triggers a full refresh with no entries in the result. Entries
        /// with a legacy parent are refreshed through that parent, and the child is then looked up
        /// again in the engine by ID and main group.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.Business.Connectors.Results.RefreshConnectionResult RefreshConnections(Connection connection, bool onlyFetchIfRefresh = false, ConnectionEngine engine = null)
        {
            if (engine == null)
                engine = EngineCurrencyManager.DataSourceEngine;

            if (connection == null)
                return new RefreshConnectionResult(RefreshConnections(engine));
            
            // Special case for RD Gateway
            if(connection.ParentLegacy != null)
            {
	            //Refresh parent node to update session manager status on any child nodes
                RefreshConnectionResult refreshResult = RefreshConnections([connection.ParentLegacy], onlyFetchIfRefresh, engine);
                return new RefreshConnectionResult(refreshResult.HasRefreshed, engine.FindConnection(connection.ID, connection.GroupMain));
            }
            else
            {
                return RefreshConnections([connection], onlyFetchIfRefresh, engine); 
            }
        }

        /// <summary>
        /// Always performs one full engine refresh first, then maps each input entry. The result
        /// can be shorter than the input, because entries no longer found in the engine are
        /// dropped.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.Business.Connectors.Results.RefreshConnectionResult RefreshConnections(Connection[] connectionList, bool onlyFetchIfRefresh = false, ConnectionEngine engine = null)
        {
            if (engine == null)
                engine = EngineCurrencyManager.DataSourceEngine;

            bool hasRefreshed = RefreshConnections(engine);

            List<Connection> connections = new List<Connection>();

            foreach (Connection connection in connectionList)
            {
                // Special case for RD Gateway session group. There is no connection for this group, it's a container only.
                if (connection.ConnectionType == ConnectionType.RemoteDesktopGatewayProfileForSessionBroker 
                    && connection.GroupDetails.IsVirtual)
                {
                    connections.Add(connection);
                    continue;
                }

                Connection temp = connection;

                // The engine lookup is skipped only when onlyFetchIfRefresh is true and nothing
                // was refreshed; in that case the passed object itself is returned.
                if ((!onlyFetchIfRefresh) | hasRefreshed)
                {
                    temp = engine.FindConnection(connection.ID, connection.GroupMain);
                }

                if (temp != null)
                    connections.Add(temp);
            }

            return new RefreshConnectionResult(hasRefreshed, connections.ToArray());
        }

        /// <summary>
        /// Falls back to the current UI engine and sets each non-null entry's DataSourceID to the
        /// static DataSource's ID.
        /// </summary>
        public static void RefreshDatasourceID(ConnectionEngine engine = null)
        {
            if (engine == null)
                engine = EngineCurrencyManager.CurrentUIEngine;

            //The check is faster than the set and is false 99% of the time otherwise there is major stack talk with the engine.
            engine.InternalConnectionList.List.Where(c => c != null && c.DataSourceID != DataSource.ID).ForEach(c => c.DataSourceID = DataSource.ID);
        }
        /// <summary>
        /// Order matters: the engine goes offline if its data source is unavailable, then its
        /// settings are loaded, and only then are the settings policies applied.
        /// </summary>
        public static void RefreshDataSourceSettings(ConnectionEngine engine = null)
        {
            using DebugStopwatch sw = DebugStopwatchManager.Create("ConnectionManager.RefreshDataSourceSettings");

            if (engine == null)
                engine = DataSource.Engine;

            GoOfflineIfDataSourceIsNotAvailable(engine);

            LoadDataSourceSettingsFromDataSource(engine);

            DataSourceManager.ProcessDataSourceSettingsPolicies(engine, true);            
        } 

        /// <summary>
        /// Replaces only the last ordinal match. For example, value "a.b.c", match "." and
        /// replacement "-" give index 3, then "a.b" + "-" + "c" = "a.b-c". An empty value or match
        /// returns value unchanged, a null replacement removes the match, and no match returns
        /// value as it was.
        /// </summary>
        public static string ReplaceLast(this string value, string match, string replacement)
        {
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(match))
                return value;

            if (replacement == null)
                replacement = string.Empty;

            int index = value.LastIndexOf(match, StringComparison.Ordinal);
            if (index < 0)
                return value;

            return value.Substring(0, index) + replacement + value.Substring(index + match.Length, value.Length - index - match.Length);
        }
        public static bool RequiresDaldevelGateway(string typeID)
        {
            // Membership test of the type ID against the requiresGateway collection.
            return requiresGateway.Contains(typeID);
        }

        public static void ResetCache(ContextSubDataSource context = null)
        {
            // A new random ID is assigned on every call before the role cache and sync types are
            // reset.
            LoadedDataSourceID = Guid.NewGuid();

            if (context == null)
                context = DataSource.Context;

            context.Role.ResetCache();

            SyncTypeManager.Reset();
        }

        public static void ResetServerInfo()
        {
            DataSource.ResetServerInfoCache();
        }

        /// <summary>
        /// The engine is reset and refilled first, then the same array is passed to the static
        /// DataSource, not necessarily the given engine's data source.
        /// </summary>
        public static void RestoreConnections(Connection[] newConnections, ConnectionEngine engine = null)
        {
            if (engine == null)
                engine = EngineCurrencyManager.CurrentUIEngine;

            engine.Reset(true);

            DoSetConnections(engine, newConnections);

            DataSource.RestoreConnections(newConnections);
        }

        public static void SaveConnection(BaseConnectionDataSource dataSource, Connection connection, Connection original = null, bool refreshTreeWhenOffline = true, bool doSaveAttachment = true)
        {
            SaveConnection(dataSource.Engine, connection, original, refreshTreeWhenOffline, doSaveAttachment);
        }

        /// <summary>
        /// A null connection is ignored. Offline saves go to the offline edit store and return
        /// before the expiry check, the author stamps, attachments and resorting.
        /// </summary>
        public static void SaveConnection(ConnectionEngine engine, Connection connection, Connection original = null, bool refreshTreeWhenOffline = true, bool doSaveAttachment = true)
        {
            if (connection == null)
                return;

            connection.RepositoryID = engine.RepositoryID;
            connection.IsPrivate = engine.UserVaultMode;

            // The trimmed name is only kept when it is non-empty, so a whitespace-only name is
            // saved unchanged.
            string name = connection.Name.Trim();
            if (!string.IsNullOrEmpty(name)) connection.Name = name;

            if (OfflineManager.IsOffline)
            {
                SaveOfflineEdit(engine, connection, refreshTreeWhenOffline);
                return;
            }

            if (engine.DataSource.IsExpired)
            {
                UIManager.ShowExpiredSubscriptionMessage();
                return;
            }

            // An entry without CreatedBy gets creation stamps only if the engine does not already
            // know its ID. An entry that has CreatedBy gets update stamps. An existing entry with
            // an empty CreatedBy is stamped with neither.
            if (string.IsNullOrEmpty(connection.CreatedBy))
            {
                if (engine.FindConnection(connection.ID) == null)
                {
                    connection.CreatedBy = engine.Context.User.FormatConnectionLogUser(engine.Context.DataSourceSettings.ConnectionLogUserType);
                    connection.CreationDateTime = DateTime.UtcNow;
                }
            }
            else
            {
                connection.UpdatedBy = engine.Context.User.FormatConnectionLogUser(engine.Context.DataSourceSettings.ConnectionLogUserType);
                connection.UpdateDateTime = DateTime.UtcNow;
            }

            DoSaveConnection(engine, connection, original);

            // Do not save attachment when in SSO Manager.
            if (doSaveAttachment && ConnectionTypeManager.SupportAttachedDocument(connection))
                DoSaveConnectionPrivateAttachment(engine, connection, connection.EmbeddedDataInfo);

            // After storing, the info of open sessions for this entry is updated and the tree
            // order is recomputed.
            OpenedConnectionManager.UpdateConnectionInfo(connection);

            Managers.ConnectionManager.ReSortConnections();
        }

        /// <summary>
        /// Blank or whitespace lines are skipped, but kept lines are not trimmed. No lines give
        /// null and exactly one line is returned directly. With two or more the user is prompted,
        /// and a cancelled prompt gives null.
        /// </summary>
        public static string SelectSerial(string connectionName, string serials)
        {
            string[] lines = StringUtils.SplitLines(serials);

            List<string> values = new List<string>();

            foreach (string line in lines)
            {
                if (!string.IsNullOrEmpty(line.Trim()))
                    values.Add(line);
            }

            if (values.Count == 0)
                return null;

            if (values.Count == 1)
                return values[0];

            if (TryPromptSerial(out var license, connectionName, values))
            {
                return license;
            }

            return null;
        }

        /// <summary>
        /// Resets application choices from the global options, then adjusts display mode by the
        /// type argument. The LogMeIn credential-mode branch checks the entry's own ConnectionType,
        /// not the type argument.
        /// </summary>
        public static void SetDefaultOptions(Connection connection, ConnectionType type)
        {
            if (connection == null)
                return;

            connection.Ftp.Application = OptionManager.Options.DefaultFtpApplication;
            ((WebConnection)connection.LogMeIn).WebBrowserApplication = OptionManager.Options.DefaultLogMeInApplication;
            connection.VNC.VNCType = OptionManager.Options.DefaultVNCApplication;
            connection.OpenEmbedded = OptionManager.Options.DefaultOpenEmbedded;
            connection.UsesSerialPorts = false;
            // Network level authentication is on unless the default option is explicitly No, so an
            // unset default counts as on.
            connection.RDP.NetworkLevelAuthentication = OptionManager.Options.DefaultRDPNetworkLevelAuthentication != DefaultBoolean.No;
            connection.RDP.VideoPlaybackMode = default;
            connection.VNC.VNCEmbeddedType = default;

            if (type == ConnectionType.RemoteDesktop || type == ConnectionType.VNC || type == ConnectionType.Web || type == ConnectionType.Wms)
                connection.DisplayMode = ConnectionDisplayMode.External;

            if (type == ConnectionType.RemoteApp)
            {
                connection.SubMode = 0;
                connection.DisplayMode = ConnectionDisplayMode.External;
            }


            connection.DesktopComposition = false;

            if (type == ConnectionType.ChromiumEdgeVPN)
                connection.Tools.IntelAMTIsSupported = true;

            if (connection.ConnectionType == ConnectionType.LogMeIn)
            {
                switch (connection.Credentials.CredentialType)
                {
                    case CredentialResolverConnectionType.LastPass:
                        connection.Credentials.LastPassMode = LastPassModeType.RestAPI;
                        break;
                    case CredentialResolverConnectionType.OnePassword:
                        connection.Credentials.OnePasswordMode = OnePasswordModeType.OPConnect;
                        break;
                }
            }
        }

        /// <summary>
        /// Orders nulls first, then entries with a main group before entries without one, then
        /// higher SortPriority first, then by formatted name, falling back to TemplateName.
        /// Priorities 5 and 2 compare as 2.CompareTo(5) = -1, so the priority 5 entry comes first.
        /// </summary>
        public static int SortConnection(Connection x, Connection y)
        {
            if (ReferenceEquals(x, y))
                return 0;

            if (ReferenceEquals(x, null))
                return -1;

            if (ReferenceEquals(y, null))
                return 1;

            string group1 = x.GroupMain;
            string group2 = y.GroupMain;

            // The same ID in the same main group counts as equal, even when the objects are
            // different.
            if (x.ID == y.ID && group1 == group2)
                return 0;

            if (!string.IsNullOrEmpty(group1) && string.IsNullOrEmpty(group2))
                return -1;

            if (!string.IsNullOrEmpty(group2) && string.IsNullOrEmpty(group1))
                return 1;

            if (x.SortPriority != y.SortPriority)
                return y.SortPriority.CompareTo(x.SortPriority);
                
            string name1 = x.GetNameFormatted();
            if (string.IsNullOrEmpty(name1))
                name1 = x.TemplateName;
            
            string name2 = y.GetNameFormatted();
            if (string.IsNullOrEmpty(name2))
                name2 = y.TemplateName;

            // The default sort is a case-insensitive culture comparison with no tie-break. The
            // alphanumeric path below breaks name ties by ConnectionType.
            if (OptionManager.Options.UseDefaultSort)
                return string.Compare(name1.NullToEmpty(), name2.NullToEmpty(), LocalizationManager.TreeViewCultureInfo, System.Globalization.CompareOptions.IgnoreCase);

            int num = AlphaNumericComparator.Compare(name1.NullToEmpty(), name2.NullToEmpty(), LocalizationManager.TreeViewCultureInfo);

            if(num == 0)
                return x.ConnectionType.CompareTo(y.ConnectionType);
            
            return num;
        }

        /// <summary>
        /// Nulls sort first; otherwise entries are compared by their ToString text using the
        /// current culture.
        /// </summary>
        public static int SortConnectionToString(Connection x, Connection y)
        {
            if (x == y) return 0;
            if (x == null) return -1;
            if (y == null) return 1;

            return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
        }
        #endregion
    }
}
