using System.Runtime.InteropServices;

/// <summary>
/// Core Media's CMTime, passed by value to and from AVFoundation: a rational time Value/TimeScale,
/// its validity flags and epoch, in that order.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct CmTime
{
    private const uint ValidFlag = 1;

    public long Value;
    public int TimeScale;
    public uint Flags;
    public long Epoch;

    /// <summary>
    /// Zero seconds, valid (kCMTimeZero).
    /// </summary>
    public static readonly CmTime Zero = new CmTime { Value = 0, TimeScale = 1, Flags = ValidFlag };

    /// <summary>
    /// The time in TimeSpan ticks (ten million a second).
    /// </summary>
    public static CmTime FromTimeSpan(System.TimeSpan time) => new CmTime { Value = time.Ticks, TimeScale = (int)System.TimeSpan.TicksPerSecond, Flags = ValidFlag };

    /// <summary>
    /// Value over TimeScale; 0 for an invalid time or a zero time scale.
    /// </summary>
    public readonly double Seconds => (Flags & ValidFlag) == 0 || TimeScale == 0 ? 0d : (double)Value / TimeScale;
}
