namespace Daldevel.Protocols.Spice.Structs;

/// <summary>
/// Result of a link or of its ticket.
/// </summary>
internal enum LinkError : uint
{
    LINK_ERR_OK,
    LINK_ERR_ERROR,
    LINK_ERR_INVALID_MAGIC,
    LINK_ERR_INVALID_DATA,
    LINK_ERR_VERSION_MISMATCH,
    LINK_ERR_NEED_SECURED,
    LINK_ERR_NEED_UNSECURED,
    LINK_ERR_PERMISSION_DENIED,
    LINK_ERR_BAD_CONNECTION_ID,
    LINK_ERR_CHANNEL_NOT_AVAILABLE,
}
