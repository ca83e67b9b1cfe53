/*
 * Converts the Mach absolute-time counter to nanoseconds and to a TimeSpan uptime. The timebase
 * ratio is fetched lazily, once, by calling mach_timebase_info into unmanaged memory that is freed
 * afterwards.
 */
using System;
using System.Runtime.InteropServices;

static class MachTimeConverter
{
#pragma warning disable IDE1006 // Naming Styles
    [DllImport("libc", CharSet = CharSet.Auto)]
    private static extern ulong mach_absolute_time();
    [DllImport("libc", CharSet = CharSet.Auto)]
    private static extern int mach_timebase_info(nint timebaseInfoPtr);
#pragma warning restore IDE1006 // Naming Styles
    struct TimebaseInfo
    {
        public uint Numerator;
        public uint Denominator;
    }
    private static readonly Lazy<TimebaseInfo> timebaseInfo = new Lazy<TimebaseInfo>(GetInfo);
    private static TimebaseInfo GetInfo()
    {
        var ptr = Marshal.AllocHGlobal(Marshal.SizeOf<TimebaseInfo>());
        try
        {
            int result = mach_timebase_info(ptr);
            // Lazy's default mode caches an exception thrown here, so later calls rethrow it.
            if (result != 0)
                throw new System.InvalidOperationException($"Failed to get mach timebase info, error: {result}");

            return Marshal.PtrToStructure<TimebaseInfo>(ptr);
        }
        finally
        {
            Marshal.FreeHGlobal(ptr);
        }
    }
    public static ulong ConvertToNanoseconds()
    {
        ulong machTime = mach_absolute_time();
        var info = timebaseInfo.Value;
        // Multiplies before dividing to keep precision; with a numerator of 125 and a denominator
        // of 3, 3,000 counter units give 125,000 ns.
        ulong nanoseconds = machTime * info.Numerator / info.Denominator;
        return nanoseconds;
    }
    public static System.TimeSpan GetUptime()
    {
        // TimeSpan ticks are 100 ns each, so 125,000 ns becomes 1,250 ticks.
        return System.TimeSpan.FromTicks((long)(ConvertToNanoseconds() / 100));
    }
}
