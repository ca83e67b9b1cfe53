using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A platform of Password Safe, with the session type its accounts default to.
    /// </summary>
    public class BeyondTrustPasswordSafeConsolePlatform
    {
        public string DefaultSessionType { get; set; }

        public string ID { get; set; }

        public string Name { get; set; }
    }
}
