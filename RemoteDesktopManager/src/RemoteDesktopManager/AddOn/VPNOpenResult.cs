/*
 * Carries the result of opening a VPN: whether it opened, its name and, only with the
 * three-argument constructor, the process behind it. Every other way of building it leaves Process
 * null.
 */
using System.Diagnostics;

namespace RemoteDesktopManager.AddOn
{
    public class VPNOpenResult
    {
        public VPNOpenResult()
        {
        }

        public VPNOpenResult(bool isOpened, string vpnName)
        {
            this.IsOpened = isOpened;
            this.VPNName = vpnName;
        }

        public VPNOpenResult(bool isOpened, string vpnName, Process process)
        {
            this.IsOpened = isOpened;
            this.VPNName = vpnName;
            this.Process = process;
        }

        public bool IsOpened { get; set; }

        public Process Process { get; set; }

        public string VPNName { get; set; }
    }
}
