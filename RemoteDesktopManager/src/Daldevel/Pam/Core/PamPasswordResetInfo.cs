using System;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.Pam.Core
{
    /// <summary>
    /// When an account's password is reset: every so many units, or on a recurrence (every X days, weeks on
    /// given days, months on a day or a position of a weekday) between a start and an end date.
    /// </summary>
    public class PamPasswordResetInfo
    {
        public ResetPasswordScheduleMode ScheduleMode { get; set; }

        public PamResetPasswordFrequencyUnit ScheduleFrequencyUnit { get; set; }

        public int ScheduleFrequency { get; set; }

        public DateTime? ScheduleAtDateTime { get; set; }

        public RecurrenceMode RecurrenceMode { get; set; }

        public RecurrencePosition Position { get; set; }

        public DayOfWeek DayOfWeek { get; set; }

        public DayOfWeek[] DaysOfWeek { get; set; }

        public int EveryX { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? StartDateTimeUtc { get; set; }

        public DateTime? EndDate { get; set; }

        public int Version { get; set; }
    }
}
