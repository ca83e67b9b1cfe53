using PririLix.Avocent.Protocol;

namespace PririLix.Avocent.Connection;

/// <summary>
/// Raw frame that the established connection does not handle itself; it is
/// passed to the opt-in opaque frame callback.
/// </summary>
internal readonly record struct AvocentOpaqueFrame(
    AvocentProtocolFamily Family,
    ushort MessageType,
    ReadOnlyMemory<byte> Bytes);
