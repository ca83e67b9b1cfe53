/*
 * Opens and closes a Tailscale VPN by running the Tailscale command-line program with "up" or
 * "down". Both paths first find the executable. They prefer a fixed app bundle path and fall back
 * to asking `which`. Open also runs "status --json" and refuses to connect when the backend
 * reports it needs a login. The commands run inside a wait-progress callback after a 200 ms sleep.
 * Close waits up to ten seconds for "down", while Open launches "up" without waiting for it.
 * Failures are logged and shown as error messages instead of being thrown.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    /// <summary>
    /// Links this opener to the Tailscale VPN type descriptor.
    /// </summary>
    [OpenerForVPNTypeDescriptor(typeof(TailscaleVPNTypeDescriptor))]
    public class VPNTailscaleOpener : VPNOpener
    {
        public override VPNApplication Application => VPNApplication.Tailscale;

        // App Store path and standalone command name (resolved via which)
        private const string TAILSCALE_APP_STORE_PATH = "/Applications/Tailscale.app/Contents/MacOS/Tailscale";
        /// <summary>
        /// Bare command name that is looked up on PATH with `which` when the app bundle path does
        /// not exist.
        /// </summary>
        private const string TAILSCALE_STANDALONE_COMMAND = "tailscale";

        /// <summary>
        /// Runs "down"; vpnName and vpn are not used. Returns false only when the executable is
        /// missing or an exception escapes; the exit code of "down" is never checked.
        /// </summary>
        public override bool Close(string vpnName, Connection vpn)
        {
            try
            {
                var tailscaleExecutable = GetTailscaleExecutable();
                if (tailscaleExecutable == null)
                {
                    UIService.ShowErrorMessage(string.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, "Tailscale"), false);
                    return false;
                }

                var processStartInfo = new System.Diagnostics.ProcessStartInfo()
                {
                    CreateNoWindow = true,
                    FileName = tailscaleExecutable,
                    Arguments = "down",
                    UseShellExecute = false,
                };

                // The exact command line is logged only at full debug level.
                if (OptionService.IsDebugLevel(DebugLevel.Full))
                {
                    LogManager.LogInfo($"Closing Tailscale VPN with command line: {processStartInfo.FileName} {processStartInfo.Arguments}");
                }

                UIService.ShowWaitProgress(MsgResources.ClosingTailscaleVPNConnection + "...", delegate
                {
                    UIService.Sleep(200);
                    using var p = System.Diagnostics.Process.Start(processStartInfo);

                    // Wait for process to finish
                    p?.WaitForExit(10000);
                }, null);

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from finding or starting the process land here, so the caller sees
                // false rather than an exception.
                LogManager.LogInfo(ex.ToString());
                UIService.ShowErrorMessage(MsgResources.UnableToDisconnectTailscaleVPN, false);
                return false;
            }
        }

        /// <summary>
        /// Returns null when no executable is found, and a failed VpnResult when not logged in or
        /// on an exception. A successful result only means "up" was launched, not that the tunnel
        /// is connected; parameter is not used.
        /// </summary>
        public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {
            var connection = vpn.VPN;
            var sessionTabId = StaticResources.Tailscale;

            // Declared before the try so the catch can show its Arguments in the full-debug error
            // message; if the failure comes before Arguments is set, that text is empty.
            var processStartInfo = new System.Diagnostics.ProcessStartInfo();

            try
            {
                var filename = GetTailscaleExecutable();
                if (filename == null)
                {
                    UIService.ShowErrorMessage(string.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, "Tailscale"), false);
                    return null;
                }

                // Without this check, "up" would be launched with no usable session; a failed
                // status query also counts as not logged in.
                if (!IsLoggedIn(filename))
                {
                    UIService.ShowErrorMessage(MsgResources.UnableToConnectTailscaleVPNPleaseAuthenticate, false);
                    return new VpnResult(vpn, vpn, sessionTabId, false, null, Application, ApplicationSubType, false);
                }

                var args = "up";

                // For example, an additional parameter of "--accept-routes" gives the arguments
                // "up --accept-routes".
                if (!string.IsNullOrEmpty(connection.TailscaleAdditionalParameter))
                {
                    args += " " + connection.TailscaleAdditionalParameter;
                }

                processStartInfo.FileName = filename;
                processStartInfo.Arguments = args;
                processStartInfo.UseShellExecute = false;

                UIService.ShowWaitProgress(MsgResources.OpeningTailscaleVPNConnection, delegate
                {
                    UIService.Sleep(200);

                    if (OptionService.IsDebugLevel(DebugLevel.Full))
                    {
                        LogManager.LogInfo($"Opening Tailscale VPN with command line: {processStartInfo.FileName} {processStartInfo.Arguments}");
                    }

                    // The process is disposed right away, so Open never waits for "up" or sees its
                    // exit code.
                    System.Diagnostics.Process.Start(processStartInfo)?.Dispose();
                }, null);

                return new VpnResult(vpn, vpn, sessionTabId, true, null, Application, ApplicationSubType, false);
            }
            catch (Exception ex)
            {
                LogManager.LogInfo(ex.ToString());

                if (OptionService.IsDebugLevel(DebugLevel.Full))
                {
                    UIService.ShowErrorMessage(string.Format(MsgResources.UnableToConnectToTheTailscaleVPNX, processStartInfo.Arguments), false);
                }
                else
                {
                    UIService.ShowErrorMessage(MsgResources.UnableToConnectTailscaleVPN, false);
                }
            }

            return new VpnResult(vpn, vpn, sessionTabId, false, null, Application, ApplicationSubType, false);
        }

        /// <summary>
        /// Returns a full executable path, or null when neither lookup succeeds; any exception from
        /// running `which` is swallowed.
        /// </summary>
        private static string GetTailscaleExecutable()
        {
            // Prefer the App Store path if present
            if (File.Exists(TAILSCALE_APP_STORE_PATH))
            {
                return TAILSCALE_APP_STORE_PATH;
            }

            try
            {
                var startInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "which",
                    Arguments = TAILSCALE_STANDALONE_COMMAND,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                };

                using var p = System.Diagnostics.Process.Start(startInfo);
                if (p == null)
                {
                    return null;
                }

                // Output is read to the end before WaitForExit so a full output pipe cannot stall
                // the child. Trim drops the trailing newline that `which` prints.
                string output = p.StandardOutput.ReadToEnd().Trim();
                // If `which` has not exited after 5 seconds, reading ExitCode throws, and the
                // catch below turns that into null.
                p.WaitForExit(5000);

                if (p.ExitCode == 0 && !string.IsNullOrEmpty(output))
                {
                    return output; // full path to tailscale
                }
            }
            catch
            {
                // ignore and fall through to null
            }

            return null;
        }

        /// <summary>
        /// Runs "status --json" and treats every state except "NeedsLogin" as logged in. A missing
        /// BackendState also counts as logged in. A start failure, invalid JSON or a non-object
        /// root gives false.
        /// </summary>
        private static bool IsLoggedIn(string filename)
        {
            try
            {
                var processStartInfo = new System.Diagnostics.ProcessStartInfo();
                processStartInfo.FileName = filename;
                processStartInfo.Arguments = "status --json";
                processStartInfo.CreateNoWindow = true;
                processStartInfo.RedirectStandardOutput = true;
                processStartInfo.UseShellExecute = false;

                using var p = System.Diagnostics.Process.Start(processStartInfo);
                if (p == null)
                {
                    return false;
                }

                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit(5000);

                // Empty output makes Parse throw, which the catch turns into false; a literal JSON
                // null gives a null node.
                var jsonNode = JsonNode.Parse(output);
                if (jsonNode == null)
                {
                    return false;
                }

                var status = jsonNode.AsObject();
                var backendState = status["BackendState"];

                // For example, "Running" or "Stopped" give true, and "NeedsLogin" gives false.
                return backendState?.ToString() != "NeedsLogin";
            }
            catch
            {
                return false;
            }
        }
    }
}
