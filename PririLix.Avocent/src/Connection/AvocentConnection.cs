/*
 * Declares two state enums, one for the primary channel and one for the video channel, and a
 * delegate that wraps a stream in TLS for a named host, checking certificates through a callback
 * and honouring cancellation.
 */
using PririLix.Avocent.Protocol;
using PririLix.Avocent.Protocol.Apcp;
using PririLix.Avocent.Protocol.Avsp;
using PririLix.Avocent.Video;

namespace PririLix.Avocent.Connection;

internal enum AvocentPrimaryState
{
    Disconnected,
    SetupComplete,
    InventoryComplete,
    Authenticated,
    MetadataComplete,
    VideoConfigured,
    DecoderReady,
}

internal enum AvocentVideoState
{
    Disconnected,
    SetupComplete,
    AuthSent,
    Connected,
    DecoderReady,
}

internal delegate ValueTask<Stream> AvocentTlsUpgrade(
    Stream stream,
    string targetHost,
    System.Net.Security.RemoteCertificateValidationCallback certificateValidationCallback,
    CancellationToken cancellationToken);
