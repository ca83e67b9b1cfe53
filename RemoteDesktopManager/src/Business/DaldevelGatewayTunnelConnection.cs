using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of a gateway tunnel entry: the listeners it opens and the targets its rules allow.
    /// </summary>
    [Serializable]
    public class DaldevelGatewayTunnelConnection : BaseConnection
    {
        public JetsocatListener[] Listeners { get; set; } = Array.Empty<JetsocatListener>();

        public JmuxRule[] AllowRules { get; set; } = Array.Empty<JmuxRule>();

        /// <summary>
        /// Shallow copy; reference-type members are shared with the source.
        /// </summary>
        public DaldevelGatewayTunnelConnection Copy()
        {
            return ((DaldevelGatewayTunnelConnection)this.MemberwiseClone());
        }
    }
}
