using System.Net.Security;
using System.Text;
using PririLix.Core;
using PririLix.Avocent.Protocol.Avsp;

namespace PririLix.Avocent.Connection;

/// <summary>
/// Configures an Avocent AVSP client connection attempt.
/// </summary>
internal sealed record AvocentConnectionOptions
{
    /// <summary>
    /// Gets the default timeout applied to each connection-phase request.
    /// </summary>
    internal static readonly TimeSpan DefaultConnectTimeout = TimeSpan.FromSeconds(15);

    /// <summary>
    /// Gets the default timeout applied while waiting for an AVSP response.
    /// </summary>
    internal static readonly TimeSpan DefaultResponseTimeout = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Gets the default timeout applied while waiting for a share-request callback decision.
    /// </summary>
    internal static readonly TimeSpan DefaultShareCallbackTimeout = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Gets the default client-to-device video frame acknowledgement interval.
    /// </summary>
    internal static readonly TimeSpan DefaultVideoAcknowledgeInterval = TimeSpan.FromSeconds(15);

    /// <summary>
    /// Gets the callback that supplies fresh transport instances for the initial connection and retry paths.
    /// </summary>
    internal required Func<ISessionTransport> TransportFactory { get; init; }

    /// <summary>
    /// Gets the KVM host name or address used by AVSP and TLS.
    /// </summary>
    internal required string TargetHost { get; init; }

    /// <summary>
    /// Gets the AVSP user name.
    /// </summary>
    internal required string Username { get; init; }

    /// <summary>
    /// Gets the AVSP password.
    /// </summary>
    internal required string Password { get; init; }

    /// <summary>
    /// Gets the timeout applied independently to each connection-phase request.
    /// </summary>
    internal TimeSpan ConnectTimeout { get; init; } = DefaultConnectTimeout;

    /// <summary>
    /// Gets the timeout applied while waiting for each AVSP response frame.
    /// </summary>
    internal TimeSpan ResponseTimeout { get; init; } = DefaultResponseTimeout;

    /// <summary>
    /// Gets the maximum time allowed for the library-TLS share-request callback.
    /// </summary>
    internal TimeSpan ShareCallbackTimeout { get; init; } = DefaultShareCallbackTimeout;

    /// <summary>
    /// Gets the maximum interval between client-to-device video frame acknowledgements.
    /// </summary>
    internal TimeSpan VideoAcknowledgeInterval { get; init; } = DefaultVideoAcknowledgeInterval;

    /// <summary>
    /// Gets an optional heartbeat interval override for tests and diagnostics.
    /// </summary>
    internal TimeSpan? HeartbeatIntervalOverride { get; init; }

    /// <summary>
    /// Gets the explicit trust policy applied to the library-managed TLS path.
    /// </summary>
    internal RemoteCertificateValidationCallback? CertificateValidationCallback { get; init; }

    /// <summary>
    /// Gets a value indicating whether plaintext AVSP transport is explicitly allowed.
    /// </summary>
    internal bool AllowUnencryptedTransport { get; init; }

    /// <summary>
    /// Gets the positive-decision callback for a client-initiated retry after another user has a shared video session reserved.
    /// </summary>
    internal Func<CancellationToken, ValueTask<bool>>? SharedSessionRetryCallback { get; init; }

    /// <summary>
    /// Gets the callback that completes active-session share-request decision frames.
    /// </summary>
    internal Func<AvspShareRequest, CancellationToken, ValueTask<AvspShareAction>>? ShareRequestCallback { get; init; }

    /// <summary>
    /// Gets the callback for unrecognised opaque post-setup frames received after connection setup.
    /// </summary>
    internal Action<AvocentOpaqueFrame>? OpaqueFrameCallback { get; init; }

    /// <summary>
    /// Gets the callback for disconnect status frames received after connection setup.
    /// </summary>
    internal Action<AvspDisconnectStatus>? DisconnectStatusCallback { get; init; }

    /// <summary>
    /// Gets the callback for video-stopped status frames received after connection setup.
    /// </summary>
    internal Action<AvspVideoStoppedStatus>? VideoStoppedStatusCallback { get; init; }

    /// <summary>
    /// Gets the callback for keyboard LED status frames received after connection setup.
    /// </summary>
    internal Action<AvspKeyboardLedStatus>? KeyboardLedCallback { get; init; }

    /// <summary>
    /// Gets the time provider used for connection and response timeouts.
    /// </summary>
    internal TimeProvider TimeProvider { get; init; } = TimeProvider.System;

    /// <summary>
    /// Gets the application-owned TLS upgrade operation.
    /// </summary>
    internal AvocentTlsUpgrade TlsUpgrade { get; init; }

    /// <summary>
    /// Returns the type name only, so that credentials are never written out.
    /// </summary>
    public override string ToString() => nameof(AvocentConnectionOptions);

    /// <summary>
    /// Declaring this replaces the member listing a record would otherwise get, which writes every
    /// property, Password included, so the password stays out of any text built from this record
    /// even apart from the ToString override above. Returning false tells the caller that nothing
    /// was appended, so no separator or member text is added. In a sealed record this method must
    /// stay private with exactly this signature, or the program does not compile.
    /// </summary>
    private bool PrintMembers(StringBuilder builder) => false;
}
