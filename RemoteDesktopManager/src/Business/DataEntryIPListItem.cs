using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One line of an IP list entry.
    /// </summary>
    [Serializable]
    public class DataEntryIPListItem
    {
        [DefaultValue("")]
        public string Description { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DHCPRange { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DHCPServer { get; set; } = string.Empty;

        [DefaultValue("")]
        public string FirewallZone { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Gateway { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Host { get; set; } = string.Empty;

        [DefaultValue("")]
        public string IP { get; set; } = string.Empty;

        [DefaultValue("")]
        public string IPRange { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Name { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Subnet { get; set; } = string.Empty;

        [DefaultValue("")]
        public string VlanID { get; set; } = string.Empty;
    }
}
