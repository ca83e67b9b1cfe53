using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Exceptions;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        /// <summary>
        /// Returns a prepared copy, or modifies the passed entry itself when copy is false. Returns
        /// null for a null input or when the alternate host cannot be prepared. Throws
        /// UserCancelConnectionException when the OTP prompt is cancelled or reset.
        /// </summary>
        /// <summary>
        /// A prepared copy of the entry with its credentials resolved silently, without the alternate
        /// host and VPN steps (what a caller needs to read the entry's credentials or key).
        /// </summary>
        public static Connection Prepare(Connection connection) => Prepare(connection, true, false, false);

        public static Connection Prepare(Connection connection, bool applyCredentials, bool applyAlternate, bool applyVPN, bool copy = true,  bool applyOverrideCredentials = true,  bool isOverrideCredentials = false, CredentialResolveMode credentialResolveMode = CredentialResolveMode.Silent  , CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null, CredentialsResult credentialsResult = null, bool isClosing = false)
        {

            if (connection == null)
            {
                return null;
            }

            // Copy the connection to prevent any modification to the original
            if (copy)
            {
                connection = (connection.Copy());
            }

            // Cleanup.
            // If credential entry but not override credentials, remove credential connection.
            if (connection.ConnectionType == ConnectionType.Credential && !isOverrideCredentials)
            {
                connection.CredentialConnectionID = String.Empty;
            }

            // Apply Inherited VPN
            if (applyVPN)
            {
                // Either inherit flag on its own is enough to pull in the inherited VPN settings.
                if (connection.VPN.Mode == VPNMode.InheritFromParent ||
                    connection.VPN.Application == VPNApplication.InheritFromDataSource)
                {
                    VPNManager.ApplyInheritedVPN(connection);
                }
            }

            PrepareDefaultOptions(connection);

            // Apply the override settings
            ConnectionOverrideManager.ApplyOverride(connection, OverrideMode.All, applyOverrideCredentials , null);

            // This must be the last modification applied to the connection, as the other modification are done
            // on the underlying host which in the case of a VPN connection is no the public one specified in the main tab.
            // The host type Ansible and JSON are always impacted but other need to be validated to be done at particular moment.
            HostTypeManager.PrepareHost(connection, null);

            // Backup connection to restore the variable 
            Business.Connection connectionBackup = connection.Clone(true, false);

            // Apply credentials
            if (applyCredentials)
            {
                // Remember that we have to prepare Credential Repository even is using Disable
                CredentialTypeManager.PrepareCredentials(connection, connection.CredentialConnectionID, CredentialRepositoryDestination.CredentialEntry,  null , credentialResolveMode, resolveParameters, openConnectionParameters, credentialsResult);

                // Some connection types does not support vpn credentials as they are just a vpn, or they manage some
                // vpn that we do not manage directly (like anyconnect)
                if (connection.VPN.Application != VPNApplication.Anyware &&
                    connection.VPN.Application != VPNApplication.TeamViewerMeetingAndSupport &&
                    connection.VPN.Application != VPNApplication.None)
                {
                    // VPN credentials are resolved only for VPN applications other than the three
                    // excluded ones. They always resolve silently, whatever credentialResolveMode
                    // is.
                    CredentialTypeManager.PrepareCredentials(connection, connection.VPN.VPNCredentialConnectionID, CredentialRepositoryDestination.VPN, connection.VPN.PrivateVaultSearchString, CredentialResolveMode.Silent, resolveParameters);
                }

                CredentialTypeManager.PrepareCredentials(connection, connection.RDP.GatewayCredentialConnectionID, CredentialRepositoryDestination.RDPGateway,   connection.RDP.GatewayPrivateVaultSearchString, CredentialResolveMode.Silent, resolveParameters);
                CredentialTypeManager.PrepareCredentials(connection, connection.DataEntry.CredentialConnectionID, CredentialRepositoryDestination.DataEntryAuthentication, connection.DataEntry.PrivateVaultSearchString, CredentialResolveMode.Silent, resolveParameters);
                CredentialTypeManager.PrepareCredentials(connection, connection.DataEntry.SendKeyCredentialConnectionID, CredentialRepositoryDestination.DataEntryCustomData, null, CredentialResolveMode.Silent, resolveParameters);
                CredentialTypeManager.PrepareCredentials(connection, connection.Putty.ProxyCredentialConnectionID, CredentialRepositoryDestination.ProxySSH, null, CredentialResolveMode.Silent, resolveParameters);
                // PAM provider credentials are prepared after all the repository credentials
                // above.
                PamProviderTypeManager.PrepareCredentials(connection, CredentialRepositoryDestination.CredentialEntry, string.Empty, CredentialResolveMode.Silent, resolveParameters);
            }

            // Apply Alternate Host
            // An override might contain an alternate host
            if (!string.IsNullOrEmpty(connection.CustomPort) && !connection.IsTemplate)
            {
                // Variables are replaced before parsing, so the custom port may hold a variable. A
                // value that does not parse as an int leaves HostPort unchanged, and templates are
                // skipped.
                if (int.TryParse(VariableManager.ReplaceVariables(connection.CustomPort, connection, replaceConnectionVariables:true), out int val))
                {
                    connection.HostPort = val;
                }
            }

            if (applyAlternate)
            {
                if (!PrepareAlternateHost(connection))
                {
                    // A failed alternate host gives null, the same result as a null input, so the
                    // return value alone does not tell the two apart.
                    return null;
                }
            }

            PreparePrivateKey(connection);

            PrepareDomainOverride(connection);

            PrepareUserNameFormat(connection);

            if (!isClosing)
            {
                // connectionBackup was cloned before any credentials were applied, so CombineOTP
                // receives the entry as it stood before credential resolution alongside the
                // prepared one. It is skipped when closing.
                CombineOTP(connection, connectionBackup);
            }

            // Try to resolve the OTP Code now (but fail silently) so it is always
            // available when connecting (since it can expire when shown into the status bar label)
            var otpInfo = OtpHelper.GetOTPInfo(connection, resolveConfirmOTPResult: out var otpCodeResolveResult);
            if (otpInfo is not null)
            {
                connection.OTP.ResolvedOTPInfo = new OTPInfo
                {
                    Key = otpInfo.Key,
                    TimeStep = otpInfo.TimeStep,
                    HashAlgorithm = otpInfo.HashAlgorithm,
                    CodeSize = otpInfo.CodeSize,
                    QRCodeAccountName = otpInfo.QRCodeAccountName,
                    QRCodeApplicationName = otpInfo.QRCodeApplicationName,
                };
            }

            // This is checked even when no OTP info was returned. A cancel or reset of the OTP
            // prompt aborts the whole open with an exception instead of returning null.
            if (otpCodeResolveResult is OTPResultStatus.Cancel or OTPResultStatus.Reset)
            {
                throw new UserCancelConnectionException();
            }

            // Credential Variable
            connection = VariableManager.ResolveLinkedCredentialVariables(connection, credentialsResult);

            // Variables are applied after every other step, so values set by credentials,
            // overrides and the alternate host get their variables replaced too. The returned
            // instance is used from here on.
            connection = VariableManager.ApplyVariables(false, false, connection);

            // Reached only when no step returned null or threw.
            connection.IsPrepared = true;

            return connection;
        }

	    /// <summary>
	    /// Checks entry type support, then data-source support, then token generation, then the
	    /// token's gateway URL. Every failure shows an error and returns false. On success the
	    /// entry is rerouted through the gateway according to its type.
	    /// </summary>
	    public static bool PrepareDaldevelGatewayVPN(Connection connection, BaseConnectionDataSource dataSource, PamOpenParameters pamOpenParameters)
	    {
		    if (!connection.ConnectionType.IsSupportedByDaldevelGateway())
		    {
			    UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectWithDaldevelGatewayX, MsgResources.ThisEntryTypeIsNotSupported));
			    return false;
		    }

		    if (!dataSource.DaldevelGateway.IsSupported)
		    {
			    UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectWithDaldevelGatewayX, MsgResources.ThisDatasourceDoesNotSupportDaldevelGatewayOrDaldevelGatewayIsNotEnabled));
			    return false;
		    }

		    DaldevelGatewayToken gatewayToken;
		    try
		    {
			    // The host is sent as an association token only in AssociationToken mode;
			    // otherwise null is passed.
			    var associationToken = connection.AlternateHostMode == AlternateHostMode.AssociationToken ? connection.HostWithPort : null;
			    string errorMessage;

				// The pattern is true when pamOpenParameters is null or has no GatewayID. Only an
				// open that carries a gateway ID requests a delegation token with that gateway and
				// protocol.
				if (pamOpenParameters is not { GatewayID: not null })
				{
					(gatewayToken, errorMessage) = dataSource.DaldevelGateway.GenerateToken(connection, associationToken);
				}
				else
				{
					(gatewayToken, errorMessage) = dataSource.DaldevelGateway.GenerateToken(connection, pamOpenParameters.GatewayID.Value, associationToken, pamOpenParameters.ApplicationProtocol.Convert());
				}
				
			    if (gatewayToken is null)
			    {
				    UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectWithDaldevelGatewayX, errorMessage));
				    return false;
			    }
		    }
		    catch (Exception ex)
		    {
			    // Exceptions from token generation are logged and shown like any other failure, so
			    // the method returns false instead of throwing.
			    LogManager.LogSilentErrorWithoutErrorHandling(ex);
			    UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectWithDaldevelGatewayX, ex.Message));
			    return false;
		    }

		    if (gatewayToken.GatewayUrl is null)
		    {
			    UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectWithDaldevelGatewayX, MsgResources.TheTokensGatewayURLIsInvalid));
			    return false;
		    }

		    connection.DaldevelGatewaySessionMetadata = gatewayToken;

		    if (connection.ConnectionType == ConnectionType.WebConnection)
		    {
			    // Default is resolved to the system default browser before the Chrome check.
			    var webBrowserApplication = connection.WebBrowserApplication == WebBrowserApplication.Default
				    ? WebBrowserManager.GetDefaultWebBrowserApplication()
				    : connection.WebBrowserApplication;

			    // Only Chrome-based browsers pass, because the proxy set below is a Chrome SOCKS5
			    // proxy type.
			    if (webBrowserApplication != WebBrowserApplication.GoogleChrome && webBrowserApplication != WebBrowserApplication.EmbeddedChrome)
			    {
				    UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectWithDaldevelGatewayX, MsgResources.WebsiteViaGatewayNeedsChrome));
				    return false;
			    }

			    // Port 0 lets the OS pick a free local port. The address actually bound is read
			    // back from Listeners[0] below.
			    var jetsocat = new JetsocatRunner(gatewayToken.GatewayUrl)
				    .WithListener(new JetsocatListener(JetsocatListenerMode.Socks5, "127.0.0.1:0"))
				    .WithToken(gatewayToken)
				    .RunJmuxProxy();

			    connection.Web.ChromeProxyType = ChromeProxyType.SOCKS5;
			    connection.Web.ProxyUrl = jetsocat.Listeners[0].BindAddrHost;
			    connection.Web.ProxyPort = jetsocat.Listeners[0].BindAddrPort;
			    connection.Jetsocat = jetsocat;
		    }
		    else if (connection.ConnectionType == ConnectionType.PowerShell && connection.PowerShell.RemoteConsoleConnectionMode != PowerShellRemoteConsoleConnectionMode.OpenSSHClient)
		    {
			    var jetsocat = new JetsocatRunner(gatewayToken.GatewayUrl)
				    .WithListener(new JetsocatListener(JetsocatListenerMode.Ssh, "127.0.0.1:0"))
				    .WithToken(gatewayToken)
				    .RunJmuxProxy();

			    connection.Jetsocat = jetsocat;
		    }
		    else if (connection.ConnectionType == ConnectionType.ExternalConnection)
		    {
			    var jetsocat = new JetsocatRunner(gatewayToken.GatewayUrl)
				    .WithListener(new JetsocatListener(JetsocatListenerMode.Rpc, "127.0.0.1:0"))
				    .WithToken(gatewayToken)
				    .RunJmuxProxy();

			    connection.Jetsocat = jetsocat;

			    // save host and port from the jet connection to the specific place for RPC
			    connection.DaldevelGateway.Host = connection.Host;
			    // The real host and port are copied to DaldevelGateway before SetHost replaces
			    // them with the local listener address.
			    connection.DaldevelGateway.Port = connection.HostPort.ToString();
			    connection.SetHost(jetsocat.Listeners[0].BindAddrHost);
			    connection.HostPort = jetsocat.Listeners[0].BindAddrPort;
		    }
		    else if (connection.ConnectionType == ConnectionType.GatewayTunnel)
		    {
			    // Listeners come from the entry's tunnel definition rather than a single loopback
			    // listener. The window is hidden when the entry opens embedded.
			    var jetsocat = new JetsocatRunner(gatewayToken.GatewayUrl)
				    .WithListeners(connection.DaldevelGatewayTunnel.Listeners)
				    .WithToken(gatewayToken)
				    .HideWindow(connection.OpenEmbedded)
				    .RunJmuxProxy();

			    connection.Jetsocat = jetsocat;
		    }
		    else
		    {
			    // The real host and port are saved before the entry is pointed at the gateway. The
			    // token then travels in the type's preconnection blob set below.
			    connection.DaldevelGateway.Host = connection.Host;
			    connection.DaldevelGateway.Port = connection.HostPort.ToString();

			    connection.UserSpecifiedServerName = connection.Host;
			    connection.SetHost(gatewayToken.GatewayHost);
			    connection.HostPort = gatewayToken.GatewayPort;

			    switch (connection.ConnectionType)
			    {
				    case ConnectionType.RDPConfigured:
					    connection.RDP.PreconnectionBlob = gatewayToken.Token;
					    // This uses the original host saved above, not the gateway host that is
					    // now in connection.Host.
					    connection.RDP.UserSpecifiedServerName = connection.DaldevelGateway.Host;
					    // The KDC proxy is overridden only when the token carries a URL.
					    if (!string.IsNullOrEmpty(gatewayToken.KdcProxyUrl))
					    {
						    connection.RDP.KDCProxyName = gatewayToken.KdcProxyUrl;
						    connection.RDP.KDCDetectionMethod = RDPKDCDetectionMethod.Custom;
					    }

					    break;
				    case ConnectionType.TelnetConnection:
				    case ConnectionType.SSHShellConnection:
				    case ConnectionType.Serial:
				    case ConnectionType.VSphereShell:
				    case ConnectionType.MOSHShellConnection:
					    connection.Terminal.PreConnectionBlob = gatewayToken.Token;
					    break;
				    case ConnectionType.PowerShell:
					    connection.PowerShell.PreConnectionBlob = gatewayToken.Token;
					    break;
				    case ConnectionType.FTP:
					    connection.Ftp.PreConnectionBlob = gatewayToken.Token;
					    break;
				    case ConnectionType.SCP:
					    connection.Scp.PreConnectionBlob = gatewayToken.Token;
					    break;
				    case ConnectionType.VNC:
				    case ConnectionType.VNCMACOS:
					    connection.VNC.PreConnectionBlob = gatewayToken.Token;
					    break;
				    // Other types still point at the gateway host and port but carry no token;
				    // only a debug line records this.
				    default:
					    LogManager.LogDebug($"Could not set a preconnection blob on {connection.ConnectionType}");
					    break;
			    }
		    }
		    
		    return true;
	    }

	    /// <summary>
        /// Check for outdated connections from the DSManager.
        /// The bool value returned is used to determine if it's a template refresh, we refresh only if changes occured.
        /// </summary>
        /// <returns>True if any changes has been made and we need to refresh templates</returns>
        internal static bool LoadConnections(BaseConnectionDataSource dataSource, ref ConnectionEngine engine)
        {
            // Loads, and if migrating a root connection changed data, loads again. The returned
            // flag is that of the last load.
            bool hasChanged = LoadConnections(ref engine);
            try
            {
                if (engine.HasRootConnection)
                {
                    if (MigrationConnectionManager.MigrateDataSource(engine))
                    {
                        hasChanged = LoadConnections(ref engine);
                    }
                }
            }
            catch (RootException)
            {
                // Skip the cache load and retry.
                engine.ConnectionCacheID = null;
                hasChanged = LoadConnections(ref engine);
                // With the cache ID cleared, the migration check is repeated on freshly loaded
                // data.
                if (engine.HasRootConnection)
                {
                    if (MigrationConnectionManager.MigrateDataSource(engine))
                    {
                        hasChanged = LoadConnections(ref engine);
                    }
                }
            }

            return hasChanged;
        }

        /// <summary>
        /// Loads the engine from its data source, reading the entries again only when the data source's
        /// cache ID differs from the one of the last load (a cleared engine ID is a fresh GUID, so it always
        /// reads them, as does a data source without cache ID). The data source is initialized first (a new
        /// database gets its schema), since the cache ID is read from it.
        /// Returns whether the entries were read; false when the data source can't be initialized.
        /// </summary>
        internal static bool LoadConnections(ref ConnectionEngine engine)
        {
            if (engine?.DataSource == null || !engine.DataSource.Initialize())
                return false;

            var cacheID = engine.GetConnectionCacheID();
            var hasChanged = string.IsNullOrEmpty(cacheID) || cacheID != engine.ConnectionCacheID;

            var loadingEngine = engine;
            loadingEngine.Loading = true;
            try
            {
                LoadConnectionsFromDataSource(ref engine, hasChanged);
            }
            finally
            {
                loadingEngine.Loading = false;
            }

            if (hasChanged && engine != null)
                engine.ConnectionCacheID = cacheID;

            return hasChanged;
        }

        /// <summary>
        /// Check for outdated connections from the DSManager.
        /// The bool value returned is used to determine if it's a template refresh, we refresh only if changes occured.
        /// </summary>
        /// <returns>True if any changes has been made and we need to refresh templates</returns>
        public static bool RefreshConnections(ConnectionEngine engine = null)
        {
            // Returns true without loading when staying disconnected. In the logged-off state it
            // also returns true, after resetting the engine.
            if (DataSourceManager.StayDisconnected)
            {
                return true;
            }

            using (DebugStopwatchManager.Create("RefreshConnections"))
            {
                if (engine == null)
                {
                    engine = EngineCurrencyManager.DataSourceEngine;
                }

                BaseConnectionDataSource dataSource = engine.DataSource;

                if (IsInLogOffState)
                {
                    engine.Reset();
                    return true;
                }

                bool hasChanged = LoadConnections(dataSource, ref engine);
                RefreshDatasourceID(engine);

                // Nothing counts as changed until IsReady. A changed data source also counts as a
                // changed vault, so doSendEvents always equals isDifferentVault.
                bool isDifferentDataSource = IsReady && dataSource != null && dataSource.ID != currentDataSourceID;
                bool isDifferentVault = isDifferentDataSource || IsReady && engine.RepositoryID != currentVaultID;
                bool doSendEvents = isDifferentDataSource | isDifferentVault;

                if (doSendEvents && dataSource != null)
                {
                    // The item count is taken after the load above.
                    AnalyticsManager.AddDataSourceEvent(dataSource.GetEventInfo(engine.Stats.ItemCount));
                }

                if (isDifferentDataSource)
                {
                    // When we change a datasource, old ID data is no longer valid.
                    // We can't really know when we lost the DataSource before we create a new one to compare the ID
                    currentDataSourceID = dataSource.ID;

                    if (dataSource.CachingMode == CachingMode.InMemory)
                    {
                        AnalyticsManager.AddFeatureEvent(FeatureType.OfflineInMemory);
                    }

                    // Trigger the migration only if there was previous data at first connection. Than when going online, there isn't previous data and its clean.
                    if (dataSource is DaldevelOnlineDriveConnectionDataSource && OptionManager.OptionExtension.DisabledDODMigrationPromptsList.All(x => x.ToGuid() != dataSource.ID))
                    {
                        // The prompt runs only for an online-drive data source whose ID is not in
                        // the disabled-prompt list.
                        DODMigrationManager.MigrateToHubPersonal(dataSource, true);
                    }
                }

                if (isDifferentVault)
                {
                    currentVaultID = engine.RepositoryID;
                }

                if (doSendEvents)
                {
                    AnalyticsManager.SendEvents();
                }

                // Also true while offline changes are syncing.
                return hasChanged || OfflineManager.IsSyncingChanges;
            }
        }

        public static RefreshConnectionResult RefreshConnections(Connection connection, bool onlyFetchIfRefresh = false, ConnectionEngine engine = null)
        {
            if (engine == null)
            {
                engine = EngineCurrencyManager.DataSourceEngine;
            }

            if (connection == null)
            {
                return new RefreshConnectionResult(RefreshConnections(engine));
            }
            
            if (connection.ParentLegacy != null)
            {
                // The parent is refreshed, then the child is looked up again by ID and folder in
                // the refreshed engine.
                return new RefreshConnectionResult(RefreshConnections([connection.ParentLegacy], onlyFetchIfRefresh, engine).HasRefreshed, engine.FindConnection(connection.ID, connection.GroupMain));
            }
            else
            {
                return RefreshConnections([connection], onlyFetchIfRefresh, engine);
            }
        }

        public static RefreshConnectionResult RefreshConnections(Connection[] connectionList, bool onlyFetchIfRefresh = false, ConnectionEngine engine = null)
        {
            if (engine == null)
            {
                engine = EngineCurrencyManager.DataSourceEngine;
            }

            bool hasRefreshed = RefreshConnections(engine);
            List<Connection> exhaustiveList = [];
            foreach (Connection connectionToRefresh in connectionList)
            {
                // Virtual folders are kept as passed and never looked up.
                if (connectionToRefresh.ConnectionType == ConnectionType.Virtual && connectionToRefresh.GroupDetails.IsVirtual)
                {
                    exhaustiveList.Add(connectionToRefresh);
                }
                else
                {
                    Connection connection = connectionToRefresh;
	                // Non-short-circuit OR. The entry is re-fetched unless onlyFetchIfRefresh is
	                // set and nothing refreshed; in that case the passed instance is kept.
	                if (!onlyFetchIfRefresh | hasRefreshed)
	                {
		                connection = engine.FindConnection(connectionToRefresh.ID, connectionToRefresh.GroupMain);
	                }
	  
	                // Entries no longer found are dropped, so the result can be shorter than the
	                // input.
	                if (connection != null)
	                {
		                exhaustiveList.Add(connection);
	                }
                }
            }

            return new RefreshConnectionResult(hasRefreshed, exhaustiveList.ToArray());
        }

        public static void RefreshDatasourceID(ConnectionEngine engine = null)
        {
            if (engine == null)
            {
                // Defaults to the current UI engine, unlike RefreshConnections, which defaults to
                // the data-source engine.
                engine = EngineCurrencyManager.CurrentUIEngine;
            }

            // Null entries are skipped. Every other entry is stamped with the current DataSource's
            // ID.
            engine.InternalConnectionList.List.Where(c => c != null && c.DataSourceID != DataSource.ID).ForEach(c =>
            {
                c.DataSourceID = DataSource.ID;
            });
        }
        public static void RefreshDataSourceSettings(ConnectionEngine engine = null)
        {
            using (DebugStopwatchManager.Create("ConnectionManager.RefreshDataSourceSettings"))
            {
                if (engine == null)
                {
                    engine = (engine ?? DataSource.Engine);
                }

                // The offline check runs before settings are loaded, and policies are applied last
                // from those settings.
                GoOfflineIfDataSourceIsNotAvailable(engine);
                LoadDataSourceSettingsFromDataSource(engine);
                DataSourceManager.ProcessDataSourceSettingsPolicies(engine);
            }
        }

        /// <summary>
        /// Replaces only the last ordinal match. Example: ReplaceLast("abcabc", "bc", "X") finds
        /// index 4 and returns "abca" + "X" + "" = "abcaX". A null or empty value or match returns
        /// value unchanged; a null replacement removes the match.
        /// </summary>
        public static String ReplaceLast(this String value, String match, String replacement)
        {
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(match))
            {
                return value;
            }

            replacement = replacement ?? string.Empty;

            int index = value.LastIndexOf(match, StringComparison.Ordinal);
            if (index < 0)
            {
                return value;
            }
            return value.Substring(0, index) + replacement + value.Substring(index + match.Length, value.Length - index - match.Length);
        }

	    public static bool RequiresDaldevelGateway(string typeID)
	    {
		    return requiresGateway.Contains(typeID);
	    }

	    public static void ResetCache(ContextSubDataSource context = null)
        {
            // A new Guid never equals the previous value.
            LoadedDataSourceID = Guid.NewGuid();
            context ??= DataSource.Context;

            context.Role.ResetCache();
            SyncTypeManager.Reset();
        }

        public static void ResetServerInfo()
        {
            DataSource.ResetServerInfoCache();
        }

        public static void RestoreConnections(Connection[] newConnections, ConnectionEngine engine = null)
        {
            if (engine == null)
            {
                engine = EngineCurrencyManager.CurrentUIEngine;
            }

            // The engine is emptied before the new entries are set.
            engine.Reset();
            DoSetConnections(engine, newConnections);

            DataSource.RestoreConnections(newConnections);
        }

        /// <summary>
        /// Writes the host user name in the entry's chosen form, DOMAIN\user, user@domain or the user
        /// alone, and then clears the domain. The default format, an empty user name or domain, and a
        /// user name that already holds a domain change nothing.
        /// </summary>
        private static void PrepareUserNameFormat(Connection connection)
        {
            var format = connection.UserNameFormat;
            if (format is not (ConnectionUserNameFormat.DomainBackslashUser or ConnectionUserNameFormat.UserAtDomain or ConnectionUserNameFormat.User))
                return;

            var userName = ConnectionTypeManager.GetHostUserName(connection, false);
            var domain = ConnectionTypeManager.GetHostDomain(connection, false);
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(domain) || userName.Contains('\\') || userName.Contains('@'))
                return;

            ConnectionTypeManager.SetHostUserName(connection, format switch
            {
                ConnectionUserNameFormat.DomainBackslashUser => domain + "\\" + userName,
                ConnectionUserNameFormat.UserAtDomain => userName + "@" + domain,
                _ => userName
            });
            ConnectionTypeManager.SetHostDomain(connection, string.Empty);
        }

        /// <summary>
        /// Puts the private key the entry points to into the entry itself, so the prepared copy carries it.
        /// </summary>
        private static void PreparePrivateKey(Connection connection)
        {
            PrivateKeyManager.ApplyPrivateKey(connection);
        }

        /// <summary>
        /// Saves an edit made offline, when offline editing is allowed (otherwise nothing changes): the
        /// change is stamped, marked as an offline edit (an entry added offline stays an add) and written
        /// to the offline copy, the engine keeps the edited entry, and the tree is refreshed when asked.
        /// </summary>
        private static void SaveOfflineEdit(ConnectionEngine engine, Connection connection, bool refreshTree)
        {
            if (engine.AllowOfflineEdit is not true)
                return;

            connection.UpdatedBy = engine.Context.User.FormatConnectionLogUser(engine.Context.DataSourceSettings.ConnectionLogUserType);
            connection.UpdateDateTime = DateTime.UtcNow;
            if (connection.OfflineAction != OfflineAction.Add)
                connection.OfflineAction = OfflineAction.Edit;

            OfflineManager.SynchronizeToOffline(engine, connection);
            engine.InternalConnectionList.RemoveByID(connection);
            engine.InternalConnectionList.Add(connection);

            if (refreshTree)
                UIManager.FrmMain.RefreshView(false);
        }

        /// <remarks>
        /// validateModify saves only what the user may edit. pushSnapshot changes nothing: this version keeps
        /// no entry snapshots beside the saved entry and its offline copy.
        /// </remarks>
        public static void SaveConnection(BaseConnectionDataSource dataSource, Connection connection, Connection original = null, bool refreshTreeWhenOffline = true, bool doSaveAttachment = true, bool validateModify = false, bool pushSnapshot = false)
        {
            SaveConnection(dataSource.Engine, connection, original, refreshTreeWhenOffline, doSaveAttachment, validateModify);
        }

        public static void SaveConnection(ConnectionEngine engine, Connection connection, Connection original = null, bool refreshTreeWhenOffline = true, bool doSaveAttachment = true, bool validateModify = false)
        {
            if (connection == null || validateModify && !engine.Security.EnableEdit(connection))
            {
                return;
            }

            // Make sure we're saving to the right Repository
            connection.RepositoryID = engine.RepositoryID;

            // Modify RepositoryMode if saving into a Multiversion engine
            connection.IsPrivate = engine.UserVaultMode;
            // Normalized name
            string connectionName = connection.Name.Trim();
            // A name that trims to empty is left as it was.
            if (!string.IsNullOrEmpty(connectionName))
            {
                connection.Name = connectionName;
            }

            // Check offline edit.
            if (OfflineManager.IsOffline)
            {
                // Offline saves skip the audit stamps and the attachment save below.
                SaveOfflineEdit(engine, connection, refreshTreeWhenOffline);
            }
            else if (engine.DataSource.IsExpired)
            {
                // With an expired subscription only the message is shown; nothing is saved.
                UIManager.ShowExpiredSubscriptionMessage();
            }
            else
            {
                if (String.IsNullOrEmpty(connection.CreatedBy))
                {
                    // Creation stamps are set only for an entry not yet in the engine. An existing
                    // entry without CreatedBy gets neither creation nor update stamps.
                    if (engine.FindConnection(connection.ID, null) == null)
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

                DoSaveConnection(engine, connection, originalConnection: original);

                if (doSaveAttachment && ConnectionTypeManager.SupportAttachedDocument(connection))
                {
                    DoSaveConnectionPrivateAttachment(engine, connection, connection.EmbeddedDataInfo);
                }

                OpenedConnectionManager.UpdateConnectionInfo(connection);
                // The list is re-sorted after every online save.
                ReSortConnections();
            }
        }

        public static string SelectSerial(string connectionName, string serials)
        {
            string[] serialsArray = StringUtils.SplitLines(serials);

            List<string> serialList = new List<string>();
            foreach (string serial in serialsArray)
            {
                // Blank lines are skipped, but the kept lines are added untrimmed.
                if (!string.IsNullOrEmpty(serial.Trim()))
                    serialList.Add(serial);
            }

            if (serialList.Count == 0)
                return null;

            // A single serial is returned without prompting. Several serials prompt the user, and
            // null is returned on cancel.
            if (serialList.Count == 1)
                return serialList[0];

            if (TryPromptSerial(out string selectedSerial, connectionName, serialList))
                return selectedSerial;
            
            return null;
        }

        public static void SetDefaultOptions(Connection connection, ConnectionType type)
        {
            if (connection == null)
            {
                return;
            }

            connection.Ftp.Application = OptionManager.Options.DefaultFtpApplication;
            ((WebConnection)connection.LogMeIn).WebBrowserApplication = OptionManager.Options.DefaultLogMeInApplication;
            connection.VNC.VNCType = OptionManager.Options.DefaultVNCApplication;
            connection.OpenEmbedded = OptionManager.Options.DefaultOpenEmbedded;
            connection.UsesSerialPorts = false;

            // Anything other than an explicit False, including a default value, enables NLA.
            connection.RDP.NetworkLevelAuthentication = OptionManager.Options.DefaultRDPNetworkLevelAuthentication == DefaultBoolean.False ? false : true;
            connection.RDP.VideoPlaybackMode = RDPVideoPlaybackMode.Disable;

            connection.VNC.VNCEmbeddedType = VNCEmbeddedType.Embedded;
            if (type == ConnectionType.RDPConfigured || type == ConnectionType.VNC ||
                type == ConnectionType.WebConnection || type == ConnectionType.MSHyperVVMConnection)
            {
                connection.DisplayMode = ConnectionDisplayMode.Popup;
            }

            if (type == ConnectionType.Putty)
            {
                // Putty always opens as a popup, with SubMode reset to 0.
                connection.SubMode = 0;
                connection.DisplayMode = ConnectionDisplayMode.Popup;
            }

            connection.DesktopComposition = false;

            if (type == ConnectionType.IntelAMT)
            {
                connection.Tools.IntelAMTIsSupported = true;
            }
            
            // This tests the entry's current type, not the type argument.
            if (connection.ConnectionType == ConnectionType.Credential)
            {
                switch (connection.Credentials.CredentialType)
                {
                    case CredentialResolverConnectionType.LastPass:
                        connection.Credentials.LastPassMode = LastPassModeType.HidePassword;
                        break;
                    case CredentialResolverConnectionType.OnePassword:
                        connection.Credentials.OnePasswordMode = OnePasswordModeType.HidePassword;
                    break;
                }
            }
        }

        /// <summary>
        /// Order is: nulls first, entries with a folder before those without, higher SortPriority
        /// first, then name, using TemplateName when the formatted name is empty. The same ID in
        /// the same folder compares equal.
        /// </summary>
        public static int SortConnection(Connection x, Connection y)
        {
            if (x == y)
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            string xFolder = x.GroupMain;
            string yFolder = y.GroupMain;

            if (x.ID == y.ID && xFolder == yFolder)
            {
                return 0;
            }

            //Make sure folder type exist even if they'er empty or null.
            if (!string.IsNullOrEmpty(xFolder) && string.IsNullOrEmpty(yFolder))
            {
                return -1;
            }

            if (!string.IsNullOrEmpty(yFolder) && string.IsNullOrEmpty(xFolder))
            {
                return 1;
            }

            if (x.SortPriority != y.SortPriority)
            {
                // The arguments are reversed so priority sorts descending.
                return y.SortPriority.CompareTo(x.SortPriority);
            }

            var xName = x.GetNameFormatted();
            if (string.IsNullOrEmpty(xName))
            {
                xName = x.TemplateName;
            }

            var yName = y.GetNameFormatted();
            if (string.IsNullOrEmpty(yName))
            {
                yName = y.TemplateName;
            }

            if (OptionManager.Options.UseDefaultSort)
            {
                // There is no tie-break here, so two entries with equal names compare equal.
                return string.Compare(StringUtils.NullToEmpty(xName), StringUtils.NullToEmpty(yName),
                    LocalizationManager.TreeViewCultureInfo, CompareOptions.IgnoreCase);
            }
            else
            {
                int value = AlphaNumericComparator.Compare(StringUtils.NullToEmpty(xName), StringUtils.NullToEmpty(yName),
                    LocalizationManager.TreeViewCultureInfo);
                if (value == 0)
                {
                    // Ties under the alphanumeric comparison fall back to the numeric
                    // ConnectionType value.
                    return ((int)x.ConnectionType).CompareTo((int)y.ConnectionType);
                }

                return value;
            }
        }

        public static int SortConnectionToString(Connection x, Connection y)
        {
            if (x == y)
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            // Nulls sort first, then ToString values are compared culture-sensitively.
            return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
        }
    }
}
