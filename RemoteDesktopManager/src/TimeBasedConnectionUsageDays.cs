namespace Daldevel.RemoteDesktopManager
{
    public enum TimeBasedConnectionUsageDays
    {
        None,
        Default,
        All,
        AllWeek,
        Always,
        AnyDay,
        Custom,
        CustomDate,
        CustomDays,
        Datasource,
        DaysOfWeekOnly,
        Everyday,
        False,
        Inherit,
        Inherited,
        Never,
        SelectedDays,
        Specific,
        True,
        WeekDays,
        Weekend,
        WeekEnds,
        WeekendsOnly,
        WeeklySelectedDays,
        WorkingDays,
        Weekdays = WeekDays,
        Weekends = WeekEnds,
        EveryDay = Everyday,
    }
}
