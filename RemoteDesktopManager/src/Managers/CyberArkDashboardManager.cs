/*
 * Signs in to a CyberArk vault and builds or opens remote desktop connections to machines reached
 * through it. Login gathers a username and password from one of several sources and returns a
 * context. The connect and create methods need that context's token and return null without it.
 * ConnectPVWA, ConnectToHost and ConnectUsingPSM each build a temporary RDP connection and pass it
 * to ConnectionManager.OpenConnection: from RDP parameters returned by PVWA, from a retrieved
 * account password, or from a PSM server plus an alternate shell. Transform builds the first two
 * kinds without opening them. Missing accounts, components and hosts are asked for through
 * dialogs, and a cancelled dialog usually ends in a null result.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Holds no fields of its own; the only state it writes is the favorites list in
    /// OptionManager.OptionExtension and the objects passed in.
    /// </summary>
    public static class CyberArkDashboardManager
    {
        /// <summary>
        /// Thrown only by Login, when the server returns no usable token; every other failure in
        /// this class ends in a null result instead.
        /// </summary>
        public class BadRequestException : Exception
        {
            public BadRequestException(string message) : base(message)
            {
            }
        }

        /// <summary>
        /// Returns null when prerequisites exist and neither a reason nor a ticket is required.
        /// When prerequisites is null, the dialog is still shown. For example, Reason.Required true
        /// shows the dialog, while Reason and Ticketing both null count as not required and return
        /// null.
        /// </summary>
        private static CyberArkConnectionOptions GetConnectionOptions(CyberArkPrerequisites prerequisites)
        {
            if (prerequisites != null && !(prerequisites.Reason?.Required ?? false) &&
                !(prerequisites.Ticketing?.Required ?? false))
            {
                return null;
            }

            // The dialog receives the prerequisites so it can offer the required fields; the
            // values it returns are copied into the options passed on to the password and PSM
            // requests.
            var options = UIService.ShowCyberArkAskOptions(prerequisites);
            if (options.Canceled)
            {
                // Cancellation is signalled by this exception rather than by null; both callers
                // catch it and turn it into a null connection.
                throw new UserCancelConnectionException();
            }

            return new CyberArkConnectionOptions(options.TicketNumber, options.TicketingSystem, options.Reason);
        }

        /// <summary>
        /// Returns true only for a non-empty password, so an empty entry is treated the same as a
        /// cancelled dialog.
        /// </summary>
        private static bool ShowLoginPassword(string headerTitle, string svgName, out string password)
        {
            password = UIService.ShowLoginPassword(headerTitle,
                ImageResources.GetSvgLargeImage(svgName)); // Not supposed to contain the MFA code
            return !string.IsNullOrEmpty(password);
        }
        
        private static bool ShowMyAccountSettings(MyAccountSettingsType type, ConnectionEngine engine)
        {
            return UIService.ShowMyAccountSettings(type, engine);
        }

        private static bool ShowSelectAccountConnection(CyberArkConnectionDataSource dataSource,
            Connection[] connections, CyberArkAccountV10[] accounts, out CyberArkAccountV10 selectedAccount)
        {
            selectedAccount = null;
            return false;
        }
        
        /// <summary>
        /// Each list item is a pair whose first value is the component ID that SelectComponent
        /// returns; an empty result counts as a cancel.
        /// </summary>
        private static bool ShowSelectComponent((string, string)[] componentList, string defaultComponentID,
            out string component)
        {
            component = UIService.ShowSelectCyberArkComponent(componentList, defaultComponentID);
            return !string.IsNullOrEmpty(component);
        }
        
        private static bool ShowSelectCredential(Connection[] credentials, out Connection credential)
        {
            credential = UIService.ShowSelectCredentialsFromList(credentials, string.Empty, false, false);
            return credentials != null;
        }
        

        /// <summary>
        /// On cancel both outputs are null; on accept the host may still be empty, which SelectHost
        /// checks and reports.
        /// </summary>
        private static bool ShowSelectHost(Connection[] connections, string[] remoteMachines,
            bool accessRestrictedToRemoteMachines,
            out string selectedHost, out Connection selectedConnection)
        {
            var result = UIService.ShowCyberArkSelectHost(connections, remoteMachines,
                accessRestrictedToRemoteMachines);
            if (result.Canceled)
            {
                selectedHost = null;
                selectedConnection = null;
                return false;
            }

            selectedHost = result.SelectedHost;
            selectedConnection = result.SelectedConnection;
            return true;
        }

        /// <summary>
        /// Does nothing when the account has no ID or the pair is already present, so this method
        /// never adds a duplicate (host, ID) pair. The host is stored as given, even if null or
        /// empty.
        /// </summary>
        public static void AddToFavorites(string host, CyberArkAccountV10 account)
        {
            if (string.IsNullOrEmpty(account?.ID) || IsFavorite(host, account))
            {
                return;
            }

            OptionManager.OptionExtension.CyberArkDashboardFavoritesList.Add((host, account.ID));
        }

        /// <summary>
        /// Resets a dashboard entry to its defaults. Only PVWA connecting stays enabled,
        /// authentication becomes LDAP with Custom dashboard credentials, and the API version
        /// becomes V9_10. A null entry is ignored.
        /// </summary>
        public static void ClearSettings(CyberArkDashboardConnection connection)
        {
            if (connection == null)
            {
                return;
            }

            connection.AAMUserVaultSearchString = string.Empty;
            connection.AllowConnectHost = false;
            connection.AllowConnectPSM = false;
            connection.AllowConnectPVWA = true;
            connection.AlwaysAskPassword = false;
            connection.AskForReason = false;
            connection.AskForTicket = false;
            connection.AuthenticationMode = CyberArkAuthenticationMode.LDAP;
            connection.AutoRefresh = true;
            connection.CyberArkAAMConnectionID = string.Empty;
            connection.CyberArkAppendRSASecurIDCodeToPassword = false;
            connection.CyberArkDomainCustomField = string.Empty;
            connection.CyberArkDomainField = CyberArkDomainField.Address;
            connection.CyberArkDomainSearchMethod = CyberArkDomainSearchMethod.Name;
            connection.CyberArkRSASecurIDConnectionID = string.Empty;
            connection.DashboardAuthenticationMode = CyberArkDashboardAuthenticationMode.Custom;
            connection.Host = string.Empty;
            connection.OpenSessionsExternally = false;
            connection.Password = string.Empty;
            connection.PSMServerConnectionID = string.Empty;
            connection.PSMServerConnectionName = string.Empty;
            connection.RsaSecurIdCredentialSource = CyberArkRSASecurIDCredentialSource.PrivateVault;
            connection.RSASecurIDUserVaultSearchString = string.Empty;
            connection.TicketingSystem = string.Empty;
            connection.Username = string.Empty;
            connection.UserNameFormat = ConnectionUserNameFormat.UsernameDomain;
            connection.Version = CyberArkApiVersion.V9_10;
            connection.VirtualDirectory = string.Empty;
        }

        /// <summary>
        /// Open SSH/RDP connections through PVWA
        /// </summary>
        public static ConnectionResult ConnectPVWA(Connection connection, CyberArkAccountV10 account,
            CyberArkContext context, string connectionComponent, ConnectionUserNameFormat usernameFormat,
            OpenConnectionMode openConnectionMode, string hostName = "",
            Connection originalConnection = null)
        {
            // The account and component are passed by ref, so any value chosen through a dialog
            // inside is used below for the log message and the recorded session parameter.
            var pvwaConnection = CreatePVWAConnection(connection, ref account, context, ref connectionComponent,
                usernameFormat, hostName, originalConnection);

            if (pvwaConnection == null)
            {
                return null;
            }

            // The enabler is created before the open and disposed once OpenConnection returns or
            // throws.
            using (new RDPContentLogEnabler())
            {
                var result = ConnectionManager.OpenConnection(pvwaConnection,
                    new OpenConnectionParameter(openConnectionMode)
                    {
                        LogConnectionOverride = connection,
                        LogMessageOverride =
                            $"Direct (PVWA) RDP connection to host : {pvwaConnection.Host} with user : {account.Username}"
                    });

                // Records the account ID, the dashboard entry ID and the component on the result;
                // a null result is returned without them.
                if (result != null)
                {
                    result.CyberArkConnectionParameter =
                        new CyberArkPVWAOpenConnectionParameter(account.ID, connection.ID, connectionComponent);
                }

                return result;
            }
        }
        
        public static ConnectionResult ConnectToHost(Connection connection, CyberArkAccountV10 account,
            CyberArkContext context, ConnectionUserNameFormat usernameFormat, OpenConnectionMode openConnectionMode, string hostName = null)
        {
            // The account is passed by ref so the log message below shows the account that was
            // chosen inside CreateHostConnection.
            var hostConnection = CreateHostConnection(connection, ref account, context, usernameFormat, hostName);
            if (hostConnection == null)
            {
                return null;
            }

            // LogConnectionOverride makes the log entry refer to the dashboard entry rather than
            // to the temporary host connection.
            return ConnectionManager.OpenConnection(hostConnection, new OpenConnectionParameter(openConnectionMode)
            {
                LogConnectionOverride = connection,
                LogMessageOverride =
                    $"RDP connection to host : {hostConnection.Host} with user : {account.Username}"
            });
        }

        /// <summary>
        /// Connects to the PSM server named by the dashboard's PSMServerConnectionID and asks it,
        /// through an RDP alternate shell, to open the target host. The PSM server's own
        /// credentials come from MyAccountSettings, from the PSM entry itself, or from a linked AAM
        /// credential. Returns null on any missing piece or cancel.
        /// </summary>
        public static ConnectionResult ConnectUsingPSM(Connection connection, CyberArkAccountV10 account,
            CyberArkContext context, string connectionComponent, ConnectionUserNameFormat usernameFormat,
            OpenConnectionMode openConnectionMode, ConnectionEngine engine)
        {
            if (connection == null || account == null || string.IsNullOrEmpty(context?.Token))
            {
                return null;
            }

            // The PSM server entry is looked up in the default engine, not in the current data
            // source.
            var psmConnection = engine.DefaultEngine.FindConnection(connection.CyberArkDashboard.PSMServerConnectionID);
            if (psmConnection == null)
            {
                UIManager.ShowErrorMessage(MsgResources.YouDontHaveAPSMServerConfiguredInThisEntry);
                return null;
            }

            // Let the user find full hostname to connect to
            var host = SelectHost().Item1;
            if (string.IsNullOrEmpty(host))
            {
                return null;
            }

            Connection connectPSMConnection;
            // Without a template, a plain RDPConfigured instance is used; when a template ID is
            // set but the template cannot be built, the connection is abandoned.
            if (string.IsNullOrEmpty(psmConnection.CyberArkPSM.TemplateID))
            {
                connectPSMConnection =
                    ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, engine: engine);
            }
            else
            {
                connectPSMConnection = TemplateManager.CreateFromTemplate(psmConnection.CyberArkPSM.TemplateID, true,
                    ConnectionType.RDPConfigured);
                if (connectPSMConnection == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToFindTheTemplatePleaseCheckYourSettings);
                    return null;
                }
            }

            connectPSMConnection.Name = host;
            // The RDP host is the PSM server, not the target machine; the target reaches PSM
            // through the alternate shell set below.
            connectPSMConnection.Host =
                psmConnection.CyberArkPSM.CyberArkServer; // Connect to cyberark server specified in the Jump entry
            // An empty AAM connection ID means credentials come from MyAccountSettings or from the
            // PSM entry; otherwise the AAM credential resolver supplies them.
            if (string.IsNullOrEmpty(psmConnection.CyberArkPSM.CyberArkAAMConnectionID))
            {
                // MyAccountSettings are used only when the PSM entry asks for them and policy does
                // not disable them.
                if (psmConnection.CyberArkPSM.UseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
                {
                    var myAccountSettings = MyAccountSettingsManager.GetUserSettings(
                        engine.Context.UserSettings.CyberArkPSMServerSaveLocation, engine);
                    // If either the stored username or password is empty, the settings dialog is
                    // shown, and declining it aborts the connection.
                    if (string.IsNullOrEmpty(myAccountSettings.CyberArkPSMServerUsername) ||
                        string.IsNullOrEmpty(myAccountSettings.CyberArkPSMServerPassword))
                    {
                        if (!ShowMyAccountSettings(MyAccountSettingsType.CyberArkPSM, engine))
                        {
                            return null;
                        }
                    }

                    connectPSMConnection.HostUserName = myAccountSettings.CyberArkPSMServerUsername;
                    connectPSMConnection.HostDomain = myAccountSettings.CyberArkPSMServerDomain;
                    connectPSMConnection.HostPassword =
                        StringUtils.NullToEmpty(myAccountSettings.CyberArkPSMServerPassword);
                    LogManager.LogDebug($"CyberArk PSM Connecting to Server : {connectPSMConnection.Host}");
                    // The password is logged only as asterisks of the same length; NullToEmpty
                    // above guarantees Length can be read.
                    LogManager.LogDebug(
                        $"CyberArk PSM Connection credentials : {"MyAccountSettings"}|{connectPSMConnection.HostUserName}|{connectPSMConnection.HostDomain}|{new string('*', connectPSMConnection.HostPassword.Length)}");
                }
                else
                {
                    connectPSMConnection.HostUserName = psmConnection.HostUserName;
                    connectPSMConnection.HostDomain = psmConnection.HostDomain;
                    var password = StringUtils.NullToEmpty(psmConnection.HostPassword);
                    // With AlwaysAskPassword, a prompted password replaces the stored one, and an
                    // empty or cancelled prompt aborts the connection.
                    if (psmConnection.CyberArkPSM.AlwaysAskPassword)
                    {
                        if (!ShowLoginPassword(BusinessResources.ConnectionType_CyberArkJump, SvgNames.CyberArkJump,
                            out var tmpPassword))
                        {
                            return null;
                        }

                        password = tmpPassword;
                    }

                    connectPSMConnection.HostPassword = password;

                    LogManager.LogDebug($"CyberArk PSM Connecting to Server : {connectPSMConnection.Host}");
                    LogManager.LogDebug(
                        $"CyberArk PSM Connection credentials : {"AAM connector"}|{connectPSMConnection.HostUserName}|{connectPSMConnection.HostDomain}|{new string('*', connectPSMConnection.HostPassword.Length)}");
                }
            }
            else
            {
                var credentialConnection =
                    engine.DefaultEngine.FindConnection(psmConnection.CyberArkPSM.CyberArkAAMConnectionID);
                if (credentialConnection == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialIsRequired);
                    return null;
                }

                var resolver = CredentialTypeManager.GetResolver(credentialConnection.Credentials);
                if (resolver == null)
                {
                    LogManager.LogDebug("CredentialResolver was null.");
                    return null;
                }

                try
                {
                    // A false result from the resolver aborts. Any exception also aborts, and
                    // every exception except user cancellation is logged first.
                    if (!resolver.Execute(credentialConnection, null, destination: CredentialRepositoryDestination.EMEA,
                        engine: engine))
                    {
                        return null;
                    }
                }
                catch (Exception e)
                {
                    if (!ErrorManager.IsException<UserCancelConnectionException>(e))
                    {
                        LogManager.LogDebug(e);
                    }

                    return null;
                }

                connectPSMConnection.HostUserName = resolver.UserName;
                connectPSMConnection.HostDomain = resolver.Domain;
                connectPSMConnection.HostPassword = StringUtils.NullToEmpty(resolver.Password);
                LogManager.LogDebug($"CyberArk PSM Connecting to Server : {connectPSMConnection.Host}");
                LogManager.LogDebug(
                    $"CyberArk PSM Connection credentials : {"Credential Resolver"}|{connectPSMConnection.HostUserName}|{connectPSMConnection.HostDomain}|{new string('*', connectPSMConnection.HostPassword.Length)}");
            }

            // The CyberArk account's username is combined with its domain in the requested format
            // before it is placed in the shell command.
            var accountUserName = DomainManager.ReplaceDomain(account.Username,
                GetAccountDomain(account, connection.CyberArkDashboard), string.Empty, string.Empty, usernameFormat);
            // For example, user "admin", host "srv01" and component "PSM-RDP" produce "psm /u
            // admin /a srv01 /c PSM-RDP"; the user part may carry a domain, depending on
            // usernameFormat.
            connectPSMConnection.AlternateShell = $"psm /u {accountUserName} /a {host} /c {connectionComponent}";
            connectPSMConnection.RDP.NetworkLevelAuthentication = false;

            return ConnectionManager.OpenConnection(connectPSMConnection, new OpenConnectionParameter(openConnectionMode)
            {
                LogConnectionOverride = connection,
                LogMessageOverride =
                    $"RDP connection to host : {connectPSMConnection.Host} with alternate shell : {connectPSMConnection.AlternateShell}"
            });
        }

        /// <summary>
        /// Builds, without opening, a plain RDP connection straight to the host, using the
        /// account's password retrieved from CyberArk. Returns null when the token is missing,
        /// policy blocks password retrieval, the options dialog fails or is cancelled, or no
        /// account or host is obtained. The account is passed by ref and is filled in when it was
        /// null.
        /// </summary>
        public static Connection CreateHostConnection(Connection connection, ref CyberArkAccountV10 account,
            CyberArkContext context, ConnectionUserNameFormat usernameFormat, string hostName)
        {
            if (connection == null || string.IsNullOrEmpty(context?.Token))
            {
                return null;
            }

            // The policy check comes before any dialog, so a blocked user sees only the policy
            // message.
            if (PolicyManager.Policy.DisableCyberArkPasswordRetrieval)
            {
                PolicyManager.ShowActionDisabledMessage(nameof(PolicyManager.Policy.DisableCyberArkPasswordRetrieval));
                return null;
            }

            var prerequisites = CyberArkManager.GetAccountPrerequisites(context, account);

            CyberArkConnectionOptions connectionOptions;
            try
            {
                // Any exception leads to null; only exceptions other than user cancellation have
                // their message logged.
                connectionOptions = GetConnectionOptions(prerequisites);
            }
            catch (Exception e)
            {
                if (e is UserCancelConnectionException)
                {
                    return null;
                }

                LogManager.LogDebug(e.Message);
                return null;
            }

            var engine = EngineCurrencyManager.CurrentUIEngine;
            if (account == null)
            {
                account = SelectAccount(engine, hostName);
            }

            if (account == null)
            {
                return null;
            }

            // The host picker depends on the data source: a CyberArk data source offers only
            // CyberArkMachine entries, while any other offers every entry that has a host. Either
            // picker limits choices by the account's remote machines when access is restricted.
            if (string.IsNullOrEmpty(hostName))
            {
                if (engine.DataSource is CyberArkConnectionDataSource)
                {
                    hostName = SelectMachine(engine, account.RemoteMachines, account.AccessRestrictedToRemoteMachines);
                }
                else
                {
                    hostName = SelectHost(engine, account.RemoteMachines, account.AccessRestrictedToRemoteMachines)
                        .Item1;
                }


                if (string.IsNullOrEmpty(hostName))
                {
                    return null;
                }
            }


            var hostConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            hostConnection.Name = hostName;
            hostConnection.Host = hostName;
            hostConnection.UserNameFormat = usernameFormat;
            hostConnection.HostUserName = account.Username;
            hostConnection.HostDomain = GetAccountDomain(account, connection.CyberArkDashboard);
            // The reason and ticket values come from the options dialog; when no dialog was needed
            // they are empty strings. NullToEmpty keeps HostPassword non-null if no password comes
            // back.
            hostConnection.HostPassword = StringUtils.NullToEmpty(
                CyberArkManager.GetAccountPassword(context, account.ID, connectionOptions?.Reason ?? string.Empty,
                    connectionOptions?.TicketingSystem ?? string.Empty, connectionOptions?.TicketNumber ?? string.Empty,
                    string.Empty));
            return hostConnection;
        }

        /// <summary>
        /// Asks PVWA, through PSMConnect, for the RDP parameters of a PSM session and imports them
        /// into a new RDP connection. The account and the component are passed by ref and filled in
        /// by dialogs when missing. originalConnection, when given or picked, lends its ID and
        /// group to the result. Returns null on a missing token, a cancel or an empty PVWA
        /// response.
        /// </summary>
        public static Connection CreatePVWAConnection(Connection connection, ref CyberArkAccountV10 account,
            CyberArkContext context, ref string connectionComponent, ConnectionUserNameFormat usernameFormat,
            string hostName, Connection originalConnection = null)
        {
            if (connection == null || string.IsNullOrEmpty(context?.Token))
            {
                return null;
            }

            var engine = EngineCurrencyManager.CurrentUIEngine;
            if (account == null)
            {
                account = SelectAccount(engine, hostName);
            }

            if (account == null)
            {
                return null;
            }

            // At this point we know which account is selected. If we don't have a component and the details is not retrieved
            // we will ask for an account detail again
            if (string.IsNullOrEmpty(connectionComponent))
            {
                // When the account carries no component list, the extended account details are
                // fetched using the dashboard's domain search settings, and the components are
                // taken from there.
                if (account.ConnectionComponents.Length < 1)
                {
                    var accountDetail = CyberArkManager.GetAccountExtended(context, account.ID,
                        connection.CyberArkDashboard.CyberArkDomainSearchMethod,
                        connection.CyberArkDashboard.CyberArkDomainField,
                        connection.CyberArkDashboard.CyberArkDomainCustomField, false);
                    connectionComponent =
                        SelectComponent(accountDetail.ConnectionComponents, accountDetail.DefaultConnectionComponent);
                }
                else
                {
                    connectionComponent =
                        SelectComponent(account.ConnectionComponents, account.DefaultConnectionComponent);
                }

                if (string.IsNullOrEmpty(connectionComponent))
                {
                    // User canceled or we don't have any information to connect the selected account
                    return null;
                }
            }

            // Prerequisites are requested for the chosen component, so whether a reason or ticket
            // is required can differ between components.
            var prerequisites = CyberArkManager.GetAccountPrerequisites(context, account, connectionComponent);

            CyberArkConnectionOptions connectionOptions;
            try
            {
                connectionOptions = GetConnectionOptions(prerequisites);
            }
            catch (Exception e)
            {
                if (e is UserCancelConnectionException)
                {
                    return null;
                }

                LogManager.LogDebug(e.Message);
                return null;
            }

            // With no host given, the PSMRemoteMachine user parameter from the prerequisites
            // supplies the choices. If that parameter is absent, hostName stays empty and the
            // connection is later named after account.Address.
            if (string.IsNullOrEmpty(hostName) && prerequisites != null)
            {
                var remoteMachineDetail =
                    prerequisites.Connection.ConnectionUserParameters.FirstOrDefault(p =>
                        p.Name == "PSMRemoteMachine");
                if (remoteMachineDetail != null)
                {
                    // Duplicate values are removed, so ["a", "a", "b"] becomes ["a", "b"].
                    // AllowNewValues false restricts the choice to these values.
                    var values = remoteMachineDetail.ValuesList.Select(v => v.value).Distinct().ToArray();
                    var accessRestrictedToRemoteMachines = !remoteMachineDetail.AllowNewValues;
                    // With a CyberArk data source, only CyberArkMachine entries are offered.
                    // Otherwise SelectHost also returns the existing entry that was picked, and
                    // that entry replaces originalConnection so its ID and group are copied below.
                    if (engine.DataSource is CyberArkConnectionDataSource)
                    {
                        hostName = SelectMachine(engine, values, accessRestrictedToRemoteMachines);
                        if (string.IsNullOrEmpty(hostName))
                        {
                            return null;
                        }
                    }
                    else
                    {
                        (hostName, originalConnection) =
                            SelectHost(engine, values, accessRestrictedToRemoteMachines);
                        if (string.IsNullOrEmpty(hostName))
                        {
                            return null;
                        }
                    }
                }
            }


            // Every parameter is marked ShouldSave false. HTML5 selection is turned off and local
            // drive mapping is turned on, and the logon domain comes from GetAccountDomain.
            var connectionParameters = new CyberArkPSMConnectParameters
            {
                Reason = connectionOptions?.Reason ?? string.Empty,
                TicketingSystemName = connectionOptions?.TicketingSystem ?? string.Empty,
                TicketID = connectionOptions?.TicketNumber ?? string.Empty,
                ConnectionComponent = connectionComponent,
                ConnectionParams = new CyberArkPSMConnectParameters.ConnectionParameters
                {
                    PSMRemoteMachine = new ConnectionParameter { Value = hostName, ShouldSave = false },
                    LogonDomain = new ConnectionParameter
                        { Value = GetAccountDomain(account, connection.CyberArkDashboard), ShouldSave = false },
                    AllowSelectHTML5 = new ConnectionParameter { Value = "No", ShouldSave = false },
                    AllowMappingLocalDrives = new ConnectionParameter { Value = "Yes", ShouldSave = false }
                }
            };

            // PSMConnect returns the RDP parameter text; an empty or null reply aborts without an
            // error dialog here.
            var pvwaRDPParameters = CyberArkManager.PSMConnect(context, account.ID, connectionParameters);
            if (string.IsNullOrEmpty(pvwaRDPParameters))
            {
                return null;
            }

            LogManager.LogDebug(
                $"{Environment.NewLine}RDP parameters received from PVWA::Begin{Environment.NewLine}{pvwaRDPParameters}RDP parameters received from PVWA::End{Environment.NewLine}");

            // True only when an override exists and is not empty; a null override gives false.
            var hasRDPOverride = connection.CyberArkDashboard.RDPOverride?.IsEmpty == false;

            // The second argument is false exactly when an override is applied after the import.
            var rdpConnection = ImportExportManager.BuildRDPConnection(pvwaRDPParameters, !hasRDPOverride);
            rdpConnection.Name = string.IsNullOrEmpty(hostName) ? account.Address : hostName;
            rdpConnection.UserNameFormat = usernameFormat;
            rdpConnection.RDP.NetworkLevelAuthentication = false;
            rdpConnection.RDP.IsCyberArkDynamicSession = true;
            rdpConnection.IsCyberArkPVWAConnection = true;

            // The generated connection takes the original entry's ID and group, so it is
            // identified as that entry.
            if (originalConnection != null)
            {
                rdpConnection.ID = originalConnection.ID;
                rdpConnection.GroupMain = originalConnection.GroupMain;
            }

            // The override is applied after the imported PVWA values and after the fields set
            // above, so the override's values are set last.
            if (hasRDPOverride)
            {
                rdpConnection.ApplyOverride(connection.CyberArkDashboard.RDPOverride, false);
            }

            return rdpConnection;
        }

        /// <summary>
        /// A CyberArk entry yields its account, looked up by the entry's ID; a CyberArkMachine
        /// entry yields its Name as the host; any other type or a null connection yields (null,
        /// null). At most one of the two values is set.
        /// </summary>
        public static (CyberArkAccountV10 account, string host) GetAccountAndHostFromConnection(
            CyberArkConnectionDataSource dataSource, Connection connection)
        {
            CyberArkAccountV10 account = null;
            string host = null;
            switch (connection?.ConnectionType)
            {
                case ConnectionType.CyberArk:
                {
                    account = dataSource.GetAccount(connection.ID);
                    break;
                }
                case ConnectionType.CyberArkMachine:
                {
                    host = connection.Name;
                    break;
                }
            }

            return (account, host);
        }

        /// <summary>
        /// Only V10 maps to V10. Every other stored value, and a null connection, maps to V9_10.
        /// </summary>
        public static CyberArkApiVersion GetAPIVersion(CyberArkDashboardConnection connection)
        {
            if (connection == null)
            {
                return CyberArkApiVersion.V9_10;
            }

            return connection.Version switch
            {
                CyberArkApiVersion.V10 => CyberArkApiVersion.V10,
                _ => CyberArkApiVersion.V9_10
            };
        }

        /// <summary>
        /// Uses tuple equality, so the host comparison is case-sensitive: "SRV01" and "srv01" are
        /// different favorites.
        /// </summary>
        public static bool IsFavorite(string host, CyberArkAccountV10 account)
        {
            if (account == null)
            {
                return false;
            }

            return OptionManager.OptionExtension.CyberArkDashboardFavoritesList.Contains((host, account.ID));
        }

        /// <summary>
        /// Impersonate an account by connecting to CyberArk
        /// </summary>
        public static CyberArkContext Login(CyberArkDashboardConnection connection)
        {
            if (connection == null)
            {
                return null;
            }

            var username = string.Empty;
            var password = string.Empty;
            switch (connection.AuthenticationMode)
            {
                // There's no alternative way to retrieve username, password if authentication mode is Certificate or AWSIAMRole.
                case CyberArkAuthenticationMode.Certificate:
                case CyberArkAuthenticationMode.AWSIAMRole:
                {
                    break;
                }
                default:
                {
                    switch (connection.DashboardAuthenticationMode)
                    {
                        case CyberArkDashboardAuthenticationMode.AAMConnector:
                        {
                            (username, password) = GetCredentialsLinkedAAM(connection.CyberArkAAMConnectionID);
                            break;
                        }
                        case CyberArkDashboardAuthenticationMode.AAMUserVault:
                        {
                            (username, password) = GetAAMUserVaultCredential(connection.AAMUserVaultSearchString);
                            break;
                        }
                        case CyberArkDashboardAuthenticationMode.MyAccountSettings:
                        {
                            (username, password) = GetMyAccountSettingsCredentialsPVWA();
                            break;
                        }
                        case CyberArkDashboardAuthenticationMode.Custom:
                        default:
                        {
                            username = connection.Username;
                            password = GetPasswordCustom(connection);
                            break;
                        }
                    }

                    // Only null aborts; empty strings are passed on to the server.
                    if (username == null || password == null)
                    {
                        return null;
                    }

                    break;
                }
            }

            var context = CyberArkManager.Login(connection.Host, connection.GetResolvedVirtualDirectory(),
                GetAPIVersion(connection), connection.AuthenticationMode, username, password);
            if (string.IsNullOrEmpty(context?.Token))
            {
                throw new BadRequestException(MsgResources.AnErrorOccuredTryingToConnectToCyberArk);
            }

            return context;
        }
        
        /// <summary>
        /// Removes every matching pair; an account with no ID is ignored.
        /// </summary>
        public static void RemoveFromFavorites(string host, CyberArkAccountV10 account)
        {
            if (string.IsNullOrEmpty(account?.ID))
            {
                return;
            }

            OptionManager.OptionExtension.CyberArkDashboardFavoritesList.RemoveAll(x =>
                Equals(x, (host, account.ID)));
        }

        /// <summary>
        /// A null or empty list returns null without a dialog, and a single component is taken
        /// without asking. For two or more components the user chooses, with defaultComponentID
        /// preselected, and a cancel returns null.
        /// </summary>
        public static string SelectComponent((string, string)[] componentList, string defaultComponentID = null)
        {
            if (ArrayUtils.IsNullOrEmpty(componentList))
            {
                return null;
            }

            if (componentList.Length == 1)
            {
                return componentList[0].Item1;
            }

            if (!ShowSelectComponent(componentList, defaultComponentID, out var selectedComponent))
            {
                return null;
            }

            return selectedComponent;
        }

        /// <summary>
        /// Builds, without opening, a PVWA connection when the dashboard allows PVWA, or else a
        /// host connection when it allows that; with neither allowed the result is null. The
        /// account or host comes from the clicked entry, and the component is always chosen inside
        /// CreatePVWAConnection.
        /// </summary>
        public static Connection Transform(CyberArkConnectionDataSource dataSource, Connection connection)
        {
            (CyberArkAccountV10 account, string host) = GetAccountAndHostFromConnection(dataSource, connection);

            Connection cyberarkConnection = null;
            if (dataSource.DashboardConnection.CyberArkDashboard.AllowConnectPVWA)
            {
                string connectionComponent = null;
                cyberarkConnection = CreatePVWAConnection(dataSource.DashboardConnection, ref account,
                    dataSource.CyberArkContext, ref connectionComponent,
                    dataSource.DashboardConnection.CyberArkDashboard.UserNameFormat, host);
            }
            else if (dataSource.DashboardConnection.CyberArkDashboard.AllowConnectHost)
            {
                cyberarkConnection = CreateHostConnection(dataSource.DashboardConnection, ref account,
                    dataSource.CyberArkContext, dataSource.DashboardConnection.CyberArkDashboard.UserNameFormat, host);
            }

            if (cyberarkConnection != null)
            {
                // OpenEmbedded is the inverse of OpenSessionsExternally on the passed entry's
                // CyberArkDashboard settings, not on the data source's dashboard entry.
                cyberarkConnection.OpenEmbedded = !connection.CyberArkDashboard.OpenSessionsExternally;
            }

            return cyberarkConnection;
        }

        /// <summary>
        /// Finds a CyberArk credential entry in the private vault by name and resolves its username
        /// and password. When nothing matches, the user may pick another credential. Declining that
        /// question throws a user-cancel exception, while every other failure returns (null, null).
        /// </summary>
        private static (string username, string password) GetAAMUserVaultCredential(string searchString)
        {
            Connection connection = null;
            var connectionId = PrivateConnectionManager
                .FindConnectionIDByName(new PrivateVaultSearchParameter()
                {
                    SearchString = searchString,
                    ConnectionTypes = new[] { ConnectionType.Credential },
                    CredentialResolverTypes = new[] { CredentialResolverConnectionType.CyberArk }
                })?.GetConnectionID();
            var engine = EngineCurrencyManager.DataSourceEngine;
            // An empty ID and the all-empty GUID string are both treated as no match.
            if (string.IsNullOrWhiteSpace(connectionId) || connectionId == GuidExtensions.EmptyGuidString)
            {
                if (UIManager.ShowYesNoQuestionMessage(
                        string.Format(MsgResources
                            .UnableToFindThePrivateVaultCredentialXDoYouWantToSelectAnotherCredential,
                            searchString)) != DialogResult.Yes)
                {
                    throw new UserCancelConnectionException();
                }

                if (ShowSelectCredential(
                        PrivateConnectionManager.Connections
                            .Where(x => x.ConnectionType == ConnectionType.Credential &&
                                        x.Credentials.CredentialType == CredentialResolverConnectionType.CyberArk)
                            .ToArray(), out var connectionResult))
                {
                    connection = connectionResult;
                }
            }
            else
            {
                connection = engine.FindConnection(connectionId);
            }

            // Reached both when the looked-up ID is not in the data source engine and when no
            // credential was picked.
            if (connection == null)
            {
                UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialWasNotFound);
                return (null, null);
            }

            // A missing resolver, or a resolver returning false, yields (null, null) without a
            // message, which Login treats as an abort.
            var resolver = CredentialTypeManager.GetResolver(connection.Credentials);
            if (resolver != null)
            {
                if (resolver.Execute(connection, null, destination: CredentialRepositoryDestination.EMEA,
                        engine: engine))
                {
                    return (resolver.UserName, resolver.Password);
                }

                return (null, null);
            }

            return (null, null);
        }

        /// <summary>
        /// Returns a domain only when the domain search method is Connector; the chosen domain
        /// field picks which account property is returned. Any other search method, or a field not
        /// listed, gives an empty string.
        /// </summary>
        private static string GetAccountDomain(CyberArkAccountV10 account, CyberArkDashboardConnection connection)
        {
            if (connection.CyberArkDomainSearchMethod == CyberArkDomainSearchMethod.Connector)
            {
                switch (connection.CyberArkDomainField)
                {
                    case CyberArkDomainField.Address:
                    case CyberArkDomainField.Name:
                    {
                        return account.Address;
                    }
                    case CyberArkDomainField.Domain:
                    {
                        return account.Domain;
                    }
                    case CyberArkDomainField.LogonDomain:
                    {
                        return account.LogonDomain;
                    }
                    case CyberArkDomainField.UserDefinedCustomField:
                    {
                        return account.DomainCustomField;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Resolves the username and password of the linked AAM credential entry. A missing ID or
        /// entry shows an error, while a missing resolver or failed resolution returns (null, null)
        /// silently.
        /// </summary>
        private static (string username, string password) GetCredentialsLinkedAAM(string cyberArkAAMConnectionID)
        {
            if (string.IsNullOrEmpty(cyberArkAAMConnectionID))
            {
                UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialWasNotFound);
                return (null, null);
            }

            var engine = EngineCurrencyManager.DataSourceEngine;
            var connection = engine.FindConnection(cyberArkAAMConnectionID);
            if (connection == null)
            {
                UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialWasNotFound);
                return (null, null);
            }

            var resolver = CredentialTypeManager.GetResolver(connection.Credentials);
            if (resolver != null)
            {
                if (resolver.Execute(connection, null, destination: CredentialRepositoryDestination.EMEA,
                        engine: engine))
                {
                    return (resolver.UserName, resolver.Password);
                }

                return (null, null);
            }

            return (null, null);
        }

        /// <summary>
        /// Reads the CyberArk username and password from MyAccountSettings, prompting for the
        /// password when the settings ask for it. Disabled settings by policy return (null, null).
        /// Declining the settings dialog or the password prompt throws a user-cancel exception.
        /// </summary>
        private static (string username, string password) GetMyAccountSettingsCredentialsPVWA()
        {
            var engine = EngineCurrencyManager.DataSourceEngine;
            if (PolicyManager.Policy.DisableMyAccountSettings)
            {
                UIManager.ShowErrorMessage(MsgResources.TheMyAccountSettingsAreDisabled);
                return (null, null);
            }

            var mySettingsCredentials =
                MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.CyberArkSaveLocation, engine);
            // Only the username is checked; an empty password alone does not open the settings
            // dialog.
            if (string.IsNullOrEmpty(mySettingsCredentials.CyberArkUsername) &&
                !ShowMyAccountSettings(MyAccountSettingsType.CyberArk, engine))
            {
                throw new UserCancelConnectionException();
            }

            var username = mySettingsCredentials.CyberArkUsername;
            var password = mySettingsCredentials.CyberArkPassword;
            if (mySettingsCredentials.CyberArkAlwaysAskPassword)
            {
                // Only ask for password, not the complete code
                if (!ShowLoginPassword(StaticResources.CyberArk, SvgNames.CyberArk,
                        out var askPassword))
                {
                    throw new UserCancelConnectionException();
                }

                password = askPassword;
            }

            // The RSA SecurID code is added only when the flag is set and a credential ID is
            // stored; otherwise the password is returned unchanged.
            if (!mySettingsCredentials.CyberArkAppendRSASecurIDCodeToPassword ||
                string.IsNullOrEmpty(mySettingsCredentials.CyberArkRSASecurIDConnectionID))
            {
                return (username, password);
            }

            var securCredential =
                engine.DefaultEngine.FindConnection(mySettingsCredentials.CyberArkRSASecurIDConnectionID);
            if (securCredential == null)
            {
                UIManager.ShowErrorMessage(MsgResources.TheRSASecurIDCredentialWasNotFound);
                return (null, null);
            }

            var securIdresolver = CredentialTypeManager.GetResolver(securCredential.Credentials);
            if (securIdresolver == null)
            {
                return (null, null);
            }

            if (!securIdresolver.Execute(securCredential, null, destination: CredentialRepositoryDestination.EMEA,
                engine: engine))
            {
                return (null, null);
            }

            // The code is appended with no delimiter, so "pass" and "123456" give "pass123456".
            password += securIdresolver.Password;
            return (username, password);
        }

        /// <summary>
        /// Returns the stored password, or a prompted one, optionally followed by the MFA delimiter
        /// and an RSA SecurID code. Returns null on a cancelled prompt, a missing SecurID
        /// credential or a failed resolution, which makes Login return null.
        /// </summary>
        private static string GetPasswordCustom(CyberArkDashboardConnection connection)
        {
            var password = connection.Password;

            if (connection.AlwaysAskPassword)
            {
                // Only ask for password, not the complete code. MFA code is handled in the section below
                if (!ShowLoginPassword(StaticResources.CyberArk, SvgNames.CyberArk, out var askPassword))
                {
                    return null;
                }

                password = askPassword;
            }

            if (!connection.CyberArkAppendRSASecurIDCodeToPassword)
            {
                return password;
            }

            Connection securCredential = null;
            var engine = EngineCurrencyManager.DataSourceEngine;

            // UserVault finds the SecurID credential by search string; PrivateVault and any other
            // value look it up by ID in the data source engine. An empty search string or ID
            // returns the password without a code.
            switch (connection.RsaSecurIdCredentialSource)
            {
                case CyberArkRSASecurIDCredentialSource.UserVault:
                {
                    if (string.IsNullOrEmpty(connection.RSASecurIDUserVaultSearchString))
                    {
                        return password;
                    }

                    if (!CyberArkManager.FindUserVaultRSASecurIDConnection(connection.RSASecurIDUserVaultSearchString,
                            ref securCredential))
                    {
                        return null;
                    }

                    break;
                }
                case CyberArkRSASecurIDCredentialSource.PrivateVault:
                default:
                {
                    if (string.IsNullOrEmpty(connection.CyberArkRSASecurIDConnectionID))
                    {
                        return password;
                    }

                    securCredential = engine.FindConnection(connection.CyberArkRSASecurIDConnectionID);
                    break;
                }
            }

            // Reached when the ID lookup finds no entry; the user-vault path returns earlier when
            // its search fails.
            if (securCredential == null)
            {
                UIManager.ShowErrorMessage(MsgResources.TheRSASecurIDCredentialIsRequired);
                return null;
            }

            var securResolver = CredentialTypeManager.GetResolver(securCredential.Credentials);
            if (securResolver == null)
            {
                return null;
            }

            if (!securResolver.Execute(securCredential, null, destination: CredentialRepositoryDestination.EMEA,
                engine: engine))
            {
                return null;
            }

            // A null delimiter becomes empty; for example "pass", "," and "123456" give
            // "pass,123456".
            password = password + StringUtils.NullToEmpty(connection.MFADelimiter) + securResolver.Password;
            return password;
        }

        /// <summary>
        /// Works only with a CyberArk data source. It keeps CyberArk entries whose account is not
        /// restricted to remote machines or whose RemoteMachines contain the host, compared
        /// ignoring case. For a non-empty host it also collects the accounts found for that host,
        /// then offers both to the account picker.
        /// </summary>
        private static CyberArkAccountV10 SelectAccount(ConnectionEngine engine, string hostname)
        {
            //Cyber Ark Connection Type Selected
            var dataSource = engine.DataSource;
            if (dataSource is not CyberArkConnectionDataSource cyberArk)
            {
                return null;
            }

            var connections = engine.Connections
                .Where(c => c.ConnectionType == ConnectionType.CyberArk)
                .Select(c => new { Connection = c, Account = cyberArk.GetAccount(c.ID) })
                .Where(a => !a.Account.AccessRestrictedToRemoteMachines ||
                            a.Account.RemoteMachines.Contains(hostname, StringComparer.CurrentCultureIgnoreCase))
                .Select(t => t.Connection).ToArray();

            CyberArkAccountV10[] accounts = null;
            if (!string.IsNullOrEmpty(hostname))
            {
                accounts = cyberArk.GetAccount(hostname)?.ToArray();
            }

            if (!ShowSelectAccountConnection(cyberArk, connections, accounts,
                    out var selectedConnection))
            {
                return null;
            }

            return selectedConnection;
        }

        /// <summary>
        /// Offers every entry of the given engine, or of the current UI engine when none is given,
        /// except credential, data entry and document entries and entries with no host. A cancel
        /// returns (null, null) silently; an accepted but empty host shows an error and returns
        /// (null, null).
        /// </summary>
        private static (string, Connection) SelectHost(ConnectionEngine engine = null,
            string[] remoteMachines = null,
            bool accessRestrictedToRemoteMachines = false)
        {
            Connection[] allOrNamedConnections = (engine ?? EngineCurrencyManager.CurrentUIEngine).Connections.Where(
                    c => c.ConnectionType != ConnectionType.Credential &&
                         c.ConnectionType != ConnectionType.DataEntry &&
                         c.ConnectionType != ConnectionType.Document &&
                         !string.IsNullOrEmpty(ConnectionTypeManager.GetHost(c)))
                .ToArray();

            if (!ShowSelectHost(allOrNamedConnections, remoteMachines, accessRestrictedToRemoteMachines, out var result,
                    out var originalConnection))
            {
                return (null, null);
            }

            var host = result;
            if (!string.IsNullOrEmpty(host))
            {
                return (host, originalConnection);
            }

            UIManager.ShowErrorMessage(MsgResources.NoHostsWereFound);
            return (null, null);
        }

        /// <summary>
        /// Offers only CyberArkMachine entries of the engine; the picked entry is discarded and
        /// only the host name is returned, or null on cancel.
        /// </summary>
        private static string SelectMachine(ConnectionEngine engine, string[] remoteMachines,
            bool accessRestrictedToRemoteMachines)
        {
            if (!ShowSelectHost(engine.Connections.Where(c => c.ConnectionType == ConnectionType.CyberArkMachine)
                    .ToArray(), remoteMachines,
                accessRestrictedToRemoteMachines, out var result, out _))
            {
                return null;
            }

            return result;
        }
    }
}
