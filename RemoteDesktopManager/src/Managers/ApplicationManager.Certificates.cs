using System;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class ApplicationManagerCertificates
    {
        extension(ApplicationManager)
        {
            /// <summary>
            /// Why a server's certificate could not be verified: the certificate, then each certificate of
            /// its chain with its validity and the chain's complaints about it.
            /// </summary>
            internal static string DiagnoseCertificate(X509Certificate2 certificate, X509Chain chain)
            {
                var text = new StringBuilder();
                text.AppendLine(certificate.Subject);
                text.AppendLine($"{certificate.NotBefore} - {certificate.NotAfter}");

                foreach (var status in chain.ChainStatus)
                {
                    text.AppendLine(status.StatusInformation.Trim());
                }

                foreach (var element in chain.ChainElements)
                {
                    text.AppendLine();
                    text.AppendLine(element.Certificate.Subject);
                    text.AppendLine($"{element.Certificate.NotBefore} - {element.Certificate.NotAfter}");
                    foreach (var status in element.ChainElementStatus)
                    {
                        text.AppendLine(status.StatusInformation.Trim());
                    }
                }

                return text.ToString();
            }
        }
    }
}
