/*
 * Describes the X.509 certificate credential resolver type with the certificate icon. It sets
 * IsExcludedFromFree to false and turns off copying of credentials, domain and username. Its
 * keywords are certificate file extensions plus "x509", built as a new array on each read.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Security;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class X509CredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public X509CredentialResolverConnectionTypeDescriptor() : base(BusinessResources.CredentialResolverConnectionType_X509, CredentialResolverConnectionType.X509, SvgNames.Certificate)
        {
            IsExcludedFromFree = false;
            SupportCopyCredentials = false;
            SupportCopyDomain = false;
            SupportCopyUsername = false;
        }

        public override string[] Keywords
        {
            get
            {
                return ["pfx", "cer", "crt", "pem", "p12", "x509"];
            }
        }
    }
}
