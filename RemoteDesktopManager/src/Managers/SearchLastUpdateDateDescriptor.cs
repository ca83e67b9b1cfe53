/*
 * Date search criterion on a connection's last update time, returned as a nullable date for the
 * base date descriptor to compare.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchLastUpdateDateDescriptor
    public class SearchLastUpdateDateDescriptor : SearchDateTimeDescriptor
    {
        public SearchLastUpdateDateDescriptor()
        {
            this.SearchItemType = SearchItemType.LastUpdateDate;
        }

        protected override DateTime? GetDate(Business.Connection connection)
        {
            return connection.UpdateDateTime;
        }
    }
    #endregion
}
