/*
 * Opens and closes macOS VPN services in one of two ways, chosen by the connection's
 * AppleVPNMethod. The private-API way runs a bundled RDM_Export helper with -connect or
 * -disconnect and double-quoted arguments. The other way builds a Python script that runs
 * osascript, telling System Events to connect or disconnect the named service, and can also type
 * the user name and password as keystrokes. Both open paths go through OpenProcessStartInfo and
 * ManageOutput to produce a VpnResult from the exit code, and both close paths go through
 * CloseProcessStartInfo. The escaping helpers prepare names and secrets for these command lines,
 * and HideSecrets masks the escaped forms when trace logging prints the arguments.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [VPNOpenerAttribute(VPNApplication.Apple, VPNApplicationSubType.Apple)]
    public class VPNAppleOpener : VPNOpener
    {
        public VPNAppleOpener()
        {
            
        }

        public override VPNApplication Application
        {
            get { return VPNApplication.Apple; }
        }

        /// <summary>
        /// Any AppleVPNMethod other than ApplePrivateAPI falls through to the osascript script
        /// path.
        /// </summary>
        public override bool Close(string vpnName, Connection vpn)
        {
            if ( vpn.VPN.AppleVPNMethod == AppleVPNMethod.ApplePrivateAPI)
            {
                return CloseApplePrivateAPI(vpnName, vpn);
            }
            
            return CloseHomemade(vpnName, vpn);

        }

        public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {
            if (vpn.VPN.AppleVPNMethod == AppleVPNMethod.ApplePrivateAPI)
            {
                return OpenApplePrivateAPI(vpn);
            }

            return OpenHomeMade(vpn);
        }

        /// <summary>
        /// Escapes backslashes before double quotes, so the backslash added in front of a quote is
        /// not doubled again: a"b\c becomes a\"b\\c. Null or empty input gives an empty string.
        /// </summary>
        private static string GetNormalizeString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            return str.Replace(@"\", @"\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Adds three layers of escaping, which Python, then the shell, then AppleScript strip off
        /// in turn. The first layer escapes for the AppleScript double-quoted string. The second
        /// turns ' into '\'' for the shell single-quoted argument. The third escapes for a Python
        /// single-quoted literal, with CR and LF written as \r and \n. Trace for O'k: it stays O'k,
        /// then becomes O'\''k, then becomes O\'\\\'\'k.
        /// </summary>
        private static string GetScriptString(string str)
        {
            var shellQuoted = GetNormalizeString(str).Replace("'", "'\\''");
            return shellQuoted.Replace(@"\", @"\\").Replace("'", @"\'").Replace("\r", @"\r").Replace("\n", @"\n");
        }

        /// <summary>
        /// Masks Password and Secret in all three forms they can take in the arguments:
        /// script-escaped, quote-escaped and raw. The escaped forms are replaced first, so a whole
        /// escaped occurrence becomes ****** at once. Empty secrets are skipped, and the user name
        /// is left visible.
        /// </summary>
        private static string HideSecrets(string arguments, VPNConnection vpnConnection)
        {
            foreach (var secret in new[] { vpnConnection.Password, vpnConnection.Secret })
            {
                if (!string.IsNullOrEmpty(secret))
                {
                    arguments = arguments.Replace(GetScriptString(secret), "******").Replace(GetNormalizeString(secret), "******").Replace(secret, "******");
                }
            }

            return arguments;
        }

        private bool CloseHomemade(string vpnName, Connection vpn)
        {
            var vpnConnection = vpn.VPN;

            var scriptApple = new StringBuilder();
            scriptApple.AppendLine(@"#!/usr/bin/env /usr/bin/python");
            scriptApple.AppendLine(@"# coding=utf-8");
            scriptApple.AppendLine(@"import subprocess");
            scriptApple.AppendLine(@"import sys");

            // The service name sits inside an AppleScript string, inside a shell single-quoted
            // argument, inside a Python literal, which is why GetScriptString is used here instead
            // of GetNormalizeString.
            scriptApple.AppendLine(string.Format(@"shellCMD = 'osascript -e \'tell application ""System Events"" to disconnect \""{0}\""\''", GetScriptString(vpnName)));

            scriptApple.AppendLine(@"ret = subprocess.call(shellCMD, shell=True)");
            scriptApple.AppendLine(@"sys.exit(ret)");
            scriptApple.AppendLine(@"sys.exit(ret)");

            var process = new ProcessStartInfo();
            process.FileName = @"/usr/bin/python";
            // The whole generated script text is passed as the argument string to /usr/bin/python.
            process.Arguments = scriptApple.ToString();
            process.UseShellExecute = true;

            // IgnoreErrorCode becomes forceExit, so when it is set the close reports success
            // whatever the exit code is.
            return CloseProcessStartInfo(process, vpnConnection.IgnoreErrorCode);
        }

        private VpnResult OpenHomeMade(Connection vpn)
        {
            var vpnConnection = vpn.VPN;

            var name = vpnConnection.AppleVPNName;
            // AutofillDelay is in milliseconds and is turned into seconds for the AppleScript
            // timeout: 2500 gives 2.5.
            var delay = (double)vpnConnection.AutofillDelay / 1000;
            var user = vpnConnection.UserName;
            var password = vpnConnection.Password;

            var scriptApple = new StringBuilder();
            scriptApple.AppendLine(@"#!/usr/bin/env /usr/bin/python");
            scriptApple.AppendLine(@"# coding=utf-8");

            scriptApple.AppendLine(string.Format(@"shellCMD = 'osascript -e \'tell application ""System Events"" to connect \""{0}\""\''", GetScriptString(name)));
            // Output is discarded, and the shell exits with osascript's status, which the Python
            // script passes on through sys.exit.
            scriptApple.AppendLine(@"shellCMD = shellCMD + ' > /dev/null 2>&1; exit $?'");
            scriptApple.AppendLine(@"import subprocess");
            scriptApple.AppendLine(@"import sys");

            // The keystroke option works by rewriting shellCMD with Python string replaces at run
            // time, not by building a separate command.
            if (vpnConnection.SendCredentialsThroughKeystrokes)
            {
                var sendUserName = !string.IsNullOrEmpty(user);
                // Whenever a user name is sent, the password step is added too, even if the
                // password is empty.
                var sendPassword = !(string.IsNullOrEmpty(password)) || sendUserName;

                if (sendUserName || sendPassword)
                {
                    // InvariantCulture keeps the decimal point as '.', so the timeout reads 2.5
                    // rather than a culture-specific 2,5.
                    scriptApple.AppendLine(string.Format(CultureInfo.InvariantCulture, @"shellCMD = shellCMD.replace('connect', 'connect with timeout {0} seconds')", delay));
                    scriptApple.AppendLine(@"#!/usr/bin/env /usr/bin/python");

                    if (sendUserName)
                    {
                        // After the marker text, inserts a delay, a key code and a keystroke that
                        // types the escaped user name.
                        scriptApple.AppendLine(string.Format(@"shellCMD = shellCMD.replace('\'), ', '\'), \'delay""25"",\'key code 48, \'keystroke \""{0}\""\', ')", GetScriptString(user)));
                        // Turns the -e argument into a list that starts with activate, so the
                        // keystroke items that follow join that list.
                        scriptApple.AppendLine(@"shellCMD = shellCMD.replace('-e', '-e [\'activate\',')");
                    }

                    // The password keystroke is inserted after the user name step, using the same
                    // marker.
                    scriptApple.AppendLine(string.Format(@"shellCMD = shellCMD.replace('\'), ', '\'), \'delay""25"",\'key code 48, \'keystroke \""{0}\""\', ')", GetScriptString(password)));
                    // Closes the list with a final key code after the last keystroke.
                    scriptApple.AppendLine(@"shellCMD = shellCMD.replace('\'); end tell', '\'), \'key code 36\']); end tell')");
                }
            }

            scriptApple.AppendLine(@"ret = subprocess.call(shellCMD, shell=True)");
            scriptApple.AppendLine(@"sys.exit(ret)");

            var process = new ProcessStartInfo();
            process.FileName = @"/usr/bin/python";
            process.Arguments = scriptApple.ToString();
            process.UseShellExecute = true;

            // ShowConsoleError is passed on as the redirect-output flag.
            return OpenProcessStartInfo(process, vpnConnection.ShowConsoleError, vpn, vpnConnection, name);

        }

        /// <summary>
        /// Sleeps 200 ms, starts the process and waits up to 10000 ms. With forceExit the result is
        /// true even on a timeout or a nonzero code. Otherwise it needs both an exit within the
        /// wait and exit code 0. Any exception is logged, shows an error message and returns false.
        /// </summary>
        private bool CloseProcessStartInfo(ProcessStartInfo process, bool forceExit)
        {
            bool bRet = false;
            try
            {
                if (OptionService.IsDebugLevel(DebugLevel.Trace))
                {
                    LogManager.LogInfo(String.Format(Properties.Resources.VPNService_CloseVPNConnection, process.FileName, process.Arguments));
                }

                Kernel.UIService.ShowWaitProgress(MsgResources.ClosingVPNConnection, delegate ()
                {
                    Kernel.UIService.Sleep(200);
                    using (var proc = Process.Start(process))
                    {
                        var bTest = proc.WaitForExit(10000);

                        if (forceExit)
                        {
                            bRet = true;
                        }
                        else
                        {
                            bRet = bTest && proc.ExitCode == 0;
                        }
                    }

                }, null);

                return bRet;
            }
            catch (Exception ex)
            {
                LogManager.LogInfo(ex.ToString());
                var msg = Kernel.UIService.ShowErrorMessage(MsgResources.UnableToDisconnectVPN);
                return false;
            }
        }


        /// <summary>
        /// The helper is created outside the progress delegate so ManageOutput can read its process
        /// and message afterwards. When an exception occurs, the error message includes the full
        /// arguments only at trace level, and only the program path otherwise. A failed VpnResult
        /// is then returned.
        /// </summary>
        private VpnResult OpenProcessStartInfo(ProcessStartInfo process, bool redirect, Connection realVPN, VPNConnection vpnConnection, string name)
        {
            try
            {
                var helper = new StartProcessHelper(process);

                Kernel.UIService.ShowWaitProgress(MsgResources.OpeningVPNConnection, delegate ()
                {

                    Kernel.UIService.Sleep(200);

                    if (OptionService.IsDebugLevel(DebugLevel.Trace))
                    {
                        LogManager.LogInfo(String.Format(Properties.Resources.VPNService_OpenVPNConnection, process.FileName, HideSecrets(process.Arguments, vpnConnection)));
                    }

                    // Sets the helper's wait to 30000 before starting.
                    helper.WaitForExit = 30000;
                    helper.RedirectOutput = redirect;
                    var proc = helper.Start();

                }, null);

                return ManageOutput(realVPN, vpnConnection, helper, name);

            }
            catch (Exception ex)
            {
                LogManager.LogInfo(ex.ToString());

                if (OptionService.IsDebugLevel(DebugLevel.Trace))
                {
                    Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.UnableToConnectToTheVPNWithYX, process.FileName, process.Arguments));
                }
                else
                {
                    Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.UnableToConnectVPNWithParameter, process.FileName));
                } 
            }

            return new VpnResult(realVPN, realVPN, name, false, null, Application, ApplicationSubType);
        }

        /// <summary>
        /// The error code stays 0, and the result counts as success, when IgnoreErrorCode is set,
        /// when there is no process, or when it has not exited. A nonzero code shows an error only
        /// if the helper captured a message. For example, exit code 1 with message X shows X, a new
        /// line and Code:1, and returns success false.
        /// </summary>
        private VpnResult ManageOutput(Connection vpn, VPNConnection vpnConnection, StartProcessHelper helper, string name)
        {
            int errorCode = 0;
            if (!vpnConnection.IgnoreErrorCode)
            {
                if (helper.Process != null)
                {
                    if (BusinessHelper.HasExited(helper.Process))
                    {
                        errorCode = helper.Process.ExitCode;
                    }
                }
            }

            if (errorCode != 0)
            {
                if (!string.IsNullOrEmpty(helper.Message))
                {
                    var msg = Kernel.UIService.ShowErrorMessage(helper.Message + Environment.NewLine + UIResources.lblCode + ":" + errorCode);
                }
            }

            return new VpnResult(vpn, vpn, name, errorCode == 0, null, Application, ApplicationSubType);
        }

        /// <summary>
        /// Runs the bundled helper with -disconnect and the quote-escaped service name, under the
        /// same close rules as the script path.
        /// </summary>
        private bool CloseApplePrivateAPI(string vpnName, Connection vpn)
        {
            var process = new ProcessStartInfo();
            process.FileName = @"/Library/Application Support/Daldevel/RemoteDesktopManager/RemoteDesktopManagerVPN.app/Contents/MacOS/RDM_Export";
            process.Arguments = $"-disconnect \"{GetNormalizeString(vpnName)}\"";
            process.UseShellExecute = true;

            return CloseProcessStartInfo(process, vpn.VPN.IgnoreErrorCode);
        }

        /// <summary>
        /// Appends -username, -password and -shared_secret only for values that are non-empty, each
        /// one quote-escaped. For example, name Office and user bob with no password or secret give
        /// -connect "Office" -username "bob".
        /// </summary>
        private VpnResult OpenApplePrivateAPI(Connection vpn)
        {
            var vpnConnection = vpn.VPN;

            var name = vpnConnection.AppleVPNName;
            var user = vpnConnection.UserName;
            var password = vpnConnection.Password;
            var secret = vpnConnection.Secret;


            var args = $"-connect \"{GetNormalizeString(name)}\"";
            if (!string.IsNullOrEmpty(user))
            {
                args += $" -username \"{GetNormalizeString(user)}\"";
            }

            if (!string.IsNullOrEmpty(password))
            {
                args += $" -password \"{GetNormalizeString(password)}\"";
            }

            if (!string.IsNullOrEmpty(secret))
            {
                args += $" -shared_secret \"{GetNormalizeString(secret)}\"";
            }

            var process = new ProcessStartInfo();
            process.FileName = @"/Library/Application Support/Daldevel/RemoteDesktopManager/RemoteDesktopManagerVPN.app/Contents/MacOS/RDM_Export";
            process.Arguments = args;
            process.UseShellExecute = true;

            return OpenProcessStartInfo(process, vpnConnection.ShowConsoleError, vpn, vpnConnection, name);
        }
    }
}
