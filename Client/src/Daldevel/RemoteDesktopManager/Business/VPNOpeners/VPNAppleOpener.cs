/*
 * Opens and closes macOS VPN connections in one of two ways, chosen per connection by
 * AppleVPNMethod. The ApiManager way calls AppleVPNManager to start or stop the service,
 * optionally followed by an AppleScript that types the stored credentials. Any other value
 * launches /usr/bin/scutil with the service name and credentials as quoted arguments. Open and
 * Close only dispatch: the scutil open path goes through StartAppWithResult and BuildVpnResult,
 * which turn the process exit code into a VpnResult, while the scutil close path goes through
 * StartApp, which returns a bool. Every quoted value passes through AddBackslashToQuotes first.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using System;
using System.Diagnostics;
using System.Text;
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(AppleVPNTypeDescriptor))]
    public class VPNAppleOpener: VPNOpener
    {
        public VPNAppleOpener()
        {
        }

        public override VPNApplication Application
        {
            get { return VPNApplication.AppleVPN; }
        }


        /// <summary>
        /// Every AppleVPNMethod value other than ApiManager takes the scutil path, so a newly added
        /// method value lands there unless it is handled here.
        /// </summary>
        public override bool Close(string vpnName, Connection vpn)
        {
            if (vpn.VPN.AppleVPNMethod == AppleVPNMethod.ApiManager)
            {
                return this.CloseVpnApiManager(vpnName, vpn);
            }
            else
            {
                return this.CloseVpnNetworkPolicyServer(vpnName, vpn);
            }
        }

        /// <summary>
        /// Uses the same dispatch as Close; neither open path reads the parameter argument.
        /// </summary>
        public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {

           
            if (vpn.VPN.AppleVPNMethod == AppleVPNMethod.ApiManager)
            {
                return this.OpenVpnApiManager(vpn);
            }
            else
            {
                return this.OpenVpnNetworkPolicyServer(vpn);
            }
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped; in the reverse order the backslash
        /// added before each quote would itself be doubled. For example, a"b\ becomes a\"b\\. Null
        /// and empty input both give an empty string.
        /// </summary>
        private static string AddBackslashToQuotes(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Always reports true, whatever StopService does.
        /// </summary>
        private bool CloseVpnApiManager(string vpnName, Connection vpn)
        {
            AppleVPNManager.StopService(vpnName);

            return true;
        }

        /// <summary>
        /// Starts the service named by AppleVPNName. When SendCredentialsThroughKeystrokes is set
        /// and a user name or password exists, it then runs a System Events script that waits and
        /// types them into the frontmost window.
        /// </summary>
        private VpnResult OpenVpnApiManager(Connection vpn)
        {
            VPNConnection vpnConnection = vpn.VPN;
            string vpnName = vpnConnection.AppleVPNName;
            AppleVPNManager.StartService(vpnName);

            // AutofillDelay is held in milliseconds and converted to seconds for the script's wait
            // line, so 1500 becomes 1.5.
            double delay = vpnConnection.AutofillDelay / 1000.0;

            string user = vpnConnection.UserName;
            string pass = vpnConnection.Password;

            if (vpnConnection.SendCredentialsThroughKeystrokes)
            {
                var stringBuilder = new StringBuilder();

                bool canSendUser = !string.IsNullOrEmpty(user);
                bool canSendPass = !string.IsNullOrEmpty(pass);

                bool canSend = canSendPass || canSendUser;
                if (canSendUser || canSend)
                {
                    // With user bob and password p, the script is: wait, tell System Events,
                    // keystroke "bob", tab, keystroke "p", return, end tell.
                    stringBuilder.AppendLine(string.Format("wait {0}", delay));
                    stringBuilder.AppendLine("tell application \"System Events\"");

                    if (canSendUser)
                    {
                        stringBuilder.AppendLine("\tkeystroke \"" + AddBackslashToQuotes(user) + "\"");
                        stringBuilder.AppendLine("\tkeystroke tab");
                    }

                    // Written whenever the block runs, so an empty password types an empty string
                    // before return.
                    stringBuilder.AppendLine("\tkeystroke \"" + AddBackslashToQuotes(pass) + "\"");
                    stringBuilder.AppendLine("\tkeystroke return");

                    stringBuilder.AppendLine("end tell");

                    NSDictionary errorInfo;
                    NSAppleEventDescriptor result =
                        new NSAppleScript(stringBuilder.ToString()).ExecuteAndReturnError(out errorInfo);

                    // A script error is shown to the user, but the method still returns a
                    // successful result below.
                    if (errorInfo != null)
                    {
                        var error = new AppleScriptError(errorInfo);
                        var result1 = Kernel.UIService.ShowErrorMessage(error.BriefMessage);
                    }
                }
            }

            // Success is reported once StartService returns; the tunnel state itself is not
            // checked.
            return new VpnResult(vpn, vpn, vpnName, true, null, this.Application, this.ApplicationSubType);
        }

        /// <summary>
        /// Used by the scutil close path. It runs the process inside the "closing" wait progress,
        /// waits up to 10 seconds, and counts a zero exit code as success, or any outcome when
        /// ignoreErrorCode is set. Exceptions are logged, shown as UnableToDisconnectVPN and give
        /// false.
        /// </summary>
        private bool StartApp(ProcessStartInfo processInfo, bool ignoreErrorCode)
        {
            try
            {
                bool result = false;

                if (OptionService.IsDebugLevel(DebugLevel.Debug))
                {
                    LogManager.LogInfo(string.Format("Trying to start: {0}, arguments: {1}", processInfo.FileName, processInfo.Arguments));
                }
                Kernel.UIService.ShowWaitProgress(MsgResources.ClosingVPNConnection, new Action(
                    () =>
                {
                    // Pauses 200 ms before the process starts.
                    Kernel.UIService.Sleep(200);
                    using (var process = System.Diagnostics.Process.Start(processInfo))
                    {
                    bool exited = process.WaitForExit(10000);
                    if (ignoreErrorCode)
                    {
                        result = true;
                    }
                    else
                    {
                        result = process.ExitCode == 0;
                    }
                    }

                }));
                return result;

            }
            catch (Exception ex)
            {
                LogManager.LogInfo(ex.ToString());
                Kernel.UIService.ShowErrorMessage(MsgResources.UnableToDisconnectVPN);
                return false;
            }

        }

        /// <summary>
        /// Used by the scutil open path. The progress action starts the process through
        /// StartProcessHelper with a 30-second exit wait. The flag passed in, which is
        /// ShowConsoleError from the caller, sets RedirectOutput. The helper's state afterwards is
        /// read by BuildVpnResult.
        /// </summary>
        private VpnResult StartAppWithResult(ProcessStartInfo processInfo, bool ignoreErrorCode, Connection connection, VPNConnection vPNConnection,
            string vpnName)
        {
            try
            {
                StartProcessHelper startProcessHelper = new StartProcessHelper(processInfo);

                Kernel.UIService.ShowWaitProgress(MsgResources.OpeningVPNConnection, new Action(
                    () =>
                {
                    Kernel.UIService.Sleep(200);
                    if (OptionService.IsDebugLevel(DebugLevel.Debug))
                    {
                        LogManager.LogInfo(string.Format("Trying to start: {0}", processInfo.FileName));
                    }
                    startProcessHelper.WaitForExit = 30 * 1000;
                    startProcessHelper.RedirectOutput = ignoreErrorCode;
                    Process process = startProcessHelper.Start();
                }));
                return this.BuildVpnResult(connection, vPNConnection, startProcessHelper, vpnName);
            }
            catch (Exception ex)
            {
                LogManager.LogInfo(ex.ToString());
                // In debug mode the message shows both the file name and the full argument string;
                // otherwise it shows only the file name.
                if (OptionService.IsDebugLevel(DebugLevel.Debug))
                {
                    Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.UnableToConnectToTheVPNWithYX, processInfo.FileName, processInfo.Arguments));
                }
                else
                {
                    Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.UnableToConnectVPNWithParameter, processInfo.FileName));
                }

            }
            // Reached only after an exception, and always reports failure.
            return new VpnResult(connection, connection, vpnName, false, null, this.Application, this.ApplicationSubType);
        }

        /// <summary>
        /// The exit code is read only when the connection's IgnoreErrorCode is false and the
        /// process exists and has exited; otherwise it stays 0 and the result succeeds. For exit
        /// code 2 with helper message "x", the user sees "x", the code label and "2", and the
        /// result fails. A nonzero code with an empty message fails silently.
        /// </summary>
        private VpnResult BuildVpnResult(Connection connection, VPNConnection vpnConnection, StartProcessHelper startProcessHelper, string vpnName)
        {
            int errorCode = 0;

            if (!vpnConnection.IgnoreErrorCode)
            {
                if (startProcessHelper.Process != null)
                {
                    if (startProcessHelper.Process.HasExited)
                    {
                        errorCode = startProcessHelper.Process.ExitCode;
                    }
                }
            }

            if (errorCode != 0)
            {
                if (!string.IsNullOrEmpty(startProcessHelper.Message))
                {
                    Kernel.UIService.ShowErrorMessage(startProcessHelper.Message + " " + UIResources.lblCode + " " + errorCode.ToString());
                }
            }
            return new VpnResult(connection, connection, vpnName, errorCode == 0, null, this.Application, this.ApplicationSubType);
        }

        /// <summary>
        /// Runs scutil with "disconnect" and the escaped, quoted name; IgnoreErrorCode decides
        /// whether the exit code matters.
        /// </summary>
        private bool CloseVpnNetworkPolicyServer(string vpnName, Connection vpn)
        {
            VPNConnection vpnConnection = vpn.VPN;

            string user = vpnConnection.UserName;
            string pass = vpnConnection.Password;
            string secret = vpnConnection.Secret;

            string arguments = "disconnect \"" + AddBackslashToQuotes(vpnName) + "\"";
            ProcessStartInfo processInfo = new ProcessStartInfo();
            processInfo.FileName = "/usr/bin/scutil";
            processInfo.Arguments = arguments;
            processInfo.UseShellExecute = true;

            return this.StartApp(processInfo, vpnConnection.IgnoreErrorCode);
        }

        private VpnResult OpenVpnNetworkPolicyServer(Connection vpn)
        {
            VPNConnection vpnConnection = vpn.VPN;
            string vpnName = vpnConnection.AppleVPNName;
            string user = vpnConnection.UserName;
            string pass = vpnConnection.Password;
            string secret = vpnConnection.Secret;

            // With name My VPN and user bob, the arguments become start "My VPN" --user "bob". The
            // password and secret options are appended the same way, each only when it is
            // non-empty.
            string arguments = "start \"" + AddBackslashToQuotes(vpnName) + "\"";

            if (!string.IsNullOrEmpty(user))
            {
                arguments += " --user \"" + AddBackslashToQuotes(user) + "\"";
            }
            if (!string.IsNullOrEmpty(pass))
            {
                arguments += " --password \"" + AddBackslashToQuotes(pass) + "\"";
            }
            if (!string.IsNullOrEmpty(secret))
            {
                arguments += " --secret \"" + AddBackslashToQuotes(secret) + "\"";
            }

            ProcessStartInfo processInfo = new ProcessStartInfo();
            processInfo.FileName = "/usr/bin/scutil";
            processInfo.Arguments = arguments;
            processInfo.UseShellExecute = true;

            // ShowConsoleError, not IgnoreErrorCode, is passed as the flag; BuildVpnResult reads
            // IgnoreErrorCode from the connection itself.
            return this.StartAppWithResult(processInfo, vpnConnection.ShowConsoleError, vpn, vpnConnection, vpnName);
        }
    }
}
