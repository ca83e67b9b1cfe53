using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Properties;
using System.Collections.Generic;
using System.Linq;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The preparation steps Prepare and OpenConnection run on the working copy of an entry: alternate
    /// host, domain override, OTP combination, RD gateway, CyberArk PSM proxy and the jump host.
    /// </summary>
    public static partial class ConnectionManager
    {
        /// <summary>
        /// Nothing to do: the application defaults (FTP, VNC, web browser, display) are read by the
        /// connectors where the entry says Default, and SetDefaultOptions gives new entries theirs.
        /// </summary>
        private static void PrepareDefaultOptions(Connection connection)
        {
        }

        /// <summary>
        /// Chooses the host the session opens on from the entry's host and its alternate hosts: the first
        /// one that answers (ping or port scan modes), or the one the user picks (prompt modes; a cancel
        /// gives false). The other modes, and an entry without alternate hosts, keep the host.
        /// </summary>
        private static bool PrepareAlternateHost(Connection connection)
        {
            var alternates = connection.AlternateHostList;
            if (alternates.Length == 0)
                return true;

            var hosts = string.IsNullOrEmpty(connection.Host) ? new List<string>() : new List<string> { connection.Host };
            hosts.AddRange(alternates.Where(h => !string.Equals(h, connection.Host, System.StringComparison.OrdinalIgnoreCase)));

            string host;
            switch (connection.AlternateHostMode)
            {
                case AlternateHostMode.Ping:
                case AlternateHostMode.AutoDetect:
                case AlternateHostMode.AutoDetectPing:
                case AlternateHostMode.AutoDetectionPing:
                case AlternateHostMode.Fallback:
                case AlternateHostMode.AlternateHosts:
                    host = PingManager.IsOnlineAlternateHostList(connection, hosts, PingConnectionMethod.Ping);
                    break;
                case AlternateHostMode.PortScan:
                case AlternateHostMode.AutoDetectPortScan:
                case AlternateHostMode.AutoDetectionPortScan:
                case AlternateHostMode.AutoDetectTcp:
                    host = PingManager.IsOnlineAlternateHostList(connection, hosts, PingConnectionMethod.PortScan);
                    break;
                case AlternateHostMode.Prompt:
                case AlternateHostMode.PromptForSelection:
                case AlternateHostMode.AutoDetectionPromptForSelection:
                case AlternateHostMode.Alternate:
                case AlternateHostMode.Client:
                    if (!TrySelectAlternateHost(out host, hosts, connection.AlternateHostAllowCustomHost))
                        return false;
                    break;
                default:
                    return true;
            }

            // No host answering keeps the entry's own host: the session reports the failure itself.
            if (!string.IsNullOrEmpty(host) && host != connection.Host)
                connection.Host = host;

            return true;
        }

        /// <summary>
        /// The domain the session logs on with: the host's machine name (a local account), or the entry's
        /// own domain. The group domain is applied when the inherited credentials are resolved.
        /// </summary>
        private static void PrepareDomainOverride(Connection connection)
        {
            string domain;
            if (connection.DomainHostOverride || connection.DomainOverrideType == DomainOverrideType.MachineName)
                domain = VariableManager.GetHostWithoutDomain(connection.Host);
            else if (connection.DomainOverrideType == DomainOverrideType.CustomDomain)
                domain = connection.MetaInformation.Domain;
            else if (connection.DomainOverrideType == DomainOverrideType.UpnUsername)
            {
                // user@domain in the user name, no separate domain.
                var userName = ConnectionTypeManager.GetHostUserName(connection, false);
                var userDomain = ConnectionTypeManager.GetHostDomain(connection, false);
                if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(userDomain) || userName.Contains('@') || userName.Contains('\\'))
                    return;

                ConnectionTypeManager.SetHostUserName(connection, userName + "@" + userDomain);
                ConnectionTypeManager.SetHostDomain(connection, string.Empty);
                return;
            }
            else
                return;

            if (!string.IsNullOrEmpty(domain))
                ConnectionTypeManager.SetHostDomain(connection, domain);
        }

        /// <summary>
        /// Puts the one-time password into the user name or the password, before or after it, joined by
        /// the combination string, as the entry's (or its folders') combine mode says; the push mode
        /// appends the push string to the password instead of a code. original is the entry before its
        /// credentials were resolved, whose OTP settings and folders decide. A failed or cancelled code
        /// aborts the open.
        /// </summary>
        private static void CombineOTP(Connection connection, Connection original)
        {
            // An entry that takes no one-time password has nothing to combine.
            if (!OtpHelper.UsesOTP(original))
                return;

            var mode = OtpHelper.GetInheritedOTPCombineMode(original);
            var separator = OtpHelper.GetInheritedOTPCombineString(original) ?? string.Empty;
            var password = ConnectionTypeManager.GetHostPassword(connection, CredentialResolveMode.NotResolve) ?? string.Empty;

            if (mode == OTPCombineMode.Push)
            {
                ConnectionTypeManager.SetHostPassword(connection, password + (string.IsNullOrEmpty(separator) ? OtpHelper.DefaultPushCombineString : separator));
                return;
            }

            // Only the four connection modes join the code to a credential (the ones given a combination
            // string); the others hand the code over on their own.
            if (mode is not (OTPCombineMode.AfterConnectionPassword or OTPCombineMode.BeforeConnectionPassword
                or OTPCombineMode.AfterConnectionUsername or OTPCombineMode.BeforeConnectionUsername))
                return;

            var otp = OtpHelper.Generate(original);
            if (otp.Status != OTPResultStatus.Success || string.IsNullOrEmpty(otp.Code))
            {
                if (otp.Status != OTPResultStatus.PromptCanceledByUser)
                    UIManager.ShowErrorMessage(OtpHelper.GetErrorMessage(otp.Status));
                throw new UserCancelConnectionException();
            }

            switch (mode)
            {
                case OTPCombineMode.AfterConnectionPassword:
                    ConnectionTypeManager.SetHostPassword(connection, password + separator + otp.Code);
                    break;
                case OTPCombineMode.BeforeConnectionPassword:
                    ConnectionTypeManager.SetHostPassword(connection, otp.Code + separator + password);
                    break;
                default:
                    var userName = ConnectionTypeManager.GetHostUserName(connection, false) ?? string.Empty;
                    ConnectionTypeManager.SetHostUserName(connection, mode == OTPCombineMode.AfterConnectionUsername ? userName + separator + otp.Code : otp.Code + separator + userName);
                    break;
            }
        }

        /// <summary>
        /// An RD gateway set to log on with a user name and password, but given none, logs on with the
        /// session's own credentials. Other entries and gateway settings have nothing to prepare.
        /// </summary>
        private static void PrepareRDGateway(Connection connection)
        {
            var rdp = connection.RDP;
            if (connection.ConnectionType != ConnectionType.RDPConfigured || rdp.GatewayUsageMethod == RDPGatewayUsageMethod.DoNotUse
                || string.IsNullOrEmpty(rdp.GatewayHostname) || rdp.GatewayCredentialsSource != RDPGatewayCredentialsSource.UserPassword
                || !string.IsNullOrEmpty(rdp.GatewayUserName))
                return;

            rdp.GatewayUserName = ConnectionTypeManager.GetHostUserName(connection, false);
            rdp.GatewayDomain = ConnectionTypeManager.GetHostDomain(connection, false);
            rdp.GatewayPassword = ConnectionTypeManager.GetHostPassword(connection, CredentialResolveMode.NotResolve);
        }

        /// <summary>
        /// Routes an RDP session through the CyberArk PSM server of the linked PSM entry: the session
        /// opens on the PSM server with the PSM entry's credentials and asks it, as initial program, for
        /// the target account, host and connection component ("account@host;component").
        /// </summary>
        private static bool PrepareCyberArkPSMProxy(Connection connection, ConnectionConnectorDescriptor connectorDescriptor, VPNConnection vpnConnection, VPNTypeDescriptor vpnDescriptor)
        {
            if (connection.ConnectionType != ConnectionType.RDPConfigured)
            {
                UIManager.ShowErrorMessage(MsgResources.ThisEntryTypeIsNotSupported);
                return false;
            }

            var psmEntry = EngineCurrencyManager.DataSourceEngine.FindConnection(vpnConnection.ExistingSessionID);
            if (psmEntry == null)
            {
                UIManager.ShowErrorMessage(MsgResources.EntryNotFound);
                return false;
            }

            var psm = Prepare(psmEntry);
            var component = string.IsNullOrEmpty(psm.CyberArkPSM.Component) ? "PSM-RDP" : psm.CyberArkPSM.Component;
            connection.AlternateShell = string.Format("{0}@{1};{2}", ConnectionTypeManager.GetHostUserName(connection, false), connection.Host, component);
            connection.Host = string.IsNullOrEmpty(psm.CyberArkPSM.CyberArkServer) ? psm.Host : psm.CyberArkPSM.CyberArkServer;
            ConnectionTypeManager.SetHostUserName(connection, psm.HostUserName);
            ConnectionTypeManager.SetHostDomain(connection, psm.HostDomain);
            ConnectionTypeManager.SetHostPassword(connection, psm.HostPassword);
            return true;
        }

        /// <summary>
        /// Nothing to prepare on the loaded entries beyond dropping empty slots: the merge sorts and
        /// places them itself.
        /// </summary>
        private static Connection[] PrepareConnectionList(ConnectionEngine engine, Connection[] connectionList, bool isMerge = false)
        {
            return connectionList?.Where(c => c != null).ToArray();
        }

        /// <summary>
        /// An entry opened via a jump host (marked by PrepareOpenViaJump, or set to the jump server VPN)
        /// opens inside the jump host's session: that session is found among the opened ones, or opened,
        /// and handed back as the result; the entry is kept on the parameter for Jump.
        /// </summary>
        private static bool PrepareJumpConnection(Connection connection, OpenConnectionParameter parameter, out ConnectionResult jumpableConnectionResult)
        {
            jumpableConnectionResult = null;
            var jumpHost = connection.JumpCommand.IsJump ? connection.JumpCommand.ParentConnection
                : connection.VPN.Enabled && connection.VPN.Application == VPNApplication.JumpServer ? FindJumpHost(connection) : null;
            if (jumpHost == null)
                return false;

            jumpableConnectionResult = OpenedConnectionManager.Find(jumpHost.ID)?.ConnectionResult
                ?? OpenConnection(jumpHost, new OpenConnectionParameter(OpenConnectionMode.Embedded));
            parameter.Jump = connection;
            return true;
        }

        /// <summary>
        /// Sends the entry kept on the parameter to the jump host's embedded session, whose agent opens it.
        /// </summary>
        private static void Jump(OpenConnectionParameter parameter, ConnectionResult result)
        {
            if (parameter.Jump != null && result is EmbeddedConnectionResult embedded && EmbeddedViewService.GetEmbeddedView(embedded) is IJumpView view)
                view.Jump(parameter.Jump);
        }

        /// <summary>
        /// The entries to open through their jump host: a copy of each, marked with its jump host. An entry
        /// without one cancels the batch with a message.
        /// </summary>
        private static Connection[] PrepareOpenViaJump(Connection[] connectionList)
        {
            var result = new List<Connection>();
            foreach (var connection in connectionList)
            {
                var jumpHost = FindJumpHost(connection);
                if (jumpHost == null)
                {
                    UIManager.ShowErrorMessage(UIResources.lblOpenConnectionViaJumpNoJump);
                    return null;
                }

                var copy = connection.Copy();
                copy.JumpCommand.ParentConnection = jumpHost;
                result.Add(copy);
            }

            return result.ToArray();
        }
    }
}
