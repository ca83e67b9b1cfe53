/*
 * Builds the APCP inventory request, a fixed ASCII JSON document describing the client and the
 * protocols it offers. It also splits any APCP reply into its message type and a copied payload.
 * The request is laid out as the header, then a big-endian payload length at offset 16, then the
 * JSON at offset 20.
 */
using System.Buffers.Binary;

namespace PririLix.Avocent.Protocol.Apcp;

internal readonly record struct ApcpInventoryResponse(ushort MessageType, byte[] Payload);

internal static class ApcpInventoryCodec
{

    internal const ushort RequestType = 0x0201;
    internal const ushort ResponseType = 0x8201;
    internal const ushort ErrorType = 0x02ff;
    internal const int RequestLength = 269;
    private const int InventoryLength = 249;
    private const string Inventory =
        "{\"client_type\": \"HTML5\",\"version\": \"1.10.12\",\"encryption_type\": \"none\",\"encryption_version\": \"0\",\"OS/browser\": \"Windows7\",\"protocols\": { \"APCP\": {\"version\": \"1.3\"},\"AVMP\": {\"version\": \"1.13\"},\"AVSP\": {\"version\": \"2.40\"},\"KVMX\": {\"version\": \"1.0\" }}}";


    internal static byte[] BuildRequest()
    {
        byte[] inventory = System.Text.Encoding.ASCII.GetBytes(Inventory);
        // Ties the JSON text to InventoryLength: if the text is edited and its encoded size no
        // longer equals 249, building fails here instead of sending a wrong frame.
        if (inventory.Length != InventoryLength)
        {
            throw new InvalidOperationException("the APCP inventory payload has an unexpected length");
        }

        // 20 bytes of header and length field plus 249 bytes of JSON is 269, so the JSON fills the
        // message exactly to RequestLength.
        byte[] message = new byte[RequestLength];
        AvocentFrameCodec.WriteApcpHeader(message, totalLength: message.Length, messageType: RequestType);
        BinaryPrimitives.WriteUInt32BigEndian(message.AsSpan(16), InventoryLength);
        inventory.CopyTo(message, 20);
        return message;
    }


    internal static ApcpInventoryResponse ParseResponse(ReadOnlySpan<byte> source)
    {
        AvocentFrame frame = AvocentFrameCodec.ReadRequired(source);
        if (frame.Family != AvocentProtocolFamily.Apcp)
        {
            throw new AvocentProtocolException(AvocentProtocolError.UnexpectedFamily, "expected an APCP inventory response");
        }

        // The message type is not checked here; callers compare it with ResponseType or ErrorType
        // to tell a reply from an error.
        byte[] payload = source.Slice(frame.HeaderLength, frame.PayloadLength).ToArray();
        return new ApcpInventoryResponse(frame.MessageType, payload);
    }
}
