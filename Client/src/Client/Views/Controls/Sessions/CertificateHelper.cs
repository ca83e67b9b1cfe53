using System.Security.Cryptography.X509Certificates;
using Daldevel.Vnc;

namespace Client.Views.Controls.Sessions
{
    /// <summary>
    /// The host name a session's certificate check goes by.
    /// </summary>
    internal static class CertificateHelper
    {
        /// <summary>
        /// A host name the session library didn't give (empty) is the host the session was configured for.
        /// </summary>
        internal static void ResolveHostname(ref string hostname, IVNCSession session, X509Certificate2 certificate)
        {
            if (string.IsNullOrEmpty(hostname))
            {
                hostname = session.Configuration?.Host ?? string.Empty;
            }
        }
    }
}
