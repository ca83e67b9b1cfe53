namespace PririLix.Avocent.Protocol.Avsp;

/// <summary>
/// AVSP message types the connection code dispatches on, taken from the codecs that read and
/// write each message. Several names stand for one type where the handshake and the running
/// session read the same message.
/// </summary>
internal static class AvspMessageType
{
    internal const ushort LoginRequest = AvspLoginCodec.RequestType;
    internal const ushort LoginResponse = AvspLoginCodec.ResponseType;
    internal const ushort LogoutRequest = 0x0103;
    internal const ushort AvailableServers = AvspAvailableServersCodec.ResponseType;
    internal const ushort MouseAccelerationResponse = AvspMouseAccelerationCodec.ResponseType;
    internal const ushort SharedUsersResponse = AvspSharedUsersCodec.ResponseType;
    internal const ushort KeyboardLedStatus = AvspKeyboardCodec.LedType;
    internal const ushort ResolutionResponse = AvspControlCodec.ResolutionResponseType;
    internal const ushort ResolutionChange = AvspControlCodec.ResolutionResponseType;
    internal const ushort DvcModeResponse = AvspControlCodec.DvcModeResponseType;
    internal const ushort VideoConnectStatus = AvspControlCodec.VideoConnectStatusType;
    internal const ushort VideoStoppedStatus = AvspControlCodec.VideoStoppedType;
    internal const ushort VideoPlaybackStopped = AvspControlCodec.VideoStoppedType;
    internal const ushort DisconnectStatus = AvspControlCodec.DisconnectPendingType;
    internal const ushort DisconnectStatusRfb = AvspControlCodec.DisconnectPendingType;
    internal const ushort ShareRequest = AvspControlCodec.ShareRequestType;
    internal const ushort ShareRequestRfb = AvspControlCodec.ShareRequestType;
    internal const ushort ShareResponse = AvspControlCodec.ShareRequestWithoutIdType;
    internal const ushort ShareInform = AvspControlCodec.ShareRequestWithoutIdType;
    internal const ushort RgbUpdate = AvspVideoCodec.SecondaryDvc15VideoType;
    internal const ushort PaletteEmbeddedUpdate = AvspVideoCodec.SecondaryDvc7VideoType;
    internal const ushort CompressedUpdate = AvspVideoCodec.SecondaryDvc23VideoType;
    internal const ushort MonoUpdate = AvspVideoCodec.PrimaryDvc7GrayVideoType;
}
