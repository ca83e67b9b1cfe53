using System;
using System.Collections.Generic;

namespace RemoteDesktopManager.Business.Shared
{
    /// <summary>
    /// The time zones a data source's time-based usage may be set in: those of the system, which is where
    /// DataSourceSettings looks its SelectedTimeZoneID up again.
    /// </summary>
    public static class CustomTimeZoneManager
    {
        public static IReadOnlyCollection<TimeZoneInfo> GetCustomTimeZones()
        {
            return TimeZoneInfo.GetSystemTimeZones();
        }
    }
}
