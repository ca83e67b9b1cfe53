/*
 * Recurrence patterns, None being 0 and the rest 1 to 9, and five positions from First (0) to Last
 * (4).
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum RecurrenceMode
	{
		None = 0,
		Hourly,
		EveryXDay,
		EveryWeekDay,
		EveryXWeek,
		EveryXWeekOnSelectedDays,
		EveryXMonthOnDay,
		EveryXMonthOnDayOfWeek,
		EveryXYearOnMonthDay,
		EveryXYearOnDayOfWeekMonth
	}

	public enum RecurrencePosition
	{
		First,
		Second,
		Third,
		Fourth,
		Last
	}
}
