/*
 * Provides a listening TCP socket and a TLS layer that wraps any other Connection, passes socket,
 * endpoint and connect calls through to it, and switches to an SslStream once a handshake has run.
 * Certificates are checked in the handshake callback. One the platform accepts passes at once.
 * Otherwise it is rejected if missing, misnamed or revoked, and rejected with a logged chain
 * report if it is CA-issued. A self-signed one is compared with a file of remembered host and
 * digest pairs before the user is asked through upper. Revocation relies on the platform's chain
 * status, with a direct OCSP query built through BouncyCastle as a fallback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core;

partial class TcpListener : Listener
{
    public override bool Connected => !(socket == null);
    private Socket socket = null;

    /// <summary>
    /// The finalizer releases the socket if the owner never closed it; Close can safely be called
    /// again.
    /// </summary>
    ~TcpListener()
    {
        Close();
    }

    /// <summary>
    /// Throws if Listen never ran or Close has cleared the socket; the returned TcpConnection takes
    /// over the accepted client socket.
    /// </summary>
    public override async Task<Connection> AcceptAsync(CancellationToken cancellationToken)
    {
        if (socket == null)
        {
            throw new Exception("not listening");
        }

        Socket client = await socket.AcceptAsync(cancellationToken);

        return new TcpConnection(client);
    }

    public override void Close()
    {
        socket?.Dispose();
        socket = null;
    }

    public override Socket GetSocket()
    {
        return socket;
    }

    /// <summary>
    /// The socket is stored only after both Bind and Listen succeed, so a throw from either leaves
    /// Connected unchanged. ProtocolType.IP, which is 0, lets the system pick the default protocol
    /// for a stream socket.
    /// </summary>
    public override void Listen(EndPoint endpoint)
    {
        Socket socket = new Socket(endpoint.AddressFamily, SocketType.Stream, ProtocolType.IP);
        // Socket-level option 4 is address reuse, which a Unix domain socket refuses.
        if (endpoint is IPEndPoint)
        {
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.IpTimeToLive, true);
        }
        socket.Bind(endpoint);
        socket.Listen();

        this.socket = socket;
    }
}

/// <summary>
/// Until a handshake creates sslStream, Stream returns the inner connection's stream, so plain
/// traffic can come before a delayed handshake.
/// </summary>
class TlsConnection : Connection
{
    public override bool Connected { get => next.Connected; }
    public override Stream Stream { get => sslStream ?? next.Stream; }
    private bool isDelayedHandshake = false;
    private readonly Connection next;
    /// <summary>
    /// One options object is reused for every handshake on this connection; DoHandshakeAsync sets
    /// the host and callback again each time.
    /// </summary>
    private readonly SslClientAuthenticationOptions options = new SslClientAuthenticationOptions();
    private SslStream sslStream = null;
    private readonly Upper upper;

    public TlsConnection(Connection next, Upper upper)
    {
        this.next = next;
        this.upper = upper;
    }

    /// <summary>
    /// Base64 of the SHA-512 hash of the certificate's DER bytes; the 64-byte hash always gives an
    /// 88-character string.
    /// </summary>
    static string CertificateDigest(System.Security.Cryptography.X509Certificates.X509Certificate cert)
    {
        return Convert.ToBase64String(System.Security.Cryptography.SHA512.HashData(cert.GetRawCertData()));
    }

    /// <summary>
    /// Reads lines holding a host name and a digest separated by a space, the format the remember
    /// branch below appends. A line matching both returns KNOWN at once. A digest matched under
    /// another host only records KNOWN_HOST_CHANGED and scanning continues, so with lines "hostA D"
    /// then "hostB D" a lookup of hostB returns KNOWN. A missing file or no digest match gives
    /// NOT_KNOWN.
    /// </summary>
    private CertificateVerify CertificateIsKnown(string hostName, System.Security.Cryptography.X509Certificates.X509Certificate cert, string knownhostsPath)
    {
        CertificateVerify ret = CertificateVerify.NOT_KNOWN;

        string certDigest = CertificateDigest(cert);

        if (!File.Exists(knownhostsPath))
        {
            return ret;
        }

        using StreamReader reader = new StreamReader(knownhostsPath);
        string? line;

        while ((line = reader.ReadLine()) != null)
        {
            string[] line_split = line.Split(' ');

            if (string.CompareOrdinal(certDigest, line_split[1]) == 0)
            {
                if (string.CompareOrdinal(hostName, line_split[0]) == 0)
                {
                    return CertificateVerify.KNOWN;
                }
                else
                {
                    ret = CertificateVerify.KNOWN_HOST_CHANGED;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// A Revoked flag anywhere in the chain decides at once. Otherwise the first status reporting
    /// unknown or offline revocation triggers a single OCSP query for the leaf, element 0, against
    /// its issuer, element 1. A chain with fewer than two elements has no issuer to query, so it
    /// counts as not revoked. The query blocks with GetResult because the calling callback is
    /// synchronous, and its exceptions land in that callback's catch, which rejects the
    /// certificate.
    /// </summary>
    private static bool CheckRevocation(System.Security.Cryptography.X509Certificates.X509Chain chain)
    {
        if (chain == null)
        {
            return false;
        }

        foreach (System.Security.Cryptography.X509Certificates.X509ChainStatus status in chain.ChainStatus)
        {
            if (status.Status.HasFlag(System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.Revoked))
            {
                return true;
            }
        }

        foreach (System.Security.Cryptography.X509Certificates.X509ChainStatus status in chain.ChainStatus)
        {
            if (status.Status.HasFlag(System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.RevocationStatusUnknown) || status.Status.HasFlag(System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.OfflineRevocation))
            {
                if (chain.ChainElements.Count < 2)
                {
                    return false;
                }
                if (IsOcspRevokedAsync(chain.ChainElements[0].Certificate, chain.ChainElements[1].Certificate).GetAwaiter().GetResult())
                {
                    return true;
                }
                break;  // we checked, all ok
            }
        }

        return false;
    }

    private static Org.BouncyCastle.X509.X509Certificate DotNetToBouncy(System.Security.Cryptography.X509Certificates.X509Certificate2 cert)
    {
        return new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(cert.RawData);
    }

    /// <summary>
    /// The certificate ID hashes the issuer's name and public key with SHA-256 and pairs them with
    /// the leaf's serial number, so the responder can identify the certificate in question.
    /// </summary>
    private static Org.BouncyCastle.Ocsp.OcspReq GenerateOcspRequest(Org.BouncyCastle.X509.X509Certificate issuerCert, Org.BouncyCastle.Math.BigInteger serialNumber)
    {
        Org.BouncyCastle.Ocsp.CertificateID id = new Org.BouncyCastle.Ocsp.CertificateID(
            new Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier(Org.BouncyCastle.Asn1.Nist.NistObjectIdentifiers.IdSha256, Org.BouncyCastle.Asn1.DerNull.Instance),
            issuerCert,
            serialNumber);

        Org.BouncyCastle.Ocsp.OcspReqGenerator gen = new Org.BouncyCastle.Ocsp.OcspReqGenerator();
        gen.AddRequest(id);
        return gen.Generate();
    }

    /// <summary>
    /// Returns the location of the first OCSP entry in the Authority Information Access extension,
    /// or null when the extension or such an entry is absent.
    /// </summary>
    private static string? GetOcspUrl(Org.BouncyCastle.X509.X509Certificate cert)
    {
        Org.BouncyCastle.Asn1.Asn1OctetString aiaExtValue = cert.GetExtensionValue(Org.BouncyCastle.Asn1.X509.X509Extensions.AuthorityInfoAccess);
        if (aiaExtValue == null)
        {
            return null;
        }

        Org.BouncyCastle.Asn1.Asn1Sequence aiaExtSeq = (Org.BouncyCastle.Asn1.Asn1Sequence)Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(aiaExtValue.GetOctets());
        foreach (Org.BouncyCastle.Asn1.Asn1Encodable element in aiaExtSeq)
        {
            Org.BouncyCastle.Asn1.X509.AccessDescription description = Org.BouncyCastle.Asn1.X509.AccessDescription.GetInstance(element);
            if (description.AccessMethod.Equals(Org.BouncyCastle.Asn1.X509.AccessDescription.IdADOcsp))
            {
                // The access location's URI form is an implicitly tagged IA5String, hence the
                // false passed to GetInstance.
                return Org.BouncyCastle.Asn1.DerIA5String.GetInstance(Org.BouncyCastle.Asn1.DerTaggedObject.GetInstance(description.AccessLocation.ToAsn1Object()) as Org.BouncyCastle.Asn1.Asn1TaggedObject, false).GetString();
            }
        }

        return null;
    }

    /// <summary>
    /// Reports revocation only when the responder answers successfully and its entry for the leaf's
    /// serial number has a revoked status. No OCSP address, an unsuccessful response, a good or
    /// unknown status, or no matching entry all count as not revoked. Network and parsing
    /// exceptions propagate to the caller.
    /// </summary>
    private static async Task<bool> IsOcspRevokedAsync(System.Security.Cryptography.X509Certificates.X509Certificate2 leafCert, System.Security.Cryptography.X509Certificates.X509Certificate2 issuerCert)
    {
        Org.BouncyCastle.X509.X509Certificate leaf = DotNetToBouncy(leafCert);
        Org.BouncyCastle.X509.X509Certificate issuer = DotNetToBouncy(issuerCert);

        string? ocspUrl = GetOcspUrl(leaf);
        if (ocspUrl == null)
        {
            return false; // no OCSP server
        }

        Org.BouncyCastle.Ocsp.OcspReq req = GenerateOcspRequest(issuer, leaf.SerialNumber);

        using (HttpClient client = new HttpClient())
        {
            ByteArrayContent content = new ByteArrayContent(req.GetEncoded());
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/ocsp-request");

            System.Net.Http.HttpResponseMessage response = await client.PostAsync(ocspUrl, content);
            byte[] ocspResponse = await response.Content.ReadAsByteArrayAsync();

            Org.BouncyCastle.Ocsp.OcspResp ocspResp = new Org.BouncyCastle.Ocsp.OcspResp(ocspResponse);
            if (ocspResp.Status != Org.BouncyCastle.Ocsp.OcspRespStatus.Successful)
            {
                return false;
            }

            Org.BouncyCastle.Ocsp.BasicOcspResp basicResp = (Org.BouncyCastle.Ocsp.BasicOcspResp)ocspResp.GetResponseObject();
            foreach (Org.BouncyCastle.Ocsp.SingleResp single in basicResp.Responses)
            {
                if (single.GetCertID().SerialNumber.Equals(leaf.SerialNumber))
                {
                    return single.GetCertStatus() is Org.BouncyCastle.Ocsp.RevokedStatus;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Checks run in order: no policy errors accepts without consulting the file or the user; a
    /// missing certificate, a name mismatch or a revoked certificate rejects; a certificate that is
    /// not self-signed rejects with every chain status logged; a self-signed one is accepted if the
    /// file lists it for this host, and otherwise the user decides. Any exception along the way
    /// rejects.
    /// </summary>
    private bool RemoteCertificateValidationCallback(object? sender, System.Security.Cryptography.X509Certificates.X509Certificate? certificate, System.Security.Cryptography.X509Certificates.X509Chain? chain, SslPolicyErrors sslPolicyErrors)
    {
        if (upper.VerboseLevel > 0)
        {
            upper.LogVerbose($"TLS certificate validation");
        }

        try
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }

            if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateNotAvailable) || certificate == null)
            {
                upper.LogMessage($"Server has not provided a TLS certificate");
                return false;
            }

            // Without a TargetHost there is nothing to match against the known-hosts file, so this
            // is treated as a mismatch.
            if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateNameMismatch) || options.TargetHost == null)
            {
                upper.LogMessage($"The certificate name does not match the host name");
                return false;
            }

            if (CheckRevocation(chain))
            {
                upper.LogMessage($"The certificate has been revoked");
                return false;
            }

            if (!IsSelfSigned(certificate))
            {
                if (chain == null)
                {
                    upper.LogMessage($"No chain error");
                    return false;
                }

                var errors = new List<string> { "Certificate validation failed:" };
                foreach (System.Security.Cryptography.X509Certificates.X509ChainStatus status in chain.ChainStatus)
                {
                    // The switch compares whole flag values, so a status that combines flags, such
                    // as NotTimeValid with UntrustedRoot, falls to the default case and logs the
                    // platform's own text.
                    string statusDescription = status.Status switch
                    {
                        System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.NotTimeValid => "The certificate is expired or not yet valid",
                        System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.RevocationStatusUnknown => "The revocation status could not be determined",
                        System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.OfflineRevocation => "Revocation check failed (offline)",
                        System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.Revoked => "The certificate has been revoked",
                        System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.UntrustedRoot => "The certificate was issued by an untrusted authority",
                        System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.PartialChain => "The certificate chain is incomplete",
                        System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.CtlNotTimeValid => "A certificate trust list is expired or not yet valid",
                        _ => status.StatusInformation.Trim()
                    };

                    errors.Add($"- {statusDescription}");
                }

                upper.LogMessage(string.Join(Environment.NewLine, errors));

                return false;
            }

            // Stays NOT_KNOWN when the user is asked, unless the file lists this certificate under
            // a different host.
            SslCertificateVerifyCode code = SslCertificateVerifyCode.SSL_CERTIFICATE_NOT_KNOWN;

            string? certificateVerifyPath = DaldevelProtocols.SslCertificateKnownHostsPath;

            if (!string.IsNullOrEmpty(certificateVerifyPath))
            {
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose($"TLS certificate: verify with user acknowledged list");
                }

                CertificateVerify result = CertificateIsKnown(options.TargetHost, certificate, certificateVerifyPath);

                if (result == CertificateVerify.KNOWN)
                {
                    if (upper.VerboseLevel > 0)
                    {
                        upper.LogVerbose($"TLS certificate: match with user acknowledged list");
                    }

                    return true;
                }

                if (result == CertificateVerify.KNOWN_HOST_CHANGED)
                {
                    code = SslCertificateVerifyCode.SSL_CERTIFICATE_HOST_CHANGED;
                }
            }
            else
            {
                upper.LogMessage($"TLS certificate: no user acknowledged file provided");
            }

            // Blocks until the user answers, because this callback must return synchronously
            // during the handshake.
            SslCertificateVerifyResponse response = upper.SslCertificateVerifyAsync(certificate, code).GetAwaiter().GetResult();

            switch (response)
            {
                case SslCertificateVerifyResponse.SSL_CERTIFICATE_ABORT:
                    {
                        if (upper.VerboseLevel > 0)
                        {
                            upper.LogVerbose($"TLS certificate: user refused certificate");
                        }

                        return false;
                    }
                // Accepts without writing anything, so the same certificate prompts the user again
                // on the next handshake.
                case SslCertificateVerifyResponse.SSL_CERTIFICATE_ONE_TIME:
                    {
                        if (upper.VerboseLevel > 0)
                        {
                            upper.LogVerbose($"TLS certificate: user accepted certificate one time only");
                        }

                        break;
                    }
                case SslCertificateVerifyResponse.SSL_CERTIFICATE_REMEMBER:
                    {
                        if (!string.IsNullOrEmpty(certificateVerifyPath))
                        {
                            if (upper.VerboseLevel > 0)
                            {
                                upper.LogVerbose($"TLS certificate: adding certificate to user acknowledged list");
                            }

                            if (!File.Exists(certificateVerifyPath))
                            {
                                if (upper.VerboseLevel > 0)
                                {
                                    upper.LogVerbose($"TLS certificate: creating user acknowledged list");
                                }

                                // Creates the file and releases its handle at once, so the append
                                // writer below opens a file that exists.
                                using (File.Create(certificateVerifyPath))
                                {
                                }
                            }

                            string digest = CertificateDigest(certificate);

                            using StreamWriter writer = new StreamWriter(certificateVerifyPath, true, System.Text.Encoding.UTF8);
                            writer.WriteLine($"{options.TargetHost} {digest}");
                        }
                        else
                        {
                            upper.LogMessage($"TLS certificate: no path to user acknowledged list, unable to remember certificate");
                        }

                        break;
                    }
            }
        }
        catch (Exception e)
        {
            upper.LogMessage($"Exception validating certificate: {e.Message}");

            return false;
        }

        return true;
    }

    /// <summary>
    /// The TLS layer is disposed before the inner connection; clearing the field makes Stream fall
    /// back and lets a second Close skip the disposal.
    /// </summary>
    public override void Close()
    {
        if (sslStream != null)
        {
            sslStream.Dispose();
            sslStream = null;
        }

        next.Close();
    }

    /// <summary>
    /// With the handshake delayed, connecting stops after the inner connection, and the caller has
    /// to run DoHandshakeAsync later.
    /// </summary>
    private async Task ConnectAsync(CancellationToken cancellationToken)
    {
        if (isDelayedHandshake)
        {
            return;
        }

        await DoHandshakeAsync(cancellationToken);
    }

    public override async Task ConnectAsync(string host, int port, NetworkFamilyHint hint, CancellationToken cancellationToken)
    {
        await next.ConnectAsync(host, port, hint, cancellationToken);

        await ConnectAsync(cancellationToken);
    }

    public override async Task ConnectAsync(EndPoint address, CancellationToken cancellationToken)
    {
        await next.ConnectAsync(address, cancellationToken);

        await ConnectAsync(cancellationToken);
    }

    public void DelayHandshake()
    {
        if (sslStream == null)
        {
            isDelayedHandshake = true;
        }
    }

    /// <summary>
    /// The expected host comes from upper's setting 2, the same value Ftp uses as its host.
    /// Disabling resumption means every handshake runs the full certificate validation.
    /// </summary>
    public async Task<Stream> DoHandshakeAsync(CancellationToken cancellationToken)
    {
        options.TargetHost = upper.String(2);
        options.RemoteCertificateValidationCallback = RemoteCertificateValidationCallback;
        // The platform checks revocation online, so the chain carries the revoked or unknown
        // status that CheckRevocation reads in the callback.
        options.CertificateRevocationCheckMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.Online;
        options.AllowTlsResume = false;

        sslStream = new SslStream(next.Stream);
        await sslStream.AuthenticateAsClientAsync(options, cancellationToken);

        return sslStream;
    }

    public override EndPoint GetPeerEndpoint()
    {
        return next.GetPeerEndpoint();
    }

    public override Socket GetSocket()
    {
        return next.GetSocket();
    }

    /// <summary>
    /// Builds its own chain with revocation checks off and validity dates ignored, so an expired
    /// self-signed certificate still counts. The chain must contain only this certificate, and its
    /// issuer and subject names must be equal. A CA-issued leaf whose issuer is found gives two or
    /// more elements and returns false.
    /// </summary>
    public static bool IsSelfSigned(System.Security.Cryptography.X509Certificates.X509Certificate cert)
    {
        using var chain = new System.Security.Cryptography.X509Certificates.X509Chain();
        chain.ChainPolicy = new System.Security.Cryptography.X509Certificates.X509ChainPolicy
        {
            RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.NoCheck,
            VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.IgnoreNotTimeValid,
        };
        chain.Build(new System.Security.Cryptography.X509Certificates.X509Certificate2(cert));
        return chain.ChainElements.Count == 1 && cert.Issuer == cert.Subject;
    }

    /// <summary>
    /// Closes the TLS layer before signalling end-of-stream on the inner connection; after that,
    /// Stream returns the inner stream.
    /// </summary>
    public override async Task SendEofAsync(CancellationToken cancellationToken)
    {
        if (sslStream != null)
        {
            await sslStream.DisposeAsync();
            sslStream = null;
        }

        await next.SendEofAsync(cancellationToken);
    }
}
