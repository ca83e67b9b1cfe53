/*
 * Declares the two protocol families, the frame signatures a header can carry, and the error codes
 * carried by protocol exceptions, such as ResponseTimeout when the video connect status is late
 * and VideoQueueOverflow when too many video frames queue before a consumer attaches.
 */
namespace PririLix.Avocent.Protocol;

internal enum AvocentProtocolFamily
{
    Apcp,
    Avsp,
}

internal enum AvocentFrameSignature
{
    Apcp,
    Beef,
    Vids,
    LegacyZero,
}

internal enum AvocentProtocolError
{
    InvalidSignature,
    InvalidLength,
    FrameTooLarge,
    TruncatedFrame,
    UnexpectedFamily,
    UnexpectedType,
    InvalidFixedSize,
    InvalidField,
    InvalidVideoSignature,
    InvalidVideoMarker,
    InvalidVideoDimensions,
    VideoFrameDimensionsMismatch,
    VideoModeNotConfigured,
    UnsupportedVideoColorDepth,
    VideoFrameDataTooLarge,
    DvcTruncatedDirectPixel,
    DvcTruncatedPatternData,
    DvcCountChunkLimitExceeded,
    DvcCountOverflow,
    DvcRunExceedsFrame,
    DvcTrailingCommands,
    DvcInvalidAction,
    UnsupportedTransportMode,
    UnencryptedTransportRejected,
    SetupSelectorMismatch,
    ConnectionTimeout,
    ResponseTimeout,
    TransportClosed,
    OutOfOrderMessage,
    VideoQueueOverflow,
    LoginRejected,
    CallbackTimeout,
    VideoConnectRejected,
    AlreadyRunning,
    TlsHandshakeFailed,
}
