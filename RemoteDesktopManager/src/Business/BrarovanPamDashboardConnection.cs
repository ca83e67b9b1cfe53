using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of a PAM dashboard entry.
    /// </summary>
    [Serializable]
    public class BrarovanPamDashboardConnection : BaseConnection
    {
        [DefaultValue("")]
        public string Host { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Username { get; set; } = string.Empty;

        public bool UseWindowsAuthenticaiton { get; set; }

        /// <summary>
        /// Shallow copy; reference-type members are shared with the source.
        /// </summary>
        public BrarovanPamDashboardConnection Copy()
        {
            return ((BrarovanPamDashboardConnection)this.MemberwiseClone());
        }
    }
}
