/*
 * Mutable settings for an Avocent session, exposed through ISessionSettings. They cover the server
 * endpoint and credentials, and four timeouts with defaults of 15 s to connect, 10 s for
 * responses, 30 s for a share decision and 100 ms for pointer coalescing. The transport factory,
 * certificate, retry, share-request and log callbacks stay null unless set.
 */
using System.Net.Security;
using PririLix.Avocent.Video;
using PririLix.Core;

namespace PririLix.Avocent;

public sealed class AvocentSessionSettings : ISessionSettings
{
    public string ServerAddress { get; set; } = string.Empty;

    public int Port { get; set; }

    public string Username { get; set; } = string.Empty;

    public string Password { get; set; } = string.Empty;

    public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(15);

    public TimeSpan ResponseTimeout { get; set; } = TimeSpan.FromSeconds(10);

    public TimeSpan ShareDecisionTimeout { get; set; } = TimeSpan.FromSeconds(30);

    public TimeSpan PointerCoalesceInterval { get; set; } = TimeSpan.FromMilliseconds(100);

    public Func<ISessionTransport>? TransportFactory { get; set; }

    public RemoteCertificateValidationCallback? CertificateValidationCallback { get; set; }

    public bool AllowUnencryptedTransport { get; set; }

    public Func<CancellationToken, Task<bool>>? SharedSessionRetryCallback { get; set; }

    public Func<AvocentShareRequest, CancellationToken, Task<AvocentShareDecision>>? ShareRequestCallback { get; set; }

    public bool ViewOnly { get; set; }

    public Action<string>? Log { get; set; }
}
