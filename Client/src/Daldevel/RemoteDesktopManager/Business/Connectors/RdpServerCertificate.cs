using System;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// Fetches an RDP server's TLS certificate before the client is launched: open the TCP
    /// socket, negotiate TLS, read the peer certificate and close.
    /// </summary>
    internal static class RdpServerCertificate
    {
        private const byte TpduConnectionConfirm = 0xD0;
        private const byte TypeRdpNegRsp = 0x02;

        /// <summary>Minimal X.224 Connection Request carrying an RDP negotiation request,
        /// with no cookie.</summary>
        private static readonly byte[] ConnectionRequest = [
            0x03, 0x00, 0x00, 0x13,
            0x0E,
            0xE0,
            0x00, 0x00, 0x00, 0x00,
            0x00, 0x01, 0x00, 0x08, 0x00,
            0x03, 0x00, 0x00, 0x00,
        ];

        /// <summary>
        /// Returns the server's TLS leaf certificate, or null if the host is unreachable, the
        /// attempt times out, the TLS handshake fails, or the peer doesn't negotiate TLS.
        /// Certificate validation is deliberately not enforced; the policy errors found are
        /// reported to the caller instead.
        /// </summary>
        public static X509Certificate2? TryFetch(string host, int port, TimeSpan timeout, out SslPolicyErrors policyErrors)
        {
            // Fetch gets its own timeout for each step, and this outer wait bounds the whole
            // attempt; on timeout the background task is left to finish alone.
            var task = Task.Run(() => Fetch(host, port, timeout));
            if (!task.Wait(timeout))
            {
                policyErrors = SslPolicyErrors.RemoteCertificateNotAvailable;
                return null;
            }

            policyErrors = task.Result.errors;
            return task.Result.certificate;
        }

        private static (X509Certificate2? certificate, SslPolicyErrors errors) Fetch(string host, int port, TimeSpan timeout)
        {
            // Stays RemoteCertificateNotAvailable unless the validation callback runs, so every
            // early return reports that no certificate was seen.
            var capturedErrors = SslPolicyErrors.RemoteCertificateNotAvailable;
            try
            {
                using var client = new TcpClient();
                if (!client.ConnectAsync(host, port).Wait(timeout))
                    return (null, capturedErrors);

                using var stream = client.GetStream();
                // Bounds the blocking negotiation reads and the TLS handshake, which would
                // otherwise wait forever on a silent peer.
                stream.ReadTimeout = stream.WriteTimeout = (int)timeout.TotalMilliseconds;

                stream.Write(ConnectionRequest, 0, ConnectionRequest.Length);
                if (!NegotiatedTls(stream))
                    return (null, capturedErrors);

                using var ssl = new SslStream(stream, leaveInnerStreamOpen: true,
                    (_, _, _, errors) =>
                    {
                        // Records the errors and accepts the certificate anyway, so the handshake
                        // completes and the certificate can be read.
                        capturedErrors = errors;
                        return true;
                    });
                ssl.AuthenticateAsClient(new SslClientAuthenticationOptions { TargetHost = host });

                var cert = ssl.RemoteCertificate;
                // Re-loading from exported bytes gives a certificate the caller can keep after the
                // stream is disposed.
                return (cert != null ? X509CertificateLoader.LoadCertificate(cert.Export(X509ContentType.Cert)) : null, capturedErrors);
            }
            catch (Exception ex)
            {
                IServiceExtensions.Instance.LogDebug($"RDP certificate pre-flight failed for {host}:{port}: {ex.Message}");
                return (null, capturedErrors);
            }
        }

        private static bool NegotiatedTls(NetworkStream stream)
        {
            var header = new byte[4];
            stream.ReadExactly(header);
            // TPKT length is big-endian and counts the 4-byte header; e.g. bytes 00 13 give 19,
            // leaving a 15-byte body.
            var tpktLength = (header[2] << 8) | header[3];
            // Version 3 is required, and the length is capped so a hostile peer cannot make this
            // allocate a large body.
            if (header[0] != 3 || tpktLength < 11 || tpktLength > 1024)
                return false;

            var body = new byte[tpktLength - 4];
            stream.ReadExactly(body);

            // Byte 1 of the body holds the X.224 TPDU code, byte 7 the RDP negotiation type; a
            // failure or missing negotiation response means no TLS.
            return body[1] == TpduConnectionConfirm && body.Length >= 8 &&
                   body[7] == TypeRdpNegRsp;
        }
    }
}
