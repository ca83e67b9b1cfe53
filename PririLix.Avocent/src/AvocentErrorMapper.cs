/*
 * turns failures raised anywhere in a session into one SessionErrorKind, and FromException wraps
 * that kind with the exception's message, the fatal flag and the exception itself into a
 * SessionError. ClassifyException tests exception types in a fixed order. Session and renderer
 * exceptions keep their own kind, protocol exceptions go through ToKind's switch on the error
 * code, and everything else falls back to broad type checks. The established flag only matters for
 * socket and IO failures.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Authentication;
using PririLix.Avocent.Protocol;
using PririLix.Avocent.Protocol.Avsp;
using PririLix.Core;

namespace PririLix.Avocent;

/// <summary>
/// maps library-level failures onto the consumer-facing <see cref="SessionErrorKind"/> taxonomy.
/// <see cref="SessionException"/> and <see cref="AvocentRendererException"/> keep their specific kind;
/// everything else is classified by exception type, taking into account whether the session had
/// already established.
/// </summary>
internal static class AvocentErrorMapper
{
    /// <summary>
    /// any status other than the two credential errors is treated as the credentials being accepted
    /// and then refused.
    /// </summary>
    private static bool IsAuthenticatedButRefused(byte rawLoginStatus)
    {
        // the cast does not check the value, so a byte outside the enum is neither InvalidUser nor
        // InvalidPassword and counts as refused.
        var status = (AvspLoginStatus)rawLoginStatus;
        return status is not AvspLoginStatus.InvalidUser
            and not AvspLoginStatus.InvalidPassword;
    }

    /// <summary>
    /// the guarded LoginRejected arm must stay above the plain one. A rejection carrying
    /// InvalidPassword, or carrying no raw status at all, falls through to AuthenticationFailed. A
    /// TLS handshake failure is only TlsFailed when its inner exception is an
    /// AuthenticationException, and any code not listed here maps to Unknown.
    /// </summary>
    internal static SessionErrorKind ToKind(AvocentProtocolException exception) => exception.Error switch
    {
        AvocentProtocolError.ConnectionTimeout or AvocentProtocolError.ResponseTimeout
            or AvocentProtocolError.CallbackTimeout => SessionErrorKind.Timeout,
        AvocentProtocolError.LoginRejected when exception.RawLoginStatus is byte raw && IsAuthenticatedButRefused(raw)
            => SessionErrorKind.NotAuthorized,
        AvocentProtocolError.LoginRejected => SessionErrorKind.AuthenticationFailed,
        AvocentProtocolError.TlsHandshakeFailed => exception.InnerException is AuthenticationException
            ? SessionErrorKind.TlsFailed : SessionErrorKind.TransportNotSupported,
        AvocentProtocolError.UnencryptedTransportRejected => SessionErrorKind.TransportNotSupported,
        AvocentProtocolError.UnsupportedVideoColorDepth
            or AvocentProtocolError.UnsupportedTransportMode => SessionErrorKind.NotSupported,
        AvocentProtocolError.VideoConnectRejected => SessionErrorKind.NotAuthorized,
        AvocentProtocolError.InvalidVideoDimensions or AvocentProtocolError.VideoFrameDimensionsMismatch
            or AvocentProtocolError.VideoModeNotConfigured or AvocentProtocolError.VideoFrameDataTooLarge
            or AvocentProtocolError.DvcTruncatedDirectPixel or AvocentProtocolError.DvcTruncatedPatternData
            or AvocentProtocolError.DvcCountChunkLimitExceeded or AvocentProtocolError.DvcCountOverflow
            or AvocentProtocolError.DvcRunExceedsFrame or AvocentProtocolError.DvcTrailingCommands
            or AvocentProtocolError.DvcInvalidAction => SessionErrorKind.RenderingFailed,
        AvocentProtocolError.InvalidSignature or AvocentProtocolError.InvalidLength
            or AvocentProtocolError.FrameTooLarge or AvocentProtocolError.TruncatedFrame
            or AvocentProtocolError.UnexpectedFamily or AvocentProtocolError.UnexpectedType
            or AvocentProtocolError.InvalidFixedSize or AvocentProtocolError.InvalidField
            or AvocentProtocolError.InvalidVideoSignature or AvocentProtocolError.InvalidVideoMarker
            or AvocentProtocolError.SetupSelectorMismatch or AvocentProtocolError.OutOfOrderMessage
            or AvocentProtocolError.VideoQueueOverflow => SessionErrorKind.ProtocolViolation,
        AvocentProtocolError.TransportClosed => SessionErrorKind.ConnectionClosed,
        AvocentProtocolError.AlreadyRunning => SessionErrorKind.InvalidState,
        _ => SessionErrorKind.Unknown,
    };

    /// <summary>
    /// checks run top to bottom and the first match wins, so reordering them changes results for
    /// exception types that derive from one another.
    /// </summary>
    internal static SessionErrorKind ClassifyException(Exception exception, bool established)
    {
        if (exception is SessionException typed)
        {
            return typed.Error.Kind;
        }

        if (exception is AvocentRendererException)
        {
            return SessionErrorKind.RenderingFailed;
        }

        if (exception is AvocentProtocolException protocol)
        {
            return ToKind(protocol);
        }

        if (exception is OperationCanceledException)
        {
            return SessionErrorKind.Cancelled;
        }

        if (exception is AuthenticationException)
        {
            return SessionErrorKind.TlsFailed;
        }

        // the same socket or IO error means the link dropped once the session had established, but
        // means the connection was refused before that.
        if (exception is SocketException or IOException)
        {
            return established ? SessionErrorKind.ConnectionClosed : SessionErrorKind.ConnectionRefused;
        }

        // ObjectDisposedException derives from InvalidOperationException, so it must be checked
        // here, before the InvalidState check, to map to ConnectionClosed.
        if (exception is ObjectDisposedException)
        {
            return SessionErrorKind.ConnectionClosed;
        }

        if (exception is NotSupportedException)
        {
            return SessionErrorKind.NotSupported;
        }

        if (exception is ArgumentException or InvalidOperationException)
        {
            return SessionErrorKind.InvalidState;
        }

        return SessionErrorKind.Unknown;
    }

    /// <summary>
    /// the original exception is kept on the error so callers can still inspect the underlying
    /// failure.
    /// </summary>
    internal static SessionError FromException(Exception exception, bool isFatal, bool established)
    {
        return new SessionError(ClassifyException(exception, established), exception.Message, isFatal, exception);
    }
}
