/*
 * Handles VPNs of the OTHER application type by running a user-configured executable. Open passes
 * the open arguments and Close passes the close arguments. Both expand variables in the executable
 * path first, and both show a warning and fail if that file does not exist; Close fails with false
 * and Open with null.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    public class VPNCustomOpener : VPNOpener
    {
        public VPNCustomOpener()
        {
        }

        public override VPNApplication Application
        {
            get
            {
                return VPNApplication.OTHER;
            }
        }

        public override bool Close(string vpnName, Connection vpn)
        {
            VPNConnection vpnconnection = vpn.VPN;

            string strOpenVPNExe = VariableManager.ExpandVariables(vpnconnection.ExecutableFileName);
            if (!File.Exists(strOpenVPNExe))
            {
                UIService.ShowWarningMessage(MsgResources.UnableToFindExecutable, false);
                return false;
            }

            // The using block only disposes the Process handle; the started program keeps running
            // and is not waited on.
            using (Process process = Process.Start(strOpenVPNExe, vpnconnection.CloseArguments))
            {
            }

            return true;
        }

        public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {
            VPNConnection vpnconnection = vpn.VPN;

            string strOpenVPNExe = VariableManager.ExpandVariables(vpnconnection.ExecutableFileName);
            if (!File.Exists(strOpenVPNExe))
            {
                UIService.ShowWarningMessage(MsgResources.UnableToFindExecutable, false);
                return null;
            }

            // Execute the specified process with the specified arguments
            using (Process process = Process.Start(strOpenVPNExe, vpnconnection.OpenArguments))
            {
            }

            // A zero or negative interval skips waiting; otherwise the value is multiplied by
            // 1000, e.g. 5 becomes 5000.
            if (vpnconnection.WaitInterval > 0)
            {
                VPNService.ShowWaitVPN(vpnconnection.WaitInterval * 1000);
            }
            // Success is reported once the process has started and any wait has elapsed, without
            // checking whether the VPN came up.
            return new VpnResult(vpn, vpn, vpnconnection.Name, true, null, Application, ApplicationSubType, false);
        }
    }
}
