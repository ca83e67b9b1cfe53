using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>A certificate account's certificate and passphrase as the server sends them.</summary>
    public class CertificateInfo
    {
        public string Certificate { get; set; }

        public string Passphrase { get; set; }
    }
}
