/*
 * Runs a user-configured executable to open or close a VPN. Both paths first expand variables in
 * the configured executable path and stop with a warning when the resolved file does not exist.
 * Open starts the process with the open arguments, optionally shows a wait for the configured
 * interval, and returns a successful result that holds that process. Close either kills running
 * processes named after the executable or runs it again with the close arguments. Exceptions are
 * shown as an error message and become false or null.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Helpers;
using Services.Helpers;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.IO;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(CustomVPNTypeDescriptor))]
    public class VPNCustomOpener : VPNOpener
    {
        public override VPNApplication Application => VPNApplication.Generic;

        public override bool Close(ConnectionEngine engine, string vpnName, Connection vpn)
        {
            VPNConnection vpnConnection = vpn.VPN;
            // The existence check runs on the expanded path, so a path built from variables is
            // tested in its resolved form.
            var exePath = VariableManager.ExpandVariables(engine, vpnConnection.ExecutableFileName);
            if (!File.Exists(exePath))
            {
                UIService.ShowWarningMessage(MsgResources.UnableToFindExecutable, false);
                return false;
            }

            // Process names carry no folder or extension: for C:\Tools\vpnclient.exe this yields
            // vpnclient, the name the kill loop matches.
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(exePath);

            try
            {
                if (vpnConnection.UseTaskkillToClose)
                {
                    // Every process with that name is killed, including ones started from another
                    // folder; true is returned even when none were running.
                    foreach (var ps1 in Process.GetProcessesByName(fileNameWithoutExtension))
                        ps1.Kill();
                    return true;
                }
                else
                {
                    // Returns true once the close command has started; it does not wait for it to
                    // exit or check how it ended.
                    Process.Start(exePath, vpnConnection.CloseArguments);
                    return true;
                }
            }
            catch (Exception ex)
            {
                UIManager.ShowErrorMessage(MsgResources.AnErrorOccured, ex.Message);
                return false;
            }
        }

      

        public override VpnResult Open(ConnectionEngine engine, Connection vpn, OpenConnectionParameter parameter = null)
        {
            return DoOpen(engine, vpn);
        }
        
        private VpnResult DoOpen(ConnectionEngine engine, Connection vpn)
        {
            var vpnConnection = vpn.VPN;
            var exePath = VariableManager.ExpandVariables(engine, vpnConnection.ExecutableFileName);

            if (!File.Exists(exePath))
            {
                UIService.ShowWarningMessage(MsgResources.UnableToFindExecutable, false);
                // A missing executable yields null rather than an unsuccessful VpnResult.
                return null;
            }

            try
            {
                Process process = TerminalHelper.CreateExternalProcess(exePath, vpnConnection.OpenArguments, null, false);
                process.Start();

                if (vpnConnection.WaitInterval > 0)
                {
                    // WaitInterval is in seconds and converted to milliseconds, so 5 waits 5000.
                    VPNService.ShowWaitVPN(vpnConnection.WaitInterval *1000);
                }

                return new VpnResult(vpn, vpn, vpnConnection.Name, true, process, Application, ApplicationSubType);

            }
            catch (Exception ex)
            {
                UIManager.ShowErrorMessage(MsgResources.AnErrorOccured, ex.Message);
                return null;
            }
        }
    }
}
