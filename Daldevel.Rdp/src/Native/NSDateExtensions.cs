using Foundation;

namespace Daldevel.Rdp.Native;

internal static class NSDateExtensions
{
    /// <summary>
    /// The date as a Windows file time: 100-nanosecond steps since 1601, in UTC, split in halves.
    /// </summary>
    public static FILETIME ToFILETIME(this NSDate date)
    {
        var fileTime = ((DateTime)date).ToFileTimeUtc();
        return new FILETIME { dwLowDateTime = Utilities.LowDWORD((ulong)fileTime), dwHighDateTime = Utilities.HighDWORD((ulong)fileTime) };
    }
}
