namespace Daldevel.Protocols.Spice.Structs;

/// <summary>
/// Link constants: the magic and version of the protocol and the common capabilities.
/// </summary>
internal static class LinkMessage
{
    /// <summary>
    /// "REDQ" read as a little-endian word.
    /// </summary>
    public const uint SPICE_MAGIC = 0x51444552;

    public const uint SPICE_VERSION_MAJOR = 2;

    /// <summary>
    /// The ticket is an RSA-OAEP encrypted password (the client does not select another method).
    /// </summary>
    public const uint COMMON_CAP_RSA_AUTH = 1u << 1;

    /// <summary>
    /// Messages after the link carry the 6-byte header (type and size) instead of the 18-byte one.
    /// </summary>
    public const uint COMMON_CAP_MINI_HEADER = 1u << 3;
}
