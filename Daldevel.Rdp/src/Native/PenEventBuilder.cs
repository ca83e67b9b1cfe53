namespace Daldevel.Rdp.Native;

/// <summary>
/// One pen event; the values left null are not sent.
/// </summary>
public class PenEventBuilder
{
    public PenEventType Flags { get; set; }

    public int DeviceId { get; set; }

    public int X { get; set; }

    public int Y { get; set; }

    public double? Pressure { get; set; }

    public uint? Rotation { get; set; }

    public int? TiltX { get; set; }

    public int? TiltY { get; set; }
}
