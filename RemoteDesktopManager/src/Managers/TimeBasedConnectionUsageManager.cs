/*
 * Decides whether a connection may be used at the current moment from its day rule and its hour
 * rule; either rule can defer to the data source's settings. HasAccess first refuses any
 * restricted rule while offline. It then checks the day against the local weekday and the hour
 * window against the current UTC time, and both must pass. TimeSpanToString and IsWeekEnd are
 * small helpers for display and for the day test.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class TimeBasedConnectionUsageManager
    {
        /// <summary>
        /// Whether the entry may be used now, and whether it is refused only because its time rule can't be
        /// checked offline.
        /// </summary>
        public static (bool hasAccess, bool isOfflineRestricted) HasAccess(TimeBasedUsageSettings connectionSettings, TimeBasedUsageSettings dataSourceSettings, DateTime currentUtcTime, bool isOffline)
        {
            // Both variables start as the connection's settings. Each switches to the data
            // source's settings on its own when its rule says Datasource, so the day rule and the
            // hour rule can come from different sources.
            var localSetting = connectionSettings;
            var timeSetting = connectionSettings;

            // No settings means no restriction, so access is granted.
            if (connectionSettings == null) { return (true, false); }
            
            var days = connectionSettings.TimeBasedUsageDays;
            var hours = connectionSettings.TimeBasedUsageHours;

            // This check runs before Datasource is resolved. Any day or hour rule other than
            // AnyDay and AnyTime, including Datasource and Inherited, is therefore refused offline
            // with the offline flag set.
            if (((days != TimeBasedConnectionUsageDays.AnyDay) && isOffline) || 
                ((hours != TimeBasedConnectionUsageHours.AnyTime) && isOffline))
            {
                return (false, true);
            }

            bool daysOK = true;
            bool hoursOK = true;

            // The weekday is taken in the machine's local time zone, not in UTC, so near midnight
            // it can differ from the UTC day.
            DayOfWeek localDayOfWeek = currentUtcTime.ToLocalTime().DayOfWeek;

            // Resolved only one level deep: if the data source also says Datasource, the switch
            // below passes the day check. dataSourceSettings must not be null when this branch is
            // taken.
            if (days == TimeBasedConnectionUsageDays.Datasource)
            {
                days = dataSourceSettings.TimeBasedUsageDays;
                localSetting = dataSourceSettings;
            }

            switch (days)
            {
                case TimeBasedConnectionUsageDays.WeekDays:
                    daysOK = !IsWeekEnd(localDayOfWeek);
                    break;

                case TimeBasedConnectionUsageDays.WeekEnds:
                    daysOK = IsWeekEnd(localDayOfWeek);
                    break;

                case TimeBasedConnectionUsageDays.Custom:

                    // SelectedDayOfWeek is treated as a bit set of Days, and the check passes when
                    // today's bit is included. For example, a selection of Monday and Wednesday
                    // allows Wednesday but not Tuesday.
                    var localDays = (Days)localSetting.SelectedDayOfWeek;
                    Days currentDayOfWeek = (Days) 0;

                    switch (localDayOfWeek)
                    {
                        case DayOfWeek.Monday:
                            currentDayOfWeek = Days.Monday;
                            break;
                        case DayOfWeek.Tuesday:
                            currentDayOfWeek = Days.Tuesday;
                            break;
                        case DayOfWeek.Wednesday:
                            currentDayOfWeek = Days.Wednesday;
                            break;
                        case DayOfWeek.Thursday:
                            currentDayOfWeek = Days.Thursday;
                            break;
                        case DayOfWeek.Friday:
                            currentDayOfWeek = Days.Friday;
                            break;
                        case DayOfWeek.Saturday:
                            currentDayOfWeek = Days.Saturday;
                            break;
                        case DayOfWeek.Sunday:
                            currentDayOfWeek = Days.Sunday;
                            break;
                    }

                    daysOK = (localDays & currentDayOfWeek) == currentDayOfWeek;

                    break;
                // These cases leave daysOK true, so the day rule places no limit.
                case TimeBasedConnectionUsageDays.AnyDay:
                    break;
                case TimeBasedConnectionUsageDays.Datasource:
                    break;
                case TimeBasedConnectionUsageDays.Inherited:
                    break;
                default:
                    break;
            }

            if (hours == TimeBasedConnectionUsageHours.Datasource)
            {
                hours = dataSourceSettings.TimeBasedUsageHours;

                timeSetting = dataSourceSettings;
            }

            switch (hours)
            {
                case TimeBasedConnectionUsageHours.Custom:
                    try
                    {
                        var localNow = currentUtcTime.ToLocalTime();
                        // Offset of UTC from local time, in hours; on a machine at UTC-5 this is
                        // +5.
                        double timeZoneHoursDifference = (currentUtcTime - localNow).TotalHours;

                        // The stored start and end are read as times of day, placed on today's
                        // local date and shifted by the offset into UTC. At UTC-5, a start of
                        // 08:00 becomes 13:00 UTC, so a currentUtcTime of 14:00 on that date falls
                        // after it.
                        var start = localNow.Date.Add(DateTime.Parse(timeSetting.TimeBasedUsageStartTime).TimeOfDay)
                            .AddHours(timeZoneHoursDifference);

                        var end = localNow.Date.Add(DateTime.Parse(timeSetting.TimeBasedUsageEndTime).TimeOfDay)
                            .AddHours(timeZoneHoursDifference);

                        var currentTime = currentUtcTime;

                        // Both ends are inclusive. Because both times sit on the same date, a
                        // window whose end is earlier than its start matches no moment.
                        hoursOK = currentTime >= start && currentTime <= end;
                    }
                    catch (Exception e)
                    {
                        hoursOK = false;
                        BusinessManager.LogService.LogDebug(e);
                    }

                    break;
                case TimeBasedConnectionUsageHours.AnyTime:
                    break;
                case TimeBasedConnectionUsageHours.Datasource:
                    break;
                case TimeBasedConnectionUsageHours.Inherited:
                    break;
                default:
                    break;
            }

            // Access needs both checks to pass. The offline flag is false here because offline
            // calls reach this point only when both rules are unrestricted.
            return (daysOK && hoursOK, false);
        }

        /// <summary>
        /// Formats the value as two-digit hours and minutes, with the colon escaped. Any whole days
        /// are dropped, so 1 day 2 h 30 min gives 02:30.
        /// </summary>
        public static string TimeSpanToString(TimeSpan timeSpan)
        {
            return timeSpan.ToString(@"hh\:mm");
        }

        /// <summary>
        /// Saturday and Sunday count as the weekend.
        /// </summary>
        static bool IsWeekEnd(DayOfWeek dayOfWeek)
        {
            return dayOfWeek == DayOfWeek.Saturday ||
                   dayOfWeek == DayOfWeek.Sunday;
        }
    }
}
