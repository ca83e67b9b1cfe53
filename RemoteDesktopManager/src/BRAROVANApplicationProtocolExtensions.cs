using System;

namespace Daldevel.RemoteDesktopManager
{
    public static class BRAROVANApplicationProtocolExtensions
    {
        /// <summary>
        /// The gateway's application protocol of the same name; None for no protocol or one the gateway
        /// does not know.
        /// </summary>
        public static ApplicationProtocols Convert(this BRAROVANApplicationProtocol? protocol)
        {
            return protocol.HasValue && Enum.TryParse(protocol.Value.ToString(), out ApplicationProtocols result) ? result : ApplicationProtocols.None;
        }
    }
}
