using System;

namespace Foundation
{
	/// <summary>
	/// Conversions between NSDate and DateTime: an NSDate is an instant, shown in local time.
	/// </summary>
	public static class NSDateExtensions
	{
		public static DateTime ToDateTimeUtc(this NSDate date)
		{
			return DateTime.SpecifyKind((DateTime)date, DateTimeKind.Utc);
		}

		public static DateTime ToDateTime(this NSDate date)
		{
			return date.ToDateTimeUtc().ToLocalTime();
		}

		/// <summary>
		/// An unspecified time is taken as local time.
		/// </summary>
		public static NSDate ToNSDate(this DateTime dateTime)
		{
			return (NSDate)(dateTime.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(dateTime, DateTimeKind.Local) : dateTime);
		}
	}
}
