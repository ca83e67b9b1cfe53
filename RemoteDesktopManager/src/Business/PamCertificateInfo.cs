using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A certificate account's certificate and its passphrase.</summary>
    public class PamCertificateInfo
    {
        public string Certificate { get; set; }

        public string Passphrase { get; set; }
    }
}
