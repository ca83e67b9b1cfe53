using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// The smart card providers of a session: "PKCS11:path" opens a PKCS#11 library, "CAPI" the
    /// Windows smart card key storage. Keys and certificates are gathered from all of them.
    /// </summary>
    internal class Smartcard
    {
        private readonly Upper upper;

        private readonly List<Pkcs11> pkcs11Providers = new();

        private Capi capi;

        public Smartcard(Upper upper)
        {
            this.upper = upper;
        }

        /// <summary>
        /// A provider that can't be opened is logged and skipped.
        /// </summary>
        public void AddProvider(string provider)
        {
            try
            {
                if (provider.StartsWith("PKCS11:", StringComparison.Ordinal))
                {
                    Pkcs11 pkcs11 = OperatingSystem.IsWindows() ? new Pkcs11Windows(this.upper) : new Pkcs11Unix(this.upper);
                    pkcs11.Open(provider.Substring("PKCS11:".Length));
                    this.pkcs11Providers.Add(pkcs11);
                }
                else if (provider == "CAPI" && OperatingSystem.IsWindows())
                {
                    this.capi ??= new Capi(this.upper);
                    this.capi.Open();
                }
                else
                {
                    this.upper.LogMessage("Unknown smartcard provider: " + provider);
                }
            }
            catch (Exception e)
            {
                this.upper.LogMessage("Unable to open smartcard provider " + provider + ": " + e.Message);
            }
        }

        public X509Certificate2[] GetCertificates()
        {
            List<X509Certificate2> certificates = new();
            foreach (Pkcs11 provider in this.pkcs11Providers)
            {
                provider.GetCertificates(certificates);
            }

            if (OperatingSystem.IsWindows())
            {
                this.capi?.GetCertificates(certificates);
            }

            return certificates.ToArray();
        }

        public List<PublicKey> GetKeys()
        {
            List<PublicKey> keys = new();
            foreach (Pkcs11 provider in this.pkcs11Providers)
            {
                provider.GetKeys(keys);
            }

            if (OperatingSystem.IsWindows())
            {
                this.capi?.GetKeys(keys);
            }

            return keys;
        }
    }
}
