/*
 * Carries an X.509 certificate and its SslCertificateVerifyCode reason for an
 * SSL_CERTIFICATE_VERIFY callback. Only Response stays settable, so a verdict can be written back
 * after creation.
 */
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.Protocols.Core
{
    class CallbackSslCertificateVerify : Callback
    {
        public X509Certificate Certificate { get; private set; }
        public SslCertificateVerifyCode Reason { get; private set; }

        public SslCertificateVerifyResponse Response { get; set; }

        public CallbackSslCertificateVerify(X509Certificate cert, SslCertificateVerifyCode reason) : base(Method.SSL_CERTIFICATE_VERIFY)
        {
            this.Certificate = cert;
            this.Reason = reason;
        }

    }
}
