namespace Daldevel.Protocols.Spice.Structs;

/// <summary>
/// The WebDAV port multiplexes the guest's HTTP clients: each chunk starts with the client id
/// (8 bytes) and the chunk size (2 bytes).
/// </summary>
internal static class SpiceWebDav
{
    public const int HEADER_SIZE = 10;
}
