/*
 * Bit-flag enums for task schedules: days of the month, weeks of the month, weekdays and months.
 * Each member holds one bit, so several can be combined with | and tested with HasFlag.
 * TaskTriggerUnitOfTime is a plain enum of time units instead.
 */
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Day n is bit n − 1. _31 = 1 &lt;&lt; 30 is the highest bit a positive int holds, and all 31
    /// days together make int.MaxValue. Description supplies the bare number, since an identifier
    /// can't start with a digit.
    /// </summary>
    [Flags]
    public enum TaskDaysOfMonth
    {
        [Description("1")]
        _1 = 1 << 0,

        [Description("2")]
        _2 = 1 << 1,

        [Description("3")]
        _3 = 1 << 2,

        [Description("4")]
        _4 = 1 << 3,

        [Description("5")]
        _5 = 1 << 4,

        [Description("6")]
        _6 = 1 << 5,

        [Description("7")]
        _7 = 1 << 6,

        [Description("8")]
        _8 = 1 << 7,

        [Description("9")]
        _9 = 1 << 8,

        [Description("10")]
        _10 = 1 << 9,

        [Description("11")]
        _11 = 1 << 10,

        [Description("12")]
        _12 = 1 << 11,

        [Description("13")]
        _13 = 1 << 12,

        [Description("14")]
        _14 = 1 << 13,

        [Description("15")]
        _15 = 1 << 14,

        [Description("16")]
        _16 = 1 << 15,

        [Description("17")]
        _17 = 1 << 16,

        [Description("18")]
        _18 = 1 << 17,

        [Description("19")]
        _19 = 1 << 18,

        [Description("20")]
        _20 = 1 << 19,

        [Description("21")]
        _21 = 1 << 20,

        [Description("22")]
        _22 = 1 << 21,

        [Description("23")]
        _23 = 1 << 22,

        [Description("24")]
        _24 = 1 << 23,

        [Description("25")]
        _25 = 1 << 24,

        [Description("26")]
        _26 = 1 << 25,

        [Description("27")]
        _27 = 1 << 26,

        [Description("28")]
        _28 = 1 << 27,

        [Description("29")]
        _29 = 1 << 28,

        [Description("30")]
        _30 = 1 << 29,

        [Description("31")]
        _31 = 1 << 30
    }

    /// <summary>
    /// Four bits, from First = 1 to Fourth = 8; there is no member for a fifth week.
    /// </summary>
    [Flags]
    public enum TaskWeeksOfMonth
    {
        First = 1 << 0,
        Second = 1 << 1,
        Third = 1 << 2,
        Fourth = 1 << 3,
    }

    /// <summary>
    /// Bit order matches DayOfWeek, where Sunday is 0, so a day's bit is 1 &lt;&lt; (int)day. For
    /// example, Monday | Friday = 2 | 32 = 34.
    /// </summary>
    [Flags]
    public enum TaskDaysOfWeek
    {
        Sunday = 1 << 0,
        Monday = 1 << 1,
        Tuesday = 1 << 2,
        Wednesday = 1 << 3,
        Thursday = 1 << 4,
        Friday = 1 << 5,
        Saturday = 1 << 6,
    }

    /// <summary>
    /// Not flags. The upper-case names are aliases with the same values as the lower-case ones,
    /// while Minute is a separate value, 4, distinct from minutes at 1.
    /// </summary>
    public enum TaskTriggerUnitOfTime
    {
        seconds,
        minutes,
        hours,
        days,
        Minute,
        SECONDS = seconds,
        MINUTES = minutes,
        HOURS = hours,
        DAYS = days,
    }

    /// <summary>
    /// Month m is 1 &lt;&lt; (m − 1), so all twelve months together make 0xFFF, which is 4095.
    /// </summary>
    [Flags]
    public enum TaskMonthsOfYear
    {
        January = 1 << 0,
        February = 1 << 1,
        March = 1 << 2,
        April = 1 << 3,
        May = 1 << 4,
        June = 1 << 5,
        July = 1 << 6,
        August = 1 << 7,
        September = 1 << 8,
        October = 1 << 9,
        November = 1 << 10,
        December = 1 << 11,
    }
}
