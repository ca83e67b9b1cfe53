/*
 * Converts milliseconds to a TimeSpan at 10,000 ticks each, so 1,500 ms gives 15,000,000 ticks.
 */
using System;

internal static class DurationConverter
{
    public static TimeSpan FromMilliseconds(long milliseconds)
    {
        return new TimeSpan(milliseconds * 10000);
    }
}
