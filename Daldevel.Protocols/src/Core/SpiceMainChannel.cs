using System.Buffers.Binary;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Requests that the session sends on the main channel.
/// </summary>
internal class SpiceMainChannel
{
    private readonly Spice spice;

    public SpiceMainChannel(Spice spice)
    {
        this.spice = spice;
    }

    /// <summary>
    /// Asks the server for a mouse mode (SPICE_MOUSE_MODE); its answer comes back as a mouse mode
    /// message.
    /// </summary>
    public void RequestMouseMode(uint mode)
    {
        Span<byte> data = stackalloc byte[4];
        BinaryPrimitives.WriteUInt32LittleEndian(data, mode);
        spice.SendMainMessage(SPICE_MSGC.SPICE_MSGC_MAIN_MOUSE_MODE_REQUEST, data);
    }
}
