using Client;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(SonicWallVPNTypeDescriptor))]

    public class VPNSonicWallOpener : VPNOpener
    {
        
        public VPNSonicWallOpener()
        {
        }

        public override VPNApplication Application
        {
            get { return VPNApplication.SonicWall; }
        }

        public override bool Close(string vpnName, Connection vpn)
        {

            ProcessStartInfo processInfo = new ProcessStartInfo();
            try
            {
                processInfo.FileName = "open";
                // The disconnect=1 query asks the handler to disconnect; no profile or server is
                // named.
                processInfo.Arguments = "sonicwall://com.sonicwall.GVCLauncher/protocolHandler/?disconnect=1";
                processInfo.UseShellExecute = true;

                if (OptionService.IsDebugLevel(DebugLevel.Debug))
                {
                    LogManager.LogInfo(String.Format("Trying to start: {0}, arguments: {1}", processInfo.FileName, processInfo.Arguments));
                }
                // Not waited on, so the method returns true as soon as open is launched.
                Process process = System.Diagnostics.Process.Start(processInfo);

                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogInfo(ex.ToString());
                UIService.ShowErrorMessage(LocalizationService.UnableToDisconnectSonicWallVPN);
                return false;
            }
        }

        public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {
            VPNConnection vpnConnection = vpn.VPN;

            // The handler URL itself is looked up, not an executable path.
            string file = InstallationPathService.GetFullPathForApplication("sonicwall://com.sonicwall.GVCLauncher/protocolHandler/");

            // A null, blank or "Program Not Found" lookup means the handler is missing. This path
            // returns null rather than a failed VpnResult, so callers must handle null.
            if (string.IsNullOrWhiteSpace(file) || file.Contains("Program Not Found"))
            {
                UIService.ShowErrorMessage(String.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, "sonicwall://com.sonicwall.GVCLauncher/protocolHandler/"));
                return null;
            }

            // The profile names the VPN when set, otherwise the server; with no profile and server
            // gw1 the name is gw1.
            string vpnName = string.IsNullOrEmpty(vpnConnection.SonicProfile) ? vpnConnection.SonicServer : vpnConnection.SonicProfile;;

            string parameters = string.Empty;
            // Each non-empty field is appended as key=value, with the separator added only when
            // something precedes it. Values other than the password are concatenated without
            // escaping, so Uri processing below decides how special characters appear.
            if (!string.IsNullOrEmpty(vpnConnection.SonicProfile))
            {
                parameters += "profile=" + vpnConnection.SonicProfile;
            }

            if (!string.IsNullOrEmpty(vpnConnection.SonicServer))
            {
                if (!string.IsNullOrEmpty(parameters))
                {
                    parameters += "&amp";
                }
                parameters += "server=" + vpnConnection.SonicServer;
            }
            if (!string.IsNullOrEmpty(vpnConnection.SonicUserName))
            {
                if (!string.IsNullOrEmpty(parameters))
                {
                    parameters += "&amp";
                }
                parameters += "user=" + vpnConnection.SonicUserName;
            }
            if (!string.IsNullOrEmpty(vpnConnection.SonicPassword))
            {
                if (!string.IsNullOrEmpty(parameters))
                {
                    parameters += "&amp";
                }
                // Only the password is escaped with EscapeDataString, so a&b is sent as a%26b and
                // its characters cannot split the query.
                parameters += "password=" + Uri.EscapeDataString(vpnConnection.SonicPassword);
            }
            if (!string.IsNullOrEmpty(vpnConnection.SonicRealm))
            {
                if (!string.IsNullOrEmpty(parameters))
                {
                    parameters += "&amp";
                }
                parameters += "realm=" + vpnConnection.SonicRealm;
            }
            if (!string.IsNullOrEmpty(vpnConnection.SonicDomain))
            {
                if (!string.IsNullOrEmpty(parameters))
                {
                    parameters += "&amp";
                }
                parameters += "domain=" + vpnConnection.SonicDomain;
            }

            Uri arguments = new Uri("sonicwall://com.sonicwall.GVCLauncher/protocolHandler/?" + parameters);

            ProcessStartInfo processInfo = new ProcessStartInfo();
            try
            {
                processInfo.FileName = "open";
                // AbsoluteUri gives the escaped text of the URI as the single argument to open.
                processInfo.Arguments = arguments.AbsoluteUri;
                processInfo.UseShellExecute = true;

                if (OptionService.IsDebugLevel(DebugLevel.Debug))
                {
                    string message = String.Format("Trying to start: {0}, arguments: {1}", processInfo.FileName, processInfo.Arguments);
                    if (!string.IsNullOrEmpty(vpnConnection.SonicPassword))
                    {
                        // The password is masked in its escaped form because that is how it
                        // appears in the arguments.
                        LogManager.LogInfo(message.Replace(Uri.EscapeDataString(vpnConnection.SonicPassword), "****"));
                    }
                    else
                    {
                        LogManager.LogInfo(message);
                    }
                }
                Process process = System.Diagnostics.Process.Start(processInfo);

                // Success means only that open was launched; the client's own connection result is
                // not observed.
                return new VpnResult(vpn, vpn, vpnName, true, null, this.Application, this.ApplicationSubType);
            }
            catch (Exception ex)
            {
                LogManager.LogInfo(ex.ToString());
                if (OptionService.IsDebugLevel(DebugLevel.Debug))
                {
                    // The debug message includes the full URL arguments; the plain message names
                    // no arguments.
                    UIService.ShowErrorMessage(string.Format(MsgResources.UnableToConnectToTheSonicWallVPNX, processInfo.Arguments));
                }
                else
                {
                    UIService.ShowErrorMessage(LocalizationService.UnableToConnectSonicWallVPN);
                }

            }
            // Reached only when starting open throws.
            return new VpnResult(vpn, vpn, vpnName, false, null, this.Application, this.ApplicationSubType);
        }
    }
}
