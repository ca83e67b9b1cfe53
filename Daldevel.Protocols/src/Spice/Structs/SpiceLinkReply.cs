using System.Runtime.InteropServices;

namespace Daldevel.Protocols.Spice.Structs;

/// <summary>
/// The server's link reply: the link error, its RSA public key (DER, 1024 bits) for the ticket,
/// and the capability counts, followed by the first word of common capabilities. Every channel
/// sends that word; the channel capabilities that may follow are not part of the struct, since
/// some channels send none.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal unsafe struct SpiceLinkReply
{
    public const int SPICE_TICKET_PUBKEY_BYTES = 162;

    public uint error;
    public fixed byte pub_key[SPICE_TICKET_PUBKEY_BYTES];
    public uint num_common_caps;
    public uint num_channel_caps;
    public uint caps_offset;
    public uint common_caps;

    /// <summary>
    /// Where the public key starts in the reply body.
    /// </summary>
    public readonly uint pub_key_offset => 4;

    public readonly uint pub_key_size => SPICE_TICKET_PUBKEY_BYTES;

    /// <summary>
    /// The reply carries no session id (the main channel's init message does): 0.
    /// </summary>
    public readonly uint session_id => 0;

    /// <summary>
    /// Channel capabilities are not read (a channel may send none): 0.
    /// </summary>
    public readonly uint channel_caps => 0;
}
