namespace Daldevel.Protocols.Core;

/// <summary>
/// The inputs channel of a session. Keys and mouse events go out through the session's SendKey* and
/// SendMouse* methods, which queue them on this channel's connection.
/// </summary>
internal class SpiceInputsChannel
{
    private readonly Spice spice;

    public SpiceInputsChannel(Spice spice)
    {
        this.spice = spice;
    }
}
