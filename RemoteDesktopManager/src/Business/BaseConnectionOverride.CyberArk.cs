namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The CyberArk PSM entry's override: the privileged account and the PSM server (a CyberArk PSM entry, by ID) with
    /// its connection component, each group with its Override flag.
    /// </summary>
    public partial class BaseConnectionOverride
    {
        public bool OverrideCyberArkPrivilegedAccount { get; set; }

        public string CyberArkPrivilegedAccount { get; set; }

        public bool OverrideCyberArkJumpConnectionID { get; set; }

        public string CyberArkJumpConnectionID { get; set; }

        public string CyberArkConnectionComponent { get; set; }
    }
}
