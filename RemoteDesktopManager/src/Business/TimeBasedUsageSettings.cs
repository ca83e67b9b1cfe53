/*
 * Holds the time window in which a connection may be used: day and hour enums, a selected day of
 * week, and start and end times kept as raw strings. The strings are not parsed or validated here.
 */
using System;
using System.Xml.Serialization;


using D = System.Diagnostics;

using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [QueryResult]
    public class TimeBasedUsageSettings {
        /// <summary>
        /// Empty strings match the DefaultValue("") attributes, so unset times are omitted when
        /// serialized.
        /// </summary>
        public TimeBasedUsageSettings() {
            TimeBasedUsageStartTime = String.Empty;
            TimeBasedUsageEndTime = String.Empty;
        }
        [DefaultValue(0)]
        public int SelectedDayOfWeek { get; set; }
        [DefaultValue(TimeBasedConnectionUsageDays.AnyDay)]
        public TimeBasedConnectionUsageDays TimeBasedUsageDays { get; set; }
        [DefaultValue("")]
        public string TimeBasedUsageEndTime { get; set; }
        [DefaultValue(TimeBasedConnectionUsageHours.AnyTime)]
        public TimeBasedConnectionUsageHours TimeBasedUsageHours { get; set; }
        [DefaultValue("")]
        public string TimeBasedUsageStartTime { get; set; }
    }
}
