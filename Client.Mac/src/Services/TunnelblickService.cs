using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// Tunnelblick, the macOS OpenVPN client, driven through its AppleScript commands (osascript): a configuration
    /// connected by its name, the entry's credentials and passphrase saved for it first when the entry fills them in.
    /// Without Tunnelblick (or osascript) nothing connects.
    /// </summary>
    public class TunnelblickService : ITunnelblickService
    {
        public string ServiceName => "TunnelblickService";

        public bool Connect(string configuration, bool autofillCredentials, string username, string password, bool autofillPassphrase, string passphrase)
        {
            var commands = new List<string>();
            if (autofillCredentials)
            {
                commands.Add("save username " + Quote(username) + " for " + Quote(configuration));
                commands.Add("save password " + Quote(password) + " for " + Quote(configuration));
            }

            if (autofillPassphrase)
            {
                commands.Add("save passphrase " + Quote(passphrase) + " for " + Quote(configuration));
            }

            commands.Add("connect " + Quote(configuration));
            return Tell(commands) == "true";
        }

        public bool Disconnect(string configuration) => Tell(["disconnect " + Quote(configuration)]) == "true";

        /// <summary>
        /// The last command's answer; null when the script can't run.
        /// </summary>
        private static string Tell(IEnumerable<string> commands)
        {
            var start = new ProcessStartInfo("osascript") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            foreach (var line in new[] { "tell application \"Tunnelblick\"" }.Concat(commands).Append("end tell"))
            {
                start.ArgumentList.Add("-e");
                start.ArgumentList.Add(line);
            }

            try
            {
                using var process = Process.Start(start);
                var answer = process.StandardOutput.ReadToEnd().Trim();
                process.WaitForExit();
                return process.ExitCode == 0 ? answer : null;
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                return null;
            }
        }

        private static string Quote(string value) => "\"" + (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    }
}
