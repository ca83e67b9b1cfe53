namespace PririLix.Avalonia.Core;

/// <summary>Configures touch and stylus gesture interpretation.</summary>
public sealed class SessionGestureSettings
{
    /// <summary>Gets or sets the delay before press-and-hold becomes right click.</summary>
    public TimeSpan LongPressDelay
    {
        get;
        set
        {
            // Rejects zero as well as negatives, so the hold delay is always positive; the 250 ms
            // default passes.
            if (value <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(value), value, "Must be positive.");
            }

            field = value;
        }
    } = TimeSpan.FromMilliseconds(250);

    /// <summary>Gets or sets movement tolerance in display pixels.</summary>
    public double TouchSlop
    {
        get;
        set => field = Positive(value);
    } = 10;

    internal double PinchThreshold
    {
        get;
        set;
    } = 24;

    internal double MultiTapSlop
    {
        get;
        set;
    } = 40;

    internal TimeSpan MultiTapWindow
    {
        get;
        set;
    } = TimeSpan.FromMilliseconds(350);

    /// <summary>Gets or sets pixels per wheel notch.</summary>
    public double ScrollStepPixels
    {
        get;
        set => field = Positive(value);
    } = 20;

    /// <summary>
    /// Shared check for TouchSlop and ScrollStepPixels: NaN, infinities, zero and negatives throw,
    /// so the stored value is always finite and positive.
    /// </summary>
    private static double Positive(double value)
    {
        if (!double.IsFinite(value) || value <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(value), value, "Must be finite and positive.");
        }

        return value;
    }
}
