using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// Lets the user pick a PowerShell entry or a PowerShell session tool (with or without credentials) of the
        /// engine, as the custom PowerShell VPN page links them; null when cancelled.
        /// </summary>
        public static Connection BrowsePowerShellScripts(ConnectionEngine engine)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);
            var vc = new SelectEntryViewController();
            try
            {
                vc.LoadConnectionList(engine.Connections.Where(c => c.ConnectionType == ConnectionType.PowerShell)
                    .Concat(engine.SessionTools.Where(c => c.Tools.ConnectionType == SessionToolConnectionType.PowerShellWithCredentials || c.Tools.ConnectionType == SessionToolConnectionType.PowerShellWithoutCredentials)).ToArray());

                return vc.ShowDialog() == System.Windows.Forms.DialogResult.OK ? vc.SelectedConnection : null;
            }
            finally
            {
                vc.Release();
            }
        }
    }
}
