using System;
using System.ComponentModel;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class PowerShellManager
    {
        /// <summary>
        /// The embedded script of the PowerShell entry the link ID names (a custom PowerShell VPN in Linked mode runs
        /// it); null when no such entry holds an embedded script.
        /// </summary>
        public static string GetLinkedPowerShellScript(string linkID)
        {
            if (!Guid.TryParse(linkID, out var id))
            {
                return null;
            }

            var connection = EngineCurrencyManager.CurrentUIEngine?.FindConnection(id);
            return connection != null && connection.PowerShell.IsEmbeddedScript ? connection.PowerShell.EmbeddedScript : null;
        }

        /// <summary>
        /// Starts PowerShell (pwsh, found in PATH) on the script and returns without waiting for it; hideWindow starts
        /// it without a window. Elevation (runAsAdministrator) is the Windows shell's and isn't offered here. Without
        /// PowerShell, the user is told it can't be found.
        /// </summary>
        public static void RunScriptExternal(ConnectionEngine engine, string script, bool runAsAdministrator, bool hideWindow)
        {
            var startInfo = new ProcessStartInfo("pwsh") { UseShellExecute = false, CreateNoWindow = hideWindow };
            startInfo.ArgumentList.Add("-NoProfile");
            startInfo.ArgumentList.Add("-Command");
            startInfo.ArgumentList.Add(script);

            try
            {
                Process.Start(startInfo);
            }
            catch (Win32Exception)
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, "PowerShell"));
            }
        }
    }
}
