namespace PririLix.Avocent.Protocol.Apcp;

/// <summary>
/// APCP message types the connection code dispatches on, taken from the codecs that read and
/// write each message.
/// </summary>
internal static class ApcpMessageType
{
    internal const ushort SessionIdResponse = ApcpSessionIdCodec.ResponseType;
    internal const ushort InventoryResponse = ApcpInventoryCodec.ResponseType;
    internal const ushort HeartbeatResponse = ApcpHeartbeatCodec.ResponseType;
}
