/*
 * Carries the outcome of opening a VPN for an entry: the owning connection, the VPN entry, and the
 * process and application used. It also holds flags for whether the VPN opened, is ready or
 * cascades on another session.
 */
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class VpnResult
    {
        /// <summary>
        /// Ready defaults to false, and IsCascading stays false with this form; DynamicPort and
        /// ForceLocalhost are left for callers to set afterwards.
        /// </summary>
        public VpnResult(Connection owner, Connection vpnConnection, string name, bool opened, Process process, Daldevel.RemoteDesktopManager.VPNApplication application, string applicationSubType, bool ready = false)
        {
            this.VPNConnection = vpnConnection;
            Owner = owner;
            Name = name;
            Opened = opened;
            Application = application;
            ApplicationSubType = applicationSubType;
            Process = process;
            Ready = ready;
        }

        /// <summary>
        /// The openers' form that says whether the VPN reuses another entry's open session (cascading).
        /// </summary>
        public VpnResult(Connection owner, Connection vpnConnection, string name, bool opened, Process process, Daldevel.RemoteDesktopManager.VPNApplication application, string applicationSubType, bool isCascading, bool ready = false)
            : this(owner, vpnConnection, name, opened, process, application, applicationSubType, ready)
        {
            IsCascading = isCascading;
        }

        public bool IsCascading { get; private set; }

        public VPNApplication Application { get; private set; }

        public string ApplicationSubType { get; private set; }

        public VPNCloseMode CloseMode
        {
            get
            {
                // A result with no VPN entry reports Never.
                if (this.VPNConnection == null)
                {
                    return VPNCloseMode.Never;
                }

                // Otherwise the mode is read from the entry's VPN settings at each access, not
                // captured at construction.
                return this.VPNConnection.VPN.CloseMode;
            }
        }

        public int DynamicPort { get; set; }

        public DefaultBoolean ForceLocalhost { get; set; }

        public string Name { get; private set; }

        public bool Opened { get; private set; }

        public Connection Owner { get; private set; }

        public Process Process { get; private set; }

        public bool Ready { get; private set; }

        public Connection VPNConnection { get; private set; }
    }
}
