/*
 * Starts an SSL VPN client by launching the SRAProtocolHandler application with a sonicvpn-connect
 * URI built from the connection's Sonic fields, and stops it by running killall NeoAgent. Open
 * reports success as soon as the process starts, and no exit code is read anywhere in this class.
 * Failures are logged and shown to the user, and a missing handler makes Open return null.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [VPNOpenerAttribute(VPNApplication.SonicWallVPNSSLApp, VPNApplicationSubType.SonicWallVPNSSLApp)]
    public class VPNSonicWallOpener : VPNOpener
    {
        public VPNSonicWallOpener()
        {

        }

        public override VPNApplication Application
        {
            get { return VPNApplication.SonicWallVPNSSLApp; }
        }

        /// <summary>
        /// Ends every process named NeoAgent, whichever VPN is passed in. Returns true once killall
        /// has started, without waiting, and false with an error message if starting it throws.
        /// </summary>
        public override bool Close(string vpnName, Connection vpn)
        {
            var process = new ProcessStartInfo();
            try
            {
                process.FileName = @"killall";
                process.Arguments = @"NeoAgent";
                process.UseShellExecute = true;

                if (OptionService.IsDebugLevel(DebugLevel.Trace))
                {
                    LogManager.LogInfo(String.Format(Properties.Resources.VPNService_CloseVPNConnection, process.FileName, process.Arguments));
                }

                Process.Start(process);
                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogInfo(ex.ToString());
                var msg = Kernel.UIService.ShowErrorMessage(Kernel.LocalizationService.UnableToDisconnectSonicWallVPN);
                return false;
            }
        }

        public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {
            var vpnConnection = vpn.VPN;

            var program = Kernel.InstallationPathService.GetFullPathForApplication("SRAProtocolHandler");

            // An empty lookup result, or one that contains the text "not a registered
            // application.", counts as not installed, and Open returns null.
            if (string.IsNullOrWhiteSpace(program) || program.Contains("not a registered application."))
            {
                var msg = Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, "SRAProtocolHandler"));
                return null;
            }

            // The display name is the profile when one is set, otherwise the server.
            var name = string.IsNullOrEmpty(vpnConnection.SonicProfile) ? vpnConnection.SonicServer : vpnConnection.SonicProfile;

            var args = string.Empty;

            if (!string.IsNullOrEmpty(vpnConnection.SonicProfile))
            {
                args += @"&profile=" + vpnConnection.SonicProfile;
            }

            // Each later field gets a leading & only when args already holds something. For
            // example, server gw and user bob with no profile give server=gw&username=bob.
            if (!string.IsNullOrEmpty(vpnConnection.SonicServer))
            {
                if (!string.IsNullOrEmpty(args))
                {
                    args += "&";
                }

                args += @"server=" + vpnConnection.SonicServer;
            }

            if (!string.IsNullOrEmpty(vpnConnection.SonicUserName))
            {
                if (!string.IsNullOrEmpty(args))
                {
                    args += "&";
                }

                args += @"username=" + vpnConnection.SonicUserName;
            }

            if (!string.IsNullOrEmpty(vpnConnection.SonicPassword))
            {
                if (!string.IsNullOrEmpty(args))
                {
                    args += "&";
                }

                // Only the password is URI-escaped here; the other fields are appended as they
                // are.
                args += @"password=" + Uri.EscapeDataString(vpnConnection.SonicPassword);
            }

            if (!string.IsNullOrEmpty(vpnConnection.SonicRealm))
            {
                if (!string.IsNullOrEmpty(args))
                {
                    args += "&";
                }

                args += @"realm=" + vpnConnection.SonicRealm;
            }

            if (!string.IsNullOrEmpty(vpnConnection.SonicDomain))
            {
                if (!string.IsNullOrEmpty(args))
                {
                    args += "&";
                }

                args += @"domain=" + vpnConnection.SonicDomain;
            }

            Uri uri = new Uri(@"sonicvpn-connect://start.sonicwall.com?" + args);

            var process = new ProcessStartInfo();
            try
            {
                process.FileName = program;
                // The handler receives the URI's AbsoluteUri as its single argument.
                process.Arguments = uri.AbsoluteUri;
                process.UseShellExecute = true;

                if (OptionService.IsDebugLevel(DebugLevel.Trace))
                {
                    var log = string.Format(Properties.Resources.VPNService_OpenVPNConnection, process.FileName, process.Arguments);
                    if (!string.IsNullOrEmpty(vpnConnection.SonicPassword))
                    {
                        // The escaped password is masked because that is the form the URI
                        // contains.
                        LogManager.LogInfo(log.Replace(Uri.EscapeDataString(vpnConnection.SonicPassword), "******"));
                    }
                    else
                    {
                        LogManager.LogInfo(log);
                    }
                }

                var proc = Process.Start(process);
                // Success is returned without waiting for the handler process.
                return new VpnResult(vpn, vpn, name, true, null, Application, ApplicationSubType);
            }
            catch (Exception ex)
            {
                LogManager.LogInfo(ex.ToString());

                // At trace level the error message shows the full URI argument; otherwise it shows
                // a generic message.
                if (OptionService.IsDebugLevel(DebugLevel.Trace))
                {
                    var msg = Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.UnableToConnectToTheSonicWallVPNX, process.Arguments));
                }
                else
                {
                    var msg = Kernel.UIService.ShowErrorMessage(Kernel.LocalizationService.UnableToConnectSonicWallVPN);
                }
            }

            return new VpnResult(vpn, vpn, name, false, null, Application, ApplicationSubType);
        }
    }
}
