using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A managed system as Password Safe lists it.
    /// </summary>
    public class BeyondTrustPasswordSafeConsoleManagedSystem
    {
        public string DNSName { get; set; }

        public string IPAddress { get; set; }

        public string Port { get; set; }

        public string SystemID { get; set; }

        public string SystemName { get; set; }
    }
}
