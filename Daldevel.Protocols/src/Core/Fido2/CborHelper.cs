/*
 * Translates between C# values and the CBOR maps exchanged with a CTAP2 authenticator. The Encode
 * methods build request maps with a canonical-mode CborWriter, writing integer keys in ascending
 * order and writing each optional parameter only when it is supplied. The Decode methods walk a
 * response map key by key, keep the fields they recognise and skip the rest. Nested maps of
 * unknown shape, such as the key agreement key, are read through ReadIntKeyMap, ReadMap, ReadArray
 * and ReadValue, which call one another recursively. They are written back through WriteMap and
 * WriteValue.
 */
using System.Formats.Cbor;

namespace Daldevel.Protocols.Core.Fido2;

/// <summary>
/// CBOR encoding/decoding helper for CTAP2 structures.
/// </summary>
internal class CborHelper
{
    /// <summary>
    /// Decodes an authenticatorGetAssertion response body whose status byte SendCborAsync has
    /// already removed. A repeated key overwrites the earlier value. Unknown keys are consumed with
    /// SkipValue so that the next key is read from the right position. A top-level key that is not
    /// an integer makes ReadInt32 throw.
    /// </summary>
    public static GetAssertionResponse DecodeGetAssertionResponse(byte[] cbor)
    {
        var reader = new CborReader(cbor);
        reader.ReadStartMap();

        PublicKeyCredentialDescriptor? credential = null;
        byte[]? authenticatorData = null;
        byte[]? signature = null;
        UserEntity? user = null;
        int? numberOfCredentials = null;

        while (reader.PeekState() != CborReaderState.EndMap)
        {
            var key = reader.ReadInt32();
            switch (key)
            {
                // The credential sub-map uses text keys. A credential is built only when both
                // "type" and "id" were seen; otherwise Credential stays null.
                case 0x01: // credential
                    reader.ReadStartMap();
                    string? type = null;
                    byte[]? id = null;
                    while (reader.PeekState() != CborReaderState.EndMap)
                    {
                        var mapKey = reader.ReadTextString();
                        if (mapKey == "type")
                        {
                            type = reader.ReadTextString();
                        }
                        else if (mapKey == "id")
                        {
                            id = reader.ReadByteString();
                        }
                        else
                        {
                            reader.SkipValue();
                        }
                    }

                    reader.ReadEndMap();
                    if (type != null && id != null)
                    {
                        credential = new PublicKeyCredentialDescriptor(type, id);
                    }

                    break;
                case 0x02: // authenticatorData
                    authenticatorData = reader.ReadByteString();
                    break;
                case 0x03: // signature
                    signature = reader.ReadByteString();
                    break;
                // User is built only when id, name and displayName are all present. A user map
                // holding only an id, for example, leaves User null.
                case 0x04: // user
                    reader.ReadStartMap();
                    byte[]? userId = null;
                    string? userName = null;
                    string? displayName = null;
                    while (reader.PeekState() != CborReaderState.EndMap)
                    {
                        var userKey = reader.ReadTextString();
                        if (userKey == "id")
                        {
                            userId = reader.ReadByteString();
                        }
                        else if (userKey == "name")
                        {
                            userName = reader.ReadTextString();
                        }
                        else if (userKey == "displayName")
                        {
                            displayName = reader.ReadTextString();
                        }
                        else
                        {
                            reader.SkipValue();
                        }
                    }

                    reader.ReadEndMap();
                    if (userId != null && userName != null && displayName != null)
                    {
                        user = new UserEntity(userId, userName, displayName);
                    }

                    break;
                case 0x05: // numberOfCredentials
                    numberOfCredentials = reader.ReadInt32();
                    break;
                default:
                    reader.SkipValue();
                    break;
            }
        }

        reader.ReadEndMap();

        // An absent authenticatorData or signature becomes an empty array rather than null, so the
        // required properties are always set.
        return new GetAssertionResponse
        {
            Credential = credential,
            AuthenticatorData = authenticatorData ?? [],
            Signature = signature ?? [],
            User = user,
            NumberOfCredentials = numberOfCredentials
        };
    }

    /// <summary>
    /// Keeps only key 0x02, the encrypted token, from a clientPIN response. If it is absent the
    /// token is an empty array, and GetPinTokenAsync still passes that to Decrypt.
    /// </summary>
    public static GetPinTokenResponse DecodeGetPinTokenResponse(byte[] cbor)
    {
        var reader = new CborReader(cbor);
        reader.ReadStartMap();

        byte[]? pinToken = null;
        while (reader.PeekState() != CborReaderState.EndMap)
        {
            var key = reader.ReadInt32();
            if (key == 0x02) pinToken = reader.ReadByteString();
            else reader.SkipValue();
        }

        reader.ReadEndMap();
        return new GetPinTokenResponse(pinToken ?? []);
    }

    /// <summary>
    /// Keeps key 0x01, the authenticator's key agreement key, as an integer-keyed map, or an empty
    /// dictionary if it is absent. Values come back boxed as ReadValue produces them, for example
    /// ulong or long for numbers and byte[] for coordinates.
    /// </summary>
    public static KeyAgreementResponse DecodeKeyAgreementResponse(byte[] cbor)
    {
        var reader = new CborReader(cbor);
        reader.ReadStartMap();

        Dictionary<int, object>? keyAgreement = null;
        while (reader.PeekState() != CborReaderState.EndMap)
        {
            var key = reader.ReadInt32();
            if (key == 0x01) keyAgreement = ReadIntKeyMap(reader);
            else reader.SkipValue();
        }

        reader.ReadEndMap();
        return new KeyAgreementResponse(keyAgreement ?? new Dictionary<int, object>());
    }

    /// <summary>
    /// Builds an authenticatorClientPIN request map. Keys 0x01 and 0x02 are always written. Keys
    /// 0x03, 0x06, 0x09 and 0x0a follow only for non-null arguments, in that order, so the keys
    /// stay ascending. For example, GetKeyAgreementAsync passes only subCommand 0x02 and protocol
    /// 2, which gives the two-entry map {1: 2, 2: 2}.
    /// </summary>
    public static byte[] EncodeClientPinRequest(int subCommand, int pinUvAuthProtocol, Dictionary<int, object>? keyAgreement = null, byte[]? pinHashEnc = null, byte? permissions = null, string? rpId = null)
    {
        // Maps are opened with a null length because their entry count is not known up front.
        // convertIndefiniteLengthEncodings makes the writer emit them with definite lengths in the
        // final encoding.
        var writer = new CborWriter(CborConformanceMode.Ctap2Canonical, convertIndefiniteLengthEncodings: true);
        writer.WriteStartMap(null);
        writer.WriteInt32(0x01);
        writer.WriteInt32(pinUvAuthProtocol);
        writer.WriteInt32(0x02);
        writer.WriteInt32(subCommand);
        if (keyAgreement != null)
        {
            writer.WriteInt32(0x03);
            WriteMap(writer, keyAgreement);
        }

        if (pinHashEnc != null)
        {
            writer.WriteInt32(0x06);
            writer.WriteByteString(pinHashEnc);
        }

        if (permissions != null)
        {
            writer.WriteInt32(0x09);
            // The byte permissions value is widened to int and written as an unsigned integer.
            writer.WriteInt32(permissions.Value);
        }

        if (rpId != null)
        {
            writer.WriteInt32(0x0a);
            writer.WriteTextString(rpId);
        }

        writer.WriteEndMap();
        return writer.Encode();
    }

    /// <summary>
    /// Builds an authenticatorGetAssertion request. rpId and clientDataHash are always written. A
    /// null or empty allowList is left out entirely rather than sent as an empty array, and the
    /// remaining optional keys follow in ascending order.
    /// </summary>
    public static byte[] EncodeGetAssertionRequest(string rpId, ReadOnlyMemory<byte> clientDataHash, PublicKeyCredentialDescriptor[]? allowList, AuthenticatorOptions? options, byte[]? pinUvAuthParam, int? pinUvAuthProtocol)
    {
        var writer = new CborWriter(CborConformanceMode.Ctap2Canonical, convertIndefiniteLengthEncodings: true);
        writer.WriteStartMap(null);
        writer.WriteInt32(0x01); // rpId
        writer.WriteTextString(rpId);
        writer.WriteInt32(0x02); // clientDataHash
        writer.WriteByteString(clientDataHash.Span);

        if (allowList != null && allowList.Length > 0)
        {
            writer.WriteInt32(0x03); // allowList
            // The array has a definite length equal to the descriptor count, and each descriptor
            // becomes a two-entry map.
            writer.WriteStartArray(allowList.Length);
            foreach (var cred in allowList)
            {
                writer.WriteStartMap(2);
                writer.WriteTextString("type");
                writer.WriteTextString(cred.Type);
                writer.WriteTextString("id");
                writer.WriteByteString(cred.Id);
                writer.WriteEndMap();
            }

            writer.WriteEndArray();
        }

        if (options != null)
        {
            writer.WriteInt32(0x05); // options
            // This map is written whenever options is non-null, even if neither flag is set, in
            // which case it is empty.
            writer.WriteStartMap(null);
            if (options.UserPresence.HasValue)
            {
                writer.WriteTextString("up");
                writer.WriteBoolean(options.UserPresence.Value);
            }

            if (options.UserVerification.HasValue)
            {
                writer.WriteTextString("uv");
                writer.WriteBoolean(options.UserVerification.Value);
            }

            writer.WriteEndMap();
        }

        if (pinUvAuthParam != null)
        {
            writer.WriteInt32(0x06); // pinUvAuthParam
            writer.WriteByteString(pinUvAuthParam);
        }

        if (pinUvAuthProtocol != null)
        {
            writer.WriteInt32(0x07); // pinUvAuthProtocol
            writer.WriteInt32(pinUvAuthProtocol.Value);
        }

        writer.WriteEndMap();
        return writer.Encode();
    }

    /// <summary>
    /// Writes an integer-keyed map in dictionary enumeration order and delegates each value to
    /// WriteValue. WriteValue throws NotSupportedException for anything other than byte[], string,
    /// int, long or bool.
    /// </summary>
    private static void WriteMap(CborWriter writer, Dictionary<int, object> map)
    {
        writer.WriteStartMap(null);
        foreach (var kvp in map)
        {
            writer.WriteInt32(kvp.Key);
            WriteValue(writer, kvp.Value);
        }

        writer.WriteEndMap();
    }

    /// <summary>
    /// Handles both array forms. ReadStartArray returns null for an indefinite-length array, so
    /// int.MaxValue becomes the bound and the loop ends on the EndArray state instead. For a
    /// definite array of 3 items, the loop stops once i reaches 3.
    /// </summary>
    private static object?[] ReadArray(CborReader reader)
    {
        var list = new List<object?>();
        var length = reader.ReadStartArray() ?? int.MaxValue;
        for (var i = 0; i < length && reader.PeekState() != CborReaderState.EndArray; i++)
        {
            list.Add(ReadValue(reader));
        }

        reader.ReadEndArray();
        return list.ToArray();
    }

    /// <summary>
    /// Reads a map with integer keys, where a duplicate key keeps the last value. ReadValue either
    /// returns a non-null value or throws, which is why the null-forgiving assignment holds.
    /// </summary>
    private static Dictionary<int, object> ReadIntKeyMap(CborReader reader)
    {
        var result = new Dictionary<int, object>();
        reader.ReadStartMap();
        while (reader.PeekState() != CborReaderState.EndMap)
        {
            var key = reader.ReadInt32();
            var value = ReadValue(reader);
            result[key] = value!;
        }

        reader.ReadEndMap();
        return result;
    }

    /// <summary>
    /// Works like ReadIntKeyMap but with text keys; a key that is not a text string makes
    /// ReadTextString throw.
    /// </summary>
    private static Dictionary<string, object> ReadMap(CborReader reader)
    {
        var result = new Dictionary<string, object>();
        reader.ReadStartMap();
        while (reader.PeekState() != CborReaderState.EndMap)
        {
            var key = reader.ReadTextString();
            var value = ReadValue(reader);
            result[key] = value!;
        }

        reader.ReadEndMap();
        return result;
    }

    /// <summary>
    /// Maps each CBOR major type to a boxed value: unsigned integers become ulong and negative
    /// integers become long, and arrays and maps recurse. A negative integer below long.MinValue
    /// makes ReadInt64 throw. Tags, floats, null and other simple values throw
    /// NotSupportedException.
    /// </summary>
    private static object? ReadValue(CborReader reader)
    {
        return reader.PeekState() switch
        {
            CborReaderState.TextString => reader.ReadTextString(),
            CborReaderState.ByteString => reader.ReadByteString(),
            CborReaderState.UnsignedInteger => reader.ReadUInt64(),
            CborReaderState.NegativeInteger => reader.ReadInt64(),
            CborReaderState.Boolean => reader.ReadBoolean(),
            CborReaderState.StartArray => ReadArray(reader),
            CborReaderState.StartMap => ReadMap(reader),
            _ => throw new NotSupportedException($"Unsupported CBOR state: {reader.PeekState()}")
        };
    }

    /// <summary>
    /// Dispatches on the runtime type of value; int and long both become CBOR integers whose major
    /// type follows their sign.
    /// </summary>
    private static void WriteValue(CborWriter writer, object value)
    {
        switch (value)
        {
            case byte[] bytes:
                writer.WriteByteString(bytes);
                break;
            case string text:
                writer.WriteTextString(text);
                break;
            case int i:
                writer.WriteInt32(i);
                break;
            case long l:
                writer.WriteInt64(l);
                break;
            case bool b:
                writer.WriteBoolean(b);
                break;
            default:
                throw new NotSupportedException($"Unsupported value type: {value.GetType()}");
        }
    }
}
