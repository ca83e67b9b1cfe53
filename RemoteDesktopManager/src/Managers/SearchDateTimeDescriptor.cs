/*
 * Matches connections whose date, supplied by a subclass through GetDate, falls strictly between
 * the search item's begin and end dates.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class SearchDateTimeDescriptor : SearchDescriptor
    {
        /// <summary>
        /// Both bounds are exclusive, and any missing value gives false. For example, an input
        /// equal to date1 fails.
        /// </summary>
        public static bool Between(DateTime? input, DateTime? date1, DateTime? date2)
        {
            if (!input.HasValue || !date1.HasValue || !date2.HasValue)
            {
                return false;
            }

            return input > date1 && input < date2;
        }

        public override bool IsIncluded(SearchItemData data, Connection connection)
        {
            if (data == null || connection == null)
            {
                return false;
            }

            var from = data.BeginDate;

            var to = data.EndDate;
            
            return Between(GetDate(connection), from, to);
        }

        /// <summary>
        /// The base version returns null, so IsIncluded is false unless a subclass supplies a date.
        /// </summary>
        protected virtual DateTime? GetDate(Connection connection)
        {
            return null;
        }
    }
}
