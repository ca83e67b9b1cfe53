using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What the reader signs in to Password Safe with: the host, the user and the application API key.
    /// </summary>
    public class BeyondTrustPasswordSafeConsoleAPICredential
    {
        public string ApplicationAPIKey { get; set; }

        public string Domain { get; set; }

        public string Host { get; set; }

        public string Password { get; set; }

        public string Username { get; set; }
    }
}
