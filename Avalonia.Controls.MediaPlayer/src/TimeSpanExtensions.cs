using System;

internal static class TimeSpanExtensions
{
    /// <summary>
    /// Returns a <see cref="TimeSpan"/> that is clamped to be within the specified minimum and maximum values.
    /// </summary>
    /// <param name="time">The original <see cref="TimeSpan"/> value to be clamped.</param>
    /// <param name="min">The minimum <see cref="TimeSpan"/> value.</param>
    /// <param name="max">The maximum <see cref="TimeSpan"/> value.</param>
    /// <returns>A <see cref="TimeSpan"/> that is within the specified range.</returns>
    /// <exception cref="ArgumentException">
    /// Thrown when <paramref name="min"/> is greater than <paramref name="max"/>.
    /// </exception>
    public static TimeSpan Clamp(this TimeSpan time, TimeSpan min, TimeSpan max)
    {
        // Equal min and max are allowed and make the result that single value.
        if (min > max)
            throw new ArgumentException($"Minimum value ({min}) cannot be greater than maximum value ({max})");
        // For example, 5 s clamped to 1 s through 3 s gives 3 s, and 0 s gives 1 s.
        return time < min ? min : (time > max ? max : time);
    }
}
