/*
 * Keeps one time offset per Guid, shared by all callers under a single lock. On Windows every
 * offset is forgotten when the system clock changes, so GetTimeOffset returns null until
 * SetTimeOffset is called again.
 */
using System;
using System.Collections.Generic;
using Business = Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SystemEventsManager
    {
        private static readonly Dictionary<Guid, TimeSpan> timeOffset = new Dictionary<Guid, TimeSpan>();
        private static readonly object timeOffsetLock = new object();

        private static bool needTimeChangedRegistration = true;

        public static TimeSpan? GetTimeOffset(Guid key)
        {
            lock (timeOffsetLock)
            {
                if (!timeOffset.ContainsKey(key))
                {
                    return null;
                }

                return timeOffset[key];
            }
        }

        public static void SetTimeOffset(Guid key, TimeSpan offset)
        {
            // Subscribes to SystemEvents.TimeChanged once, on the first set; on other systems the
            // flag is still cleared, so offsets are never cleared there.
            if (needTimeChangedRegistration)
            {
                if (OperatingSystem.IsWindows())
                    Microsoft.Win32.SystemEvents.TimeChanged += SystemEvents_TimeChanged;
                needTimeChangedRegistration = false;
            }

            lock (timeOffsetLock)
            {
                // Works as add-or-replace: a new key is added and an existing one is overwritten.
                if (!timeOffset.ContainsKey(key))
                {
                    timeOffset.Add(key, offset);
                }

                timeOffset[key] = offset;
            }
        }

        private static void SystemEvents_TimeChanged(object sender, EventArgs e)
        {
            lock (timeOffsetLock)
            {
                timeOffset.Clear();
            }
        }
    }
}
