/*
 * Runs a configured external executable as the VPN client and later stops it, either by running
 * the same executable with its close arguments or by killing the processes that were started. Open
 * and Close both expand variables in the executable path and stop with a warning if no file exists
 * there. The vpnProcesses list links the two calls: Open prunes exited processes and adds each one
 * it starts, and the kill path of Close only looks at that list. An exception shows an error
 * message, after which Open returns null and Close returns false.
 */
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CustomVPN = Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors.CustomVPNTypeDescriptor;
using Client;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(CustomVPN))]
    public class VPNCustomOpener : VPNOpener
    {
        public override VPNApplication Application => VPNApplication.Custom;

        /// <summary>
        /// Processes started by DoOpen on this opener instance; Close can kill only processes held
        /// here, so an instance that never opened has nothing to kill.
        /// </summary>
        private readonly List<Process> vpnProcesses = new List<Process>();
        
        public override bool Close(string vpnName, Connection vpn)
        {
            VPNConnection vpnConn = vpn.VPN;
            // Variables are expanded as in Open, so a path built from variables resolves here too.
            string fileName = Managers.VariableManager.ExpandVariables(vpnConn.ExecutableFileName);
            if (File.Exists(fileName) == false)
            {
                Kernel.UIService.ShowWarningMessage(Properties.MsgResources.UnableToFindExecutable, false);
                return false;
            }

            // Process.ProcessName has no extension, so the expanded path is reduced the same way
            // for the comparison below; for example, a path ending in client.exe gives "client".
            var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
            try
            {
                if (vpnConn.UseTaskkillToClose)
                {
                    // A process is killed only if it is still running and its name matches the
                    // executable; other VPN processes this opener started are left alone.
                    foreach (Process ps in vpnProcesses.Where(ps => !ps.HasExited && ps.ProcessName == fileNameWithoutExtension))
                    {
                        ps.Kill();
                    }
                    // Returns true even when no matching process was found.
                    return true;
                }

                // Without the kill option, closing means starting the executable a second time
                // with CloseArguments; the call does not wait for that process.
                Process.Start(fileName, vpnConn.CloseArguments);
                return true;
            }
            catch (Exception exception)
            {
                Managers.UIManager.ShowErrorMessage(Properties.MsgResources.AnErrorOccured, exception.Message, null);
                return false;
            }
        }

        public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {
            return DoOpen(vpn);
        }

        private VpnResult DoOpen(Connection vpn)
        {
            VPNConnection vpnConn = vpn.VPN;
            string fileName = Managers.VariableManager.ExpandVariables(vpnConn.ExecutableFileName);

            if (File.Exists(fileName) == false)
            {
                Kernel.UIService.ShowWarningMessage(Properties.MsgResources.UnableToFindExecutable, false);
                return null;
            }
            try
            {
                Process ps = global::Services.Helpers.TerminalHelper.CreateExternalProcess(fileName, vpnConn.OpenArguments, null, false);
                ps.Start();
                // Exited processes are pruned at each open so the list does not keep growing with
                // dead Process objects.
                vpnProcesses.RemoveAll(p => p.HasExited);
                vpnProcesses.Add(ps);
                // WaitInterval is in seconds and is converted to milliseconds; for example, 5
                // waits 5000 ms, and 0 or a negative value skips the wait.
                if (vpnConn.WaitInterval > 0)
                    Kernel.VPNService.ShowWaitVPN(vpnConn.WaitInterval * 1000);

                // The successful result carries the started process, and the entry itself is
                // passed as both connections.
                return new VpnResult(vpn, vpn, vpnConn.Name, true,
                    ps, Application, ApplicationSubType, false);
            }
            catch (Exception exception)
            {
                Managers.UIManager.ShowErrorMessage(Properties.MsgResources.AnErrorOccured, exception.Message, null);
                return null;
            }
        }
    }
}
