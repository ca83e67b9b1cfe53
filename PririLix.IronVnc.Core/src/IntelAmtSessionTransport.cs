using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using PririLix.Core;
using Daldevel.IronVnc;

namespace PririLix.IronVnc.Core;

/// <summary>
/// Opens an Intel AMT redirection connection over a caller-configured (<c>host</c>,<c>port</c>),
/// connects a TCP transport to it, optionally upgrades it with <see cref="SslStream"/>, then
/// drives the Intel AMT redirection handshake through <see cref="AmtHandshake"/> before handing
/// the caller the stream. Because this implements <see cref="ISessionTransport"/>, it can be used
/// wherever a session transport factory is expected.
/// </summary>
/// <remarks>
/// <para>
/// TLS certificate validation <b>defaults to chain validation against the operating system's
/// trust store</b> — a self-signed AMT certificate will fail that check and abort the session
/// before the handshake is attempted. Pass your own certificate validation callback to change
/// that: inspect the certificate and return a decision appropriate to your environment.
/// </para>
/// </remarks>
public sealed class IntelAmtSessionTransport : ISessionTransport, IDisposable
{
    /// <summary>
    /// The largest handshake frame accepted, in bytes.
    /// </summary>
    private const int MaximumHandshakeFrameLength = 284;

    private readonly string host;
    private readonly string username;
    private readonly string password;
    private readonly bool useTls;
    private readonly RemoteCertificateValidationCallback? certificateValidationCallback;
    private readonly ISessionTransport innerTransport;
    private readonly Func<string, string, IIntelAmtHandshake> handshakeFactory;
    private readonly IntelAmtTlsUpgrade tlsUpgrade;
    /// <summary>
    /// Set only when the TLS upgrade returned a new stream; it is closed before the inner
    /// transport.
    /// </summary>
    private Stream? ownedWrapper;
    private bool connectStarted;
    private bool disposed;
    /// <summary>
    /// An int so Interlocked can make Close run at most once, even when called from several
    /// threads.
    /// </summary>
    private int closeSignaled;

    /// <param name="host">The AMT device's host / IP.</param>
    /// <param name="port">The AMT device's TCP port.</param>
    /// <param name="username">The AMT digest username.</param>
    /// <param name="password">The AMT digest password.</param>
    /// <param name="useTls">Upgrade the transport with TLS before running the handshake.</param>
    /// <param name="certificateValidationCallback">
    /// Controls TLS certificate validation. <see langword="null"/>, the default, keeps
    /// .NET's normal OS trust-store chain validation; a self-signed AMT device certificate will
    /// fail that check.
    /// </param>
    public IntelAmtSessionTransport(
        string host,
        int port,
        string username,
        string password,
        bool useTls,
        RemoteCertificateValidationCallback? certificateValidationCallback = null)
        : this(
            host,
            username,
            password,
            useTls,
            certificateValidationCallback,
            innerTransport: new TcpSessionTransport(host, port),
            handshakeFactory: static (user, secret) =>
                new IronVncIntelAmtHandshake(AmtHandshake.New(user, secret)),
            tlsUpgrade: UpgradeTlsAsync)
    {
    }

    /// <summary>
    /// Test seam: supplies the <see cref="ISessionTransport"/>, handshake, and TLS upgrade so
    /// <see cref="ConnectAsync"/> can be driven without a live AMT device.
    /// </summary>
    internal IntelAmtSessionTransport(
        string host,
        string username,
        string password,
        bool useTls,
        RemoteCertificateValidationCallback? certificateValidationCallback,
        ISessionTransport innerTransport,
        Func<string, string, IIntelAmtHandshake> handshakeFactory,
        IntelAmtTlsUpgrade tlsUpgrade)
    {
        // The host also becomes the TLS target name. Username and password may be empty; only null
        // is rejected.
        ArgumentException.ThrowIfNullOrEmpty(host);
        ArgumentNullException.ThrowIfNull(username);
        ArgumentNullException.ThrowIfNull(password);
        ArgumentNullException.ThrowIfNull(innerTransport);
        ArgumentNullException.ThrowIfNull(handshakeFactory);
        ArgumentNullException.ThrowIfNull(tlsUpgrade);
        this.host = host;
        this.username = username;
        this.password = password;
        this.useTls = useTls;
        this.certificateValidationCallback = certificateValidationCallback;
        this.innerTransport = innerTransport;
        this.handshakeFactory = handshakeFactory;
        this.tlsUpgrade = tlsUpgrade;
    }

    /// <summary>
    /// Returns a transport factory: each invocation creates a fresh, unconnected
    /// <see cref="IntelAmtSessionTransport"/>.
    /// </summary>
    public static Func<ISessionTransport> CreateTransportFactory(
        string host,
        int port,
        string username,
        string password,
        bool useTls,
        RemoteCertificateValidationCallback? certificateValidationCallback = null)
    {
        ArgumentException.ThrowIfNullOrEmpty(host);
        // The port is checked here, eagerly, so a bad value fails when the factory is created
        // rather than on its first connect.
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(port);
        ArgumentOutOfRangeException.ThrowIfGreaterThan(port, 65535);
        ArgumentNullException.ThrowIfNull(username);
        ArgumentNullException.ThrowIfNull(password);
        // A new instance per call, because each instance allows only one ConnectAsync.
        return () => new IntelAmtSessionTransport(host, port, username, password, useTls, certificateValidationCallback);
    }

    /// <summary>
    /// Connects the inner transport, optionally upgrades it to TLS, then runs the full Intel AMT
    /// handshake exchange before returning the stream. Closes whatever it had acquired so far and
    /// re-throws on any failure; never surfaces a stream the handshake has not run on. Subsequent
    /// calls throw.
    /// </summary>
    public async Task<Stream> ConnectAsync(CancellationToken cancellationToken = default)
    {
        ObjectDisposedException.ThrowIf(this.disposed, this);
        if (this.connectStarted)
            throw new InvalidOperationException("This transport has already been connected.");
        // Set before the first await, so any later call throws, even after a failed attempt.
        this.connectStarted = true;

        try
        {
            var rawStream = await this.innerTransport.ConnectAsync(cancellationToken).ConfigureAwait(false);

            Stream stream = rawStream;
            if (this.useTls)
            {
                var innerStream = stream;
                var upgraded = await this.tlsUpgrade(stream, this.host, this.certificateValidationCallback, cancellationToken)
                    .ConfigureAwait(false);
                if (upgraded is null)
                    throw new InvalidOperationException("The Intel AMT TLS upgrade returned no stream.");
                stream = upgraded;
                // An upgrade that returns the same stream adds nothing extra to close.
                if (!ReferenceEquals(stream, innerStream))
                    this.ownedWrapper = stream;
            }

            var handshake = this.handshakeFactory(this.username, this.password);
            // The handshake runs over the upgraded stream, so with TLS the digest exchange is
            // encrypted.
            await RunHandshakeAsync(stream, handshake, cancellationToken).ConfigureAwait(false);
            return stream;
        }
        catch
        {
            // Close whatever was acquired so far — the TLS wrapper (if created) then the inner
            // transport — so a failed handshake or TLS upgrade never strands a live resource.
            Close();
            throw;
        }
    }

    public void Close()
    {
        // Wrapper and inner transport are closed in separate try blocks, so a failing wrapper
        // close never leaves the inner transport open.
        if (Interlocked.Exchange(ref this.closeSignaled, 1) != 0) return;
        try { this.ownedWrapper?.Close(); } catch { }
        try { this.innerTransport.Close(); } catch { }
    }

    public void Dispose()
    {
        if (this.disposed) return;
        this.disposed = true;
        // Marks the transport closed, so a later Close does nothing.
        Interlocked.Exchange(ref this.closeSignaled, 1);
        try { this.ownedWrapper?.Dispose(); }
        finally
        {
            this.ownedWrapper = null;
            // In the finally so the inner transport is disposed even if disposing the wrapper
            // throws.
            this.innerTransport.Dispose();
        }
    }

    // --- internals -------------------------------------------------------------------------

    private static async Task RunHandshakeAsync(Stream stream, IIntelAmtHandshake handshake, CancellationToken cancellationToken)
    {
        // 1. The first step runs with empty input.
        await RunStepAsync(stream, handshake, [], cancellationToken).ConfigureAwait(false);

        // 2. Keep going until the handshake reports done, consuming one complete frame per
        //    iteration.
        while (!handshake.IsDone)
        {
            // Exactly one frame per step; ReadFrameAsync never reads beyond the frame it returns.
            var frame = await ReadFrameAsync(stream, handshake, cancellationToken).ConfigureAwait(false);
            await RunStepAsync(stream, handshake, frame, cancellationToken).ConfigureAwait(false);
        }
    }

    private static async Task RunStepAsync(Stream stream, IIntelAmtHandshake handshake, byte[] input, CancellationToken cancellationToken)
    {
        var step = handshake.Step(input);
        // A mismatch means the adapter's count and buffer disagree; the step is rejected instead
        // of sending a partial or padded output.
        if (step.BytesWritten != step.Output.Length)
            throw new InvalidDataException(
                $"The Intel AMT handshake reported {step.BytesWritten} output bytes but produced {step.Output.Length}.");
        // A step with no output writes nothing to the stream.
        if (step.Output.Length > 0)
            await stream.WriteAsync(step.Output, cancellationToken).ConfigureAwait(false);
    }

    private static async Task<byte[]> ReadFrameAsync(Stream stream, IIntelAmtHandshake handshake, CancellationToken cancellationToken)
    {
        var buffered = Array.Empty<byte>();
        while (true)
        {
            var frameLength = handshake.FindFrameLength(buffered);
            if (frameLength is { } declaredLength)
            {
                // The declared length must cover the bytes already read, or bytes of the next
                // frame would be lost.
                if (declaredLength <= 0 || declaredLength < buffered.Length)
                    throw new InvalidDataException(
                        $"The Intel AMT handshake reported an invalid frame length of {declaredLength}.");
                // The cap bounds the buffer allocated from a length the peer supplies.
                if (declaredLength > MaximumHandshakeFrameLength)
                    throw new InvalidDataException(
                        $"The Intel AMT handshake frame length {declaredLength} exceeds the {MaximumHandshakeFrameLength}-byte protocol maximum.");

                var frame = new byte[declaredLength];
                // For example, with a 4-byte prefix and a declared length of 20, the loop below
                // reads the remaining 16 bytes into frame[4..20].
                buffered.CopyTo(frame, 0);
                var offset = buffered.Length;
                while (offset < frame.Length)
                {
                    var count = await stream.ReadAsync(frame.AsMemory(offset), cancellationToken).ConfigureAwait(false);
                    if (count == 0)
                        throw new EndOfStreamException("The Intel AMT connection ended in the middle of a handshake frame.");
                    offset += count;
                }
                return frame;
            }

            // No frame length yet - the header hasn't arrived in full - so read one more byte and
            // try again.
            var extendedPrefix = new byte[buffered.Length + 1];
            buffered.CopyTo(extendedPrefix, 0);
            // One byte at a time so nothing past the frame header is taken from the stream, since
            // the bytes after it belong to the next frame or the session.
            var read = await stream.ReadAsync(extendedPrefix.AsMemory(buffered.Length, 1), cancellationToken).ConfigureAwait(false);
            if (read == 0)
                throw new EndOfStreamException("The Intel AMT connection ended before a complete handshake frame was available.");
            buffered = extendedPrefix;
        }
    }

    private static async Task<Stream> UpgradeTlsAsync(
        Stream stream,
        string targetHost,
        RemoteCertificateValidationCallback? certificateValidationCallback,
        CancellationToken cancellationToken)
    {
        // leaveInnerStreamOpen: true — Close()/Dispose() already manage the inner transport's
        // lifetime directly, so this wrapper must not also try to close it.
        var sslStream = new SslStream(stream, leaveInnerStreamOpen: true, certificateValidationCallback);
        try
        {
            // Only TLS 1.2 and 1.3 are enabled. A null callback leaves the default chain
            // validation in place.
            var options = new SslClientAuthenticationOptions
            {
                TargetHost = targetHost,
                EnabledSslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13,
            };
            await sslStream.AuthenticateAsClientAsync(options, cancellationToken).ConfigureAwait(false);
        }
        catch
        {
            // Only the SslStream is disposed; the inner stream stays open (leaveInnerStreamOpen)
            // for the caller's Close to release.
            await sslStream.DisposeAsync().ConfigureAwait(false);
            throw;
        }
        return sslStream;
    }
}
