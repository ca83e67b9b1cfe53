/*
 * Date search criterion on when a connection was created; it returns the nullable creation date
 * for the base date descriptor to compare.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchCreationDateDescriptor
    public class SearchCreationDateDescriptor : SearchDateTimeDescriptor
    {
        public SearchCreationDateDescriptor()
        {
            this.SearchItemType = SearchItemType.CreationDate;
        }

        protected override DateTime? GetDate(Business.Connection connection)
        {
            return connection.CreationDateTime;
        }
    }
    #endregion
}
