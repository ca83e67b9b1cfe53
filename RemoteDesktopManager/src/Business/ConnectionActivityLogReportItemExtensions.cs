/*
 * Turns activity-log report rows into display strings for a grid. The date helpers pick which
 * stored timestamp to show from the grid's date kind. The property formatter reads any named
 * property by reflection, sends the two date columns through those helpers and flattens line
 * breaks in the rest.
 */
using System;
using System.Globalization;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
	public static class ConnectionActivityLogReportItemExtensions
	{
		/// <summary>
		/// Local takes the stored local end time, UtcToLocal converts the UTC one and Utc shows it
		/// unchanged. Original, or any kind not listed, leaves nothing and yields an empty string.
		/// Formatting with a DateTimeFormatInfo alone uses its general "G" pattern.
		/// </summary>
		public static string FormatEndDateTime(this ConnectionActivityLogReportItem connectionActivityLogReportItem, ConnectionLogGridDateKind dateKind, DateTimeFormatInfo systemDateFormat)
		{
			DateTime? formatDateTime = null;
			switch (dateKind)
			{
				case ConnectionLogGridDateKind.Local:
					formatDateTime = connectionActivityLogReportItem.EndDateTime;
					break;

				case ConnectionLogGridDateKind.UtcToLocal:
					formatDateTime = DateUtils.ConvertUtcToLocalTime(connectionActivityLogReportItem.EndDateTimeUTC);
					break;

				case ConnectionLogGridDateKind.Utc:
					formatDateTime = connectionActivityLogReportItem.EndDateTimeUTC;
					break;

				case ConnectionLogGridDateKind.Original:
					break;
			}

			if (formatDateTime.HasValue)
			{
				return formatDateTime.Value.ToString(systemDateFormat);
			}

			return string.Empty;
		}

		/// <summary>
		/// Picks the start timestamp by the same rules as the end-time helper above, with the same
		/// empty result for Original.
		/// </summary>
		public static string FormatStartDateTime(this ConnectionActivityLogReportItem connectionActivityLogReportItem, ConnectionLogGridDateKind dateKind, DateTimeFormatInfo systemDateFormat)
		{
			DateTime? formatDateTime = null;
			switch (dateKind)
			{
				case ConnectionLogGridDateKind.Local:
					formatDateTime = connectionActivityLogReportItem.StartDateTime;
					break;

				case ConnectionLogGridDateKind.UtcToLocal:
					formatDateTime = DateUtils.ConvertUtcToLocalTime(connectionActivityLogReportItem.StartDateTimeUTC);
					break;

				case ConnectionLogGridDateKind.Utc:
					formatDateTime = connectionActivityLogReportItem.StartDateTimeUTC;
					break;

				case ConnectionLogGridDateKind.Original:
					break;
			}

			if (formatDateTime.HasValue)
			{
				return formatDateTime.Value.ToString(systemDateFormat);
			}

			return string.Empty;
		}
		/// <summary>
		/// A null property value returns empty before any date handling. Date columns ignore the
		/// value read and reformat from the row with the original culture's date format. Other
		/// values have each CRLF replaced by a space, so "a\r\nb" becomes "a b"; a lone LF stays.
		/// </summary>
		public static string GetLogPropertyToString(this ConnectionActivityLogReportItem row, string dataPropertyName, ConnectionLogGridDateKind dateKind = ConnectionLogGridDateKind.Local)
		{
			object val = ReflectionUtils.GetPropertyValue(row, dataPropertyName);
			if (val == null)
			{
				return string.Empty;
			}

			switch (dataPropertyName)
			{
				case "StartDateTime":
					return FormatStartDateTime(row, dateKind, LocalizationManager.OriginalCultureInfo.DateTimeFormat);
				case "EndDateTime":
					return FormatEndDateTime(row, dateKind, LocalizationManager.OriginalCultureInfo.DateTimeFormat);
				default:
					string valString = val.ToString();
					return valString?.Replace("\r\n", " ");
			}
		}
	}
}
