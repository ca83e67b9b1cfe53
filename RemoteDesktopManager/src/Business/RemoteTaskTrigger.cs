/*
 * RemoteTaskTrigger is an XML-serializable record of one scheduled-task trigger: its timing
 * boundaries, delays, repetition settings and calendar selections as flag enums. The constructor
 * sets every property to the same value its DefaultValue attribute declares.
 * RemoteTaskTriggerExtensions holds private helpers that turn those flag enums and duration
 * strings into display text. Each helper builds its text from UIResources labels. The day, week
 * and month helpers test each flag bit in a fixed order, so their output always follows calendar
 * order whatever order the bits were set in.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The serializer assembly attribute makes XmlSerializer look for a pregenerated serializer in
    /// the named assembly instead of generating one at run time, so new or renamed properties must
    /// stay in step with that assembly.
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    public class RemoteTaskTrigger
    {
        /// <summary>
        /// Each assignment matches the property's DefaultValue attribute. XmlSerializer omits a
        /// property whose value equals its DefaultValue and leaves it unset when reading. A fresh
        /// instance therefore holds the same values as one read from XML that lacked those
        /// elements.
        /// </summary>
        public RemoteTaskTrigger()
        {
            this.EndBoundary = string.Empty;
            this.StartBoundary = string.Empty;
            this.Enabled = false;
            this.ExecutionTimeLimit = string.Empty;
            this.Delay = string.Empty;
            this.RandomDelay = string.Empty;
            this.MonthsOfYear = TaskMonthsOfYear.January;
            this.WeeksOfMonth = TaskWeeksOfMonth.First;
            this.DaysOfWeek = TaskDaysOfWeek.Monday;
            this.RunOnLastWeekOfMonth = false;
            this.RunOnLastDayOfMonth = false;
            this.DaysInterval = 0;
            this.WeeksInterval = 0;
            this.DaysOfMonth = TaskDaysOfMonth._1;
            this.Subscription = string.Empty;
            // A new trigger is of the Idle type and disabled until a caller changes Type and
            // Enabled.
            this.Type = RemoteTaskTriggerType.Idle;
            this.RepetitionDuration = string.Empty;
            this.RepetitionInterval = string.Empty;
            this.RepetitionStopAtDurationEnd = false;
            this.RepetitionEnabled = false;
            this.UserId = string.Empty;
            this.Id = string.Empty;
        }

        /// <summary>
        /// The interval properties are short, so intervals are limited to 32767. Zero is both the
        /// constructor value and the default, so a zero interval is never written out.
        /// </summary>
        [DefaultValue(0)]
        public short DaysInterval { get; set; }

        [DefaultValue(TaskDaysOfMonth._1)]
        public TaskDaysOfMonth DaysOfMonth { get; set; }

        [DefaultValue(TaskDaysOfWeek.Monday)]
        public TaskDaysOfWeek DaysOfWeek { get; set; }

        [DefaultValue("")]
        public string Delay { get; set; }

        [DefaultValue(false)]
        public bool Enabled { get; set; }

        [DefaultValue("")]
        public string EndBoundary { get; set; }

        [DefaultValue("")]
        public string ExecutionTimeLimit { get; set; }

        [DefaultValue("")]
        public string Id { get; set; }

        [DefaultValue(TaskMonthsOfYear.January)]
        public TaskMonthsOfYear MonthsOfYear { get; set; }

        [DefaultValue("")]
        public string RandomDelay { get; set; }

        [DefaultValue("")]
        public string RepetitionDuration { get; set; }

        [DefaultValue(false)]
        public bool RepetitionEnabled { get; set; }

        [DefaultValue("")]
        public string RepetitionInterval { get; set; }

        [DefaultValue(false)]
        public bool RepetitionStopAtDurationEnd { get; set; }

        [DefaultValue(false)]
        public bool RunOnLastDayOfMonth { get; set; }

        [DefaultValue(false)]
        public bool RunOnLastWeekOfMonth { get; set; }

        [DefaultValue("")]
        public string StartBoundary { get; set; }

        [DefaultValue("")]
        public string Subscription { get; set; }

        [DefaultValue(RemoteTaskTriggerType.Idle)]
        public RemoteTaskTriggerType Type { get; set; }

        /// <summary>
        /// XmlAnyElement collects any child elements that match no property here, and writes them
        /// back when serializing. Data from a newer schema survives a read-then-write round trip.
        /// It stays null when there are none.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] UnknownProperties { get; set; }

        [DefaultValue("")]
        public string UserId { get; set; }

        [DefaultValue(0)]
        public short WeeksInterval { get; set; }

        [DefaultValue(TaskWeeksOfMonth.First)]
        public TaskWeeksOfMonth WeeksOfMonth { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. The strings and enums are independent, but
        /// UnknownProperties is the same array in both objects, so changing its elements affects
        /// the original too.
        /// </summary>
        public RemoteTaskTrigger Copy()
        {
            return this.MemberwiseClone() as RemoteTaskTrigger;
        }
    }

    public static class RemoteTaskTriggerExtensions
    {
        /// <summary>
        /// This date-time string in ISO 8601 layout, far in the future, is held as a constant in
        /// the class.
        /// </summary>
        private const string DEFAULT_END_BOUNDARY = "9998-12-31T12:00:00";

        /// <summary>
        /// Lists every selected day of the month as its number followed by a space, in ascending
        /// order. If lastDay is set, the "last" label is appended. For example, _1|_15 with lastDay
        /// true gives "1 15 " plus lblLast. No selected days and lastDay false gives an empty
        /// string.
        /// </summary>
        private static string GetDaysOfMonth(TaskDaysOfMonth days, bool lastDay)
        {
            var result = string.Empty;

            // Each test masks one bit, so combined flag values are handled one day at a time. Any
            // bits outside _1.._31 are ignored.
            if ((days & TaskDaysOfMonth._1) == TaskDaysOfMonth._1)
            {
                result += $"{1} ";
            }

            if ((days & TaskDaysOfMonth._2) == TaskDaysOfMonth._2)
            {
                result += $"{2} ";
            }

            if ((days & TaskDaysOfMonth._3) == TaskDaysOfMonth._3)
            {
                result += $"{3} ";
            }

            if ((days & TaskDaysOfMonth._4) == TaskDaysOfMonth._4)
            {
                result += $"{4} ";
            }

            if ((days & TaskDaysOfMonth._5) == TaskDaysOfMonth._5)
            {
                result += $"{5} ";
            }

            if ((days & TaskDaysOfMonth._6) == TaskDaysOfMonth._6)
            {
                result += $"{6} ";
            }

            if ((days & TaskDaysOfMonth._7) == TaskDaysOfMonth._7)
            {
                result += $"{7} ";
            }

            if ((days & TaskDaysOfMonth._8) == TaskDaysOfMonth._8)
            {
                result += $"{8} ";
            }

            if ((days & TaskDaysOfMonth._9) == TaskDaysOfMonth._9)
            {
                result += $"{9} ";
            }

            if ((days & TaskDaysOfMonth._10) == TaskDaysOfMonth._10)
            {
                result += $"{10} ";
            }

            if ((days & TaskDaysOfMonth._11) == TaskDaysOfMonth._11)
            {
                result += $"{11} ";
            }

            if ((days & TaskDaysOfMonth._12) == TaskDaysOfMonth._12)
            {
                result += $"{12} ";
            }

            if ((days & TaskDaysOfMonth._13) == TaskDaysOfMonth._13)
            {
                result += $"{13} ";
            }

            if ((days & TaskDaysOfMonth._14) == TaskDaysOfMonth._14)
            {
                result += $"{14} ";
            }

            if ((days & TaskDaysOfMonth._15) == TaskDaysOfMonth._15)
            {
                result += $"{15} ";
            }

            if ((days & TaskDaysOfMonth._16) == TaskDaysOfMonth._16)
            {
                result += $"{16} ";
            }

            if ((days & TaskDaysOfMonth._17) == TaskDaysOfMonth._17)
            {
                result += $"{17} ";
            }

            if ((days & TaskDaysOfMonth._18) == TaskDaysOfMonth._18)
            {
                result += $"{18} ";
            }

            if ((days & TaskDaysOfMonth._19) == TaskDaysOfMonth._19)
            {
                result += $"{19} ";
            }

            if ((days & TaskDaysOfMonth._20) == TaskDaysOfMonth._20)
            {
                result += $"{20} ";
            }

            if ((days & TaskDaysOfMonth._21) == TaskDaysOfMonth._21)
            {
                result += $"{21} ";
            }

            if ((days & TaskDaysOfMonth._22) == TaskDaysOfMonth._22)
            {
                result += $"{22} ";
            }

            if ((days & TaskDaysOfMonth._23) == TaskDaysOfMonth._23)
            {
                result += $"{23} ";
            }

            if ((days & TaskDaysOfMonth._24) == TaskDaysOfMonth._24)
            {
                result += $"{24} ";
            }

            if ((days & TaskDaysOfMonth._25) == TaskDaysOfMonth._25)
            {
                result += $"{25} ";
            }

            if ((days & TaskDaysOfMonth._26) == TaskDaysOfMonth._26)
            {
                result += $"{26} ";
            }

            if ((days & TaskDaysOfMonth._27) == TaskDaysOfMonth._27)
            {
                result += $"{27} ";
            }

            if ((days & TaskDaysOfMonth._28) == TaskDaysOfMonth._28)
            {
                result += $"{28} ";
            }

            if ((days & TaskDaysOfMonth._29) == TaskDaysOfMonth._29)
            {
                result += $"{29} ";
            }

            if ((days & TaskDaysOfMonth._30) == TaskDaysOfMonth._30)
            {
                result += $"{30} ";
            }

            if ((days & TaskDaysOfMonth._31) == TaskDaysOfMonth._31)
            {
                result += $"{31} ";
            }

            // The last-day option is a separate bool rather than a flag bit, so it always comes
            // after the numbered days.
            if (lastDay)
            {
                result += UIResources.lblLast;
            }

            return result;
        }

        /// <summary>
        /// Concatenates the label of each selected weekday in Sunday-to-Saturday order with no
        /// separator added, so any spacing must come from the labels themselves. A zero flag yields
        /// an empty string.
        /// </summary>
        private static string GetDaysOfWeek(TaskDaysOfWeek flag)
        {
            var result = string.Empty;
            if ((flag & TaskDaysOfWeek.Sunday) == TaskDaysOfWeek.Sunday)
            {
                result += UIResources.lblSunday;
            }

            if ((flag & TaskDaysOfWeek.Monday) == TaskDaysOfWeek.Monday)
            {
                result += UIResources.lblMonday;
            }

            if ((flag & TaskDaysOfWeek.Tuesday) == TaskDaysOfWeek.Tuesday)
            {
                result += UIResources.lblTuesday;
            }

            if ((flag & TaskDaysOfWeek.Wednesday) == TaskDaysOfWeek.Wednesday)
            {
                result += UIResources.lblWednesday;
            }

            if ((flag & TaskDaysOfWeek.Thursday) == TaskDaysOfWeek.Thursday)
            {
                result += UIResources.lblThursday;
            }

            if ((flag & TaskDaysOfWeek.Friday) == TaskDaysOfWeek.Friday)
            {
                result += UIResources.lblFriday;
            }

            if ((flag & TaskDaysOfWeek.Saturday) == TaskDaysOfWeek.Saturday)
            {
                result += UIResources.lblSaturday;
            }

            return result;
        }

        /// <summary>
        /// Same pattern as the weekday helper, for months January through December. Labels are
        /// joined in calendar order and an empty flag set gives an empty string.
        /// </summary>
        private static string GetMonthsOfYear(TaskMonthsOfYear months)
        {
            var result = string.Empty;
            if ((months & TaskMonthsOfYear.January) == TaskMonthsOfYear.January)
            {
                result += UIResources.lblJanuary;
            }

            if ((months & TaskMonthsOfYear.February) == TaskMonthsOfYear.February)
            {
                result += UIResources.lblFebruary;
            }

            if ((months & TaskMonthsOfYear.March) == TaskMonthsOfYear.March)
            {
                result += UIResources.lblMarch;
            }

            if ((months & TaskMonthsOfYear.April) == TaskMonthsOfYear.April)
            {
                result += UIResources.lblApril;
            }

            if ((months & TaskMonthsOfYear.May) == TaskMonthsOfYear.May)
            {
                result += UIResources.lblMay;
            }

            if ((months & TaskMonthsOfYear.June) == TaskMonthsOfYear.June)
            {
                result += UIResources.lblJune;
            }

            if ((months & TaskMonthsOfYear.July) == TaskMonthsOfYear.July)
            {
                result += UIResources.lblJuly;
            }

            if ((months & TaskMonthsOfYear.August) == TaskMonthsOfYear.August)
            {
                result += UIResources.lblAugust;
            }

            if ((months & TaskMonthsOfYear.September) == TaskMonthsOfYear.September)
            {
                result += UIResources.lblSeptember;
            }

            if ((months & TaskMonthsOfYear.October) == TaskMonthsOfYear.October)
            {
                result += UIResources.lblOctober;
            }

            if ((months & TaskMonthsOfYear.November) == TaskMonthsOfYear.November)
            {
                result += UIResources.lblNovember;
            }

            if ((months & TaskMonthsOfYear.December) == TaskMonthsOfYear.December)
            {
                result += UIResources.lblDecember;
            }

            return result;
        }

        /// <summary>
        /// Turns a duration string shaped like ISO 8601 ("P1DT2H", "PT15M") into "number unit "
        /// pairs. Before 'T', 'M' means months; after it, 'M' means minutes. For "P1DT2H" the
        /// result is "1 days-label 2 hours-label ". A null argument throws when Length is read.
        /// </summary>
        private static string GetPeriodOfTime(string pt)
        {
            var minutes = false;
            var result = string.Empty;
            var temp = string.Empty;

            // The loop stops one character before the end because each digit looks ahead at pt[t +
            // 1]. The final unit letter is only ever read as that lookahead. A string shorter than
            // two characters, including an empty one, runs no iterations and returns an empty
            // string.
            for (var t = 0; t <= (pt.Length - 2); t++)
            {
                var unitOfTime = string.Empty;
                switch (pt[t])
                {
                    // The leading 'P' designator carries no value and is skipped.
                    case 'P':
                        break;
                    // Once 'T' is seen, every later 'M' is read as minutes. There is no way back
                    // to the month meaning within the same string.
                    case 'T':
                        minutes = true;
                        break;
                    default:
                        if (!char.IsDigit(pt[t]))
                        {
                            // A non-digit here is a unit letter already handled by the lookahead,
                            // so it only clears the accumulated digits before the next number
                            // starts.
                            temp = string.Empty;
                        }
                        else if (char.IsDigit(pt[t + 1]))
                        {
                            // A digit followed by another digit is part of a multi-digit number.
                            // For "PT15M", '1' is buffered here and '5' completes "15" in the
                            // branch below.
                            temp += pt[t];
                        }
                        else
                        {
                            // The last digit of a number is added, and the next character picks
                            // the unit. A letter other than D, M, H or S leaves the unit empty, so
                            // the number is still emitted with a blank unit.
                            temp += pt[t];
                            switch (pt[t + 1])
                            {
                                case 'D':
                                    unitOfTime = UIResources.lblUnitOfTimeDays;
                                    break;
                                case 'M':
                                    unitOfTime = minutes ? UIResources.lblUnitOfTimeMinutes : UIResources.lblUnitOfTimeMonths;
                                    break;
                                case 'H':
                                    unitOfTime = UIResources.lblUnitOfTimeHours;
                                    break;
                                case 'S':
                                    unitOfTime = UIResources.lblUnitOfTimeSeconds;
                                    break;
                            }

                            // temp is not cleared here. The unit letter that follows is a
                            // non-digit, so the next iteration resets it before any new number
                            // begins.
                            result += $"{temp} {unitOfTime} ";
                        }

                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Concatenates the first-through-fourth week labels for each set bit, in order. The "last
        /// week" label is appended when lastweek is true. A zero flag with lastweek false returns
        /// an empty string.
        /// </summary>
        private static string GetWeeksOfMonth(TaskWeeksOfMonth weeks, bool lastweek)
        {
            var result = string.Empty;
            if ((weeks & TaskWeeksOfMonth.First) == TaskWeeksOfMonth.First)
            {
                result += UIResources.lblWeekOfMonthFirst;
            }

            if ((weeks & TaskWeeksOfMonth.Second) == TaskWeeksOfMonth.Second)
            {
                result += UIResources.lblWeekOfMonthSecond;
            }

            if ((weeks & TaskWeeksOfMonth.Third) == TaskWeeksOfMonth.Third)
            {
                result += UIResources.lblWeekOfMonthThird;
            }

            if ((weeks & TaskWeeksOfMonth.Fourth) == TaskWeeksOfMonth.Fourth)
            {
                result += UIResources.lblWeekOfMonthFourth;
            }

            // The last-week option is a separate bool, like the last-day option, and always comes
            // after the numbered weeks.
            if (lastweek)
            {
                result += UIResources.lblWeekOfMonthLast;
            }

            return result;
        }
    }
}
