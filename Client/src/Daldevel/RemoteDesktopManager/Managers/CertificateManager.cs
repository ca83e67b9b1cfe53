using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK sessions' certificate checks: a server certificate is trusted when its chain builds on this machine's
    /// trust, or when the user accepts it; the certificates a session accepted for a host are kept for this run.
    /// </summary>
    public static class CertificateManager
    {
        private static readonly ConcurrentDictionary<string, HashSet<string>> hostCertificates = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Whether the certificate's chain builds on this machine's trust.
        /// </summary>
        public static bool ValidateCertificate(X509Certificate2 certificate)
        {
            return ApplicationManager.ValidateCertificate(certificate, null, false);
        }

        /// <summary>
        /// As above; a certificate that fails connects anyway at ConnectDontWarnMe, is refused at DontConnect, and
        /// otherwise goes to the user's certificate prompt.
        /// </summary>
        public static bool ValidateCertificate(X509Certificate2 certificate, AuthentificationLevel level)
        {
            if (ValidateCertificate(certificate))
            {
                return true;
            }

            return level switch
            {
                AuthentificationLevel.ConnectDontWarnMe => true,
                AuthentificationLevel.DontConnect => false,
                _ => ApplicationManager.ValidateCertificate(certificate, null, true)
            };
        }

        /// <summary>
        /// The certificate with that thumbprint in the store, or null.
        /// </summary>
        public static X509Certificate2 FindCertificate(string thumbprint, StoreName storeName, StoreLocation storeLocation)
        {
            try
            {
                using var store = new X509Store(storeName, storeLocation);
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                return store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false).OfType<X509Certificate2>().FirstOrDefault();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool FindCertificateHostPair(string hostname, X509Certificate2 certificate)
        {
            return hostCertificates.TryGetValue(hostname ?? string.Empty, out var thumbprints) && thumbprints.Contains(certificate.Thumbprint);
        }

        public static void AddHostCertificatePair(string hostname, X509Certificate2 certificate)
        {
            var thumbprints = hostCertificates.GetOrAdd(hostname ?? string.Empty, _ => new HashSet<string>(StringComparer.OrdinalIgnoreCase));
            lock (thumbprints)
            {
                thumbprints.Add(certificate.Thumbprint);
            }
        }

        /// <summary>
        /// The stores of the location that can't be opened on this machine.
        /// </summary>
        public static StoreName[] GetExludedStores(StoreLocation storeLocation)
        {
            return Enum.GetValues<StoreName>().Where(name =>
            {
                try
                {
                    using var store = new X509Store(name, storeLocation);
                    store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                    return false;
                }
                catch (Exception)
                {
                    return true;
                }
            }).ToArray();
        }
    }
}
