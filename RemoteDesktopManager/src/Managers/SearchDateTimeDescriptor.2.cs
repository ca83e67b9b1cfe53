/*
 * Matches a connection when a date taken from it lies strictly between the search item's begin and
 * end dates.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class SearchDateTimeDescriptor : SearchDescriptor
    {
        /// <summary>
        /// Both bounds are exclusive and any null gives false, so a date equal to the begin date is
        /// excluded.
        /// </summary>
        public static bool Between(DateTime? input, DateTime? date1, DateTime? date2) => input is not null && date1 is not null && date2 is not null && input > date1 && input < date2;

        public override bool IsIncluded(SearchItemData data, Connection connection)
        {
            if (data is null || connection is null) return false;
            var beginDate = data.BeginDate;
            var endDate = data.EndDate;
            return Between(GetDate(connection), beginDate, endDate);
        }

        /// <summary>
        /// Returns null, so no connection matches unless a derived type overrides this.
        /// </summary>
        protected virtual DateTime? GetDate(Connection connection) => null;
    }
}
