using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of a gateway entry.
    /// </summary>
    [Serializable]
    public class DaldevelGatewayConnection : BaseConnection
    {
        [DefaultValue("")]
        public string Host { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Port { get; set; } = string.Empty;

        /// <summary>
        /// Shallow copy; reference-type members are shared with the source.
        /// </summary>
        public DaldevelGatewayConnection Copy()
        {
            return ((DaldevelGatewayConnection)this.MemberwiseClone());
        }
    }
}
